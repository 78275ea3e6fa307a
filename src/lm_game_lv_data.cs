/// <summary>
/// ゲームレベルのマスタデータ (lm_game_lv_data)
/// </summary>
public class lm_game_lv_data : Singleton<lm_game_lv_data> {
	/// <summary>
	/// Every game level row, sorted by game_lv_id, as returned by LocalDataBase.ExecuteQuery.
	/// </summary>
	public DataTable getGameLvDataAll() {
		return Singleton<LocalDataBase>.GetInstance().ExecuteQuery( "SELECT * FROM lm_game_lv_data ORDER BY game_lv_id" );
	}
}
