using System;
using Microsoft.Data.Sqlite;

/// <summary>
/// SQLite file access. Queries come back as the project's DataTable; values are bound to the
/// parameters @p0, @p1, ... in the order given. Any SQLite error is raised as SqliteException.
/// </summary>
public class SqliteDatabase {
	private SqliteConnection _connection;

	public SqliteDatabase( string path ) {
		// Read only and unpooled, so closing really releases the file and a missing file is an
		// error instead of a new empty database.
		SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
		builder.DataSource = path;
		builder.Mode = SqliteOpenMode.ReadOnly;
		builder.Pooling = false;
		_connection = new SqliteConnection( builder.ToString() );
		try {
			_connection.Open();
		}
		catch( Microsoft.Data.Sqlite.SqliteException e ) {
			_connection.Dispose();
			throw new SqliteException( e.Message );
		}
	}

	public DataTable ExecuteQuery( string query, params object[] args ) {
		DataTable table = new DataTable();
		try {
			using( SqliteCommand command = _connection.CreateCommand() ) {
				command.CommandText = query;
				for( int i = 0; i < args.Length; i++ ) {
					command.Parameters.AddWithValue( "@p" + i, args[i] );
				}
				using( SqliteDataReader reader = command.ExecuteReader() ) {
					for( int i = 0; i < reader.FieldCount; i++ ) {
						table.Columns.Add( reader.GetName( i ) );
					}
					while( reader.Read() ) {
						object[] values = new object[reader.FieldCount];
						for( int i = 0; i < values.Length; i++ ) {
							// NULL reads as null, like a missing column.
							values[i] = reader.IsDBNull( i ) ? null : reader.GetValue( i );
						}
						table.AddRow( values );
					}
				}
			}
		}
		catch( Microsoft.Data.Sqlite.SqliteException e ) {
			throw new SqliteException( e.Message );
		}
		return table;
	}

	public void Close() {
		_connection.Dispose();
	}
}
