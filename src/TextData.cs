/*
 * Builds a name-to-text lookup from the table returned by lm_text's getTextData, turning each ＠ in
 * a row's text into a newline. saveTextData must run before getTextData, which returns an empty
 * string for unknown keys.
 */
using System.Collections.Generic;
using System.Data;
using System.Text;

/// <summary>
/// テキストのデータ
/// </summary>
public class TextData : Singleton<TextData> {
	private Dictionary<string, string> _textDic = null;
	public Dictionary<string, string> data { get { return _textDic; } }

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public TextData() {
	}
	
	/// <summary>
	/// テキストデータの保存
	/// </summary>
	public void saveTextData() {
		if( _textDic != null ) _textDic.Clear();
		else _textDic = new Dictionary<string, string>();

		DataTable table = lm_text.GetInstance().getTextData();
		foreach( DataRow row in table.Rows ) {
			StringBuilder textBuilder = new StringBuilder( System.Convert.ToString( row["text"] ) );
			textBuilder.Replace( '＠', '\n' );
			// Dictionary.Add throws ArgumentException if two rows share a name.
			_textDic.Add( System.Convert.ToString( row["name"] ), textBuilder.ToString() );
        }
	}

	/// <summary>
	/// テキストデータの取得
	/// </summary>
	public string getTextData( string key ) {
		return _textDic.ContainsKey( key ) ? _textDic[key] : string.Empty;
	}
}
