// Stand-in for the game server: SQLite access (its own state file and the master database built from data/master.sql).
using Microsoft.Data.Sqlite;

namespace GameServer;

/// <summary>One SQLite file; every statement takes its values as parameters @p0, @p1, ...</summary>
public sealed class Store : IDisposable
{
    private readonly SqliteConnection _conn;

    public Store(string file)
    {
        _conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString());
        _conn.Open();
    }

    private SqliteCommand Cmd(string sql, object[] args)
    {
        var cmd = _conn.CreateCommand();
        cmd.CommandText = sql;
        for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
        return cmd;
    }

    public int Exec(string sql, params object[] args)
    {
        using var cmd = Cmd(sql, args);
        return cmd.ExecuteNonQuery();
    }

    public long Long(string sql, params object[] args)
    {
        using var cmd = Cmd(sql, args);
        object v = cmd.ExecuteScalar();
        return v == null || v is DBNull ? 0 : Convert.ToInt64(v);
    }

    public List<Dictionary<string, object>> Rows(string sql, params object[] args)
    {
        using var cmd = Cmd(sql, args);
        using var r = cmd.ExecuteReader();
        var list = new List<Dictionary<string, object>>();
        while (r.Read())
        {
            var row = new Dictionary<string, object>();
            for (int i = 0; i < r.FieldCount; i++) row[r.GetName(i)] = r.IsDBNull(i) ? null : r.GetValue(i);
            list.Add(row);
        }
        return list;
    }

    public Dictionary<string, object> Row(string sql, params object[] args)
    {
        var rows = Rows(sql, args);
        return rows.Count > 0 ? rows[0] : null;
    }

    public bool HasTable(string name)
    {
        return Long("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @p0", name) > 0;
    }

    public T Tx<T>(Func<T> body)
    {
        using var tx = _conn.BeginTransaction();
        T result = body();
        tx.Commit();
        return result;
    }

    public void Dispose()
    {
        _conn.Dispose();
    }

    /// <summary>The server's own state: users and everything they own.</summary>
    public void CreateStateSchema()
    {
        Exec(@"
CREATE TABLE IF NOT EXISTS users (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT, key TEXT, iv TEXT,
    gold INTEGER DEFAULT 0, free_ingot INTEGER DEFAULT 0, ingot INTEGER DEFAULT 0, age_type INTEGER DEFAULT 0,
    language INTEGER DEFAULT 0, select_game_lv INTEGER DEFAULT 1, select_car_id INTEGER DEFAULT 1,
    boost_end INTEGER DEFAULT 0, review_done INTEGER DEFAULT 0, battle_num INTEGER DEFAULT 0,
    ads_num INTEGER DEFAULT 0, purchase_num INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS cars (user_id INTEGER, car_id INTEGER, lv INTEGER, PRIMARY KEY (user_id, car_id));
CREATE TABLE IF NOT EXISTS game_lvs (user_id INTEGER, game_lv_id INTEGER, clear INTEGER DEFAULT 0,
    PRIMARY KEY (user_id, game_lv_id));
CREATE TABLE IF NOT EXISTS game_lv_cars (user_id INTEGER, game_lv_id INTEGER, car_id INTEGER, clear INTEGER,
    best_score INTEGER, best_gold INTEGER, updated INTEGER, PRIMARY KEY (user_id, game_lv_id, car_id));
CREATE TABLE IF NOT EXISTS battles (id INTEGER PRIMARY KEY AUTOINCREMENT, user_id INTEGER, game_lv_id INTEGER,
    car_id INTEGER, is_boost INTEGER, state INTEGER DEFAULT 0, drops TEXT, gold INTEGER DEFAULT 0,
    unlock_game_lv_id INTEGER DEFAULT 0, display_ads INTEGER DEFAULT 0, ads_done INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS takeover_codes (code TEXT PRIMARY KEY, user_id INTEGER, valid_time INTEGER);
CREATE TABLE IF NOT EXISTS purchases (transaction_id TEXT PRIMARY KEY, user_id INTEGER, product_man_id INTEGER,
    ingot INTEGER, price INTEGER, month TEXT);
CREATE TABLE IF NOT EXISTS code_uses (user_id INTEGER, code_id INTEGER, PRIMARY KEY (user_id, code_id));");
    }

    /// <summary>Builds the master database file from data/master.sql, run as one script.</summary>
    public static void BuildMaster(string sqlFile, string dbFile)
    {
        if (File.Exists(dbFile)) File.Delete(dbFile);
        using (var db = new Store(dbFile)) db.Exec(File.ReadAllText(sqlFile));
    }

    /// <summary>data/master.sql, searched upwards from the program's folder and from the current folder.</summary>
    public static string FindMasterSql()
    {
        foreach (string start in new[] { AppContext.BaseDirectory, Environment.CurrentDirectory })
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "data", "master.sql");
                if (File.Exists(path)) return path;
            }
        }
        throw new FileNotFoundException("data/master.sql not found above " + AppContext.BaseDirectory);
    }
}
