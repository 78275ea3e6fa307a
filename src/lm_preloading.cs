/// <summary>
/// 事前読み込みファイルのマスタデータ (lm_preloading)
/// </summary>
public class lm_preloading : Singleton<lm_preloading> {
	/// <summary>
	/// Only the save_name and file_path columns, in no set order, since the query has no ORDER BY.
	/// </summary>
	public DataTable getPreloadingData() {
		return Singleton<LocalDataBase>.GetInstance().ExecuteQuery( "SELECT save_name, file_path FROM lm_preloading" );
	}
}
