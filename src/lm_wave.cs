/// <summary>
/// 敵の出現テーブル (lm_wave) of the selected game level: kind 0 pops by wave, kind 1 pops by
/// mileage on the return run.
/// </summary>
public class lm_wave : Singleton<lm_wave> {
	private const int KIND_WAVE = 0;
	private const int KIND_MILEAGE = 1;

	private byte gameLv { get { return Singleton<UserData>.GetInstance().SelectGameLv; } }

	public DataTable getWaveEnemyInfo( ushort wave ) {
		return Singleton<LocalDataBase>.GetInstance().ExecuteQuery(
			"SELECT * FROM lm_wave WHERE game_lv = @p0 AND kind = @p1 AND wave_lv = @p2 ORDER BY no", gameLv, KIND_WAVE, wave );
	}

	/// <summary>
	/// Rows up to the run's mileage, nearest first: the return run pops them in this order.
	/// </summary>
	public DataTable getMileageEnemyInfo( int mileage ) {
		return Singleton<LocalDataBase>.GetInstance().ExecuteQuery(
			"SELECT * FROM lm_wave WHERE game_lv = @p0 AND kind = @p1 AND mileage <= @p2 ORDER BY mileage, no", gameLv, KIND_MILEAGE, mileage );
	}

	public DataTable getEnemyAllID( int kind, ushort wave ) {
		return Singleton<LocalDataBase>.GetInstance().ExecuteQuery(
			"SELECT DISTINCT object_id FROM lm_wave WHERE game_lv = @p0 AND kind = @p1 AND wave_lv <= @p2", gameLv, kind, wave );
	}
}
