/// <summary>
/// 表示テキストのマスタデータ (lm_text: name, text)
/// </summary>
public class lm_text : Singleton<lm_text> {
	public DataTable getTextData() {
		return Singleton<LocalDataBase>.GetInstance().ExecuteQuery( "SELECT name, text FROM lm_text" );
	}
}
