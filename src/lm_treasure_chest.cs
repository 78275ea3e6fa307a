/// <summary>
/// 宝箱のマスタデータ (lm_treasure_chest)
/// </summary>
public class lm_treasure_chest : Singleton<lm_treasure_chest> {
	/// <summary>
	/// Every treasure chest row, ordered by treasure_chest_id, as returned by
	/// LocalDataBase.ExecuteQuery.
	/// </summary>
	public DataTable getTreasureChestData() {
		return Singleton<LocalDataBase>.GetInstance().ExecuteQuery( "SELECT * FROM lm_treasure_chest ORDER BY treasure_chest_id" );
	}
}
