/*
 * Fetches lm_object_status rows for a list of object ids, ordered by id, binding each id as its
 * own numbered parameter.
 */
using System.Text;

/// <summary>
/// 敵・オブジェクトのステータスのマスタデータ (lm_object_status)
/// </summary>
public class lm_object_status : Singleton<lm_object_status> {
	public DataTable getEnemyStatus( uint[] objectIds ) {
		// One parameter per id: IN (@p0, @p1, ...)
		StringBuilder sql = new StringBuilder( "SELECT * FROM lm_object_status WHERE id IN (" );
		object[] args = new object[objectIds.Length];
		for( int i = 0; i < objectIds.Length; i++ ) {
			// For example, ids {7, 9} give "IN (@p0, @p1)" with args {7, 9}.
			sql.Append( i == 0 ? "@p" : ", @p" ).Append( i );
			args[i] = objectIds[i];
		}
		sql.Append( ") ORDER BY id" );
		return Singleton<LocalDataBase>.GetInstance().ExecuteQuery( sql.ToString(), args );
	}
}
