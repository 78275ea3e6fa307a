/// <summary>
/// ウェーブ毎の強化パネルのマスタデータ (lm_wave_turning_point)
/// </summary>
public class lm_wave_turning_point : Singleton<lm_wave_turning_point> {
	/// <summary>
	/// Rows matching both this game level and this wave; the caller passes the level rather than
	/// reading UserData's selection.
	/// </summary>
	public DataTable getWaveTurningPointInfo( byte gameLv, ushort wave ) {
		return Singleton<LocalDataBase>.GetInstance().ExecuteQuery( "SELECT * FROM lm_wave_turning_point WHERE game_lv = @p0 AND wave_lv = @p1", gameLv, wave );
	}
}
