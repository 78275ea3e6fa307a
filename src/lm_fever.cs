using System;

/// <summary>
/// フィーバー中の敵の出現テーブル (lm_fever), one set of rows per fever type; a battle uses one type.
/// </summary>
public class lm_fever : Singleton<lm_fever> {
	public byte feverType { get; private set; }

	/// <summary>
	/// Picks one of the fever types in the table at random (a new battle).
	/// </summary>
	public void setFeverType() {
		DataTable dt = Singleton<LocalDataBase>.GetInstance().ExecuteQuery( "SELECT DISTINCT fever_type FROM lm_fever ORDER BY fever_type" );
		feverType = 0;
		if( dt.Rows.Count > 0 ) {
			feverType = Convert.ToByte( dt.Rows[UnityEngine.Random.Range( 0, dt.Rows.Count )]["fever_type"] );
		}
	}

	/// <summary>
	/// Restores the saved type (a resumed battle).
	/// </summary>
	public void setFeverType( byte type ) {
		feverType = type;
	}

	public DataTable getFeverEnemyInfo() {
		return Singleton<LocalDataBase>.GetInstance().ExecuteQuery( "SELECT * FROM lm_fever WHERE fever_type = @p0 ORDER BY no", feverType );
	}

	public DataTable getEnemyAllID() {
		return Singleton<LocalDataBase>.GetInstance().ExecuteQuery( "SELECT DISTINCT object_id FROM lm_fever WHERE fever_type = @p0", feverType );
	}
}
