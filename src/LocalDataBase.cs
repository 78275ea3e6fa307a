using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The local master database (amz1504.db in the persistent data folder). Its version is the
/// dataCacheVersion of the server's replies (Common.DATA_CACHE_VERSION); the version of the file on
/// disk is kept in PlayerPrefs under HASH_KEY. The lm_* readers query it through ExecuteQuery.
/// </summary>
public class LocalDataBase : Singleton<LocalDataBase> {
	public enum ResultCode {
		HashMatch,			// 手元のファイルが最新
		DownLoadSuccess,	// ダウンロードして更新した
		DownLoadFailed,		// ダウンロードに失敗した
	}

	public const string DB_FILE_NAME = "amz1504.db";
	public const string DB_URL_PATH = "db/" + DB_FILE_NAME;

	private MonoBehaviour _belong = null;
	private SqliteDatabase _db = null;

	public void setup( MonoBehaviour belong ) {
		_belong = belong;
	}

	/// <summary>
	/// Answers HashMatch at once when the file exists and its version is the server's; otherwise
	/// downloads the file and answers DownLoadSuccess or DownLoadFailed.
	/// </summary>
	public void checkVersionAndUpdate( Action<ResultCode> cb ) {
		string version = Common.DATA_CACHE_VERSION ?? string.Empty;
		if( isLocalFile() && PlayerPrefs.GetString( PlayerPrefsKey.HASH_KEY ) == version ) {
			cb( ResultCode.HashMatch );
			return;
		}
		_belong.StartCoroutine( download( version, cb ) );
	}

	private IEnumerator download( string version, Action<ResultCode> cb ) {
		WWW www = new WWW( Common.GetDataImgServerNoExtensionURL( DB_URL_PATH ) );
		yield return www;
		if( !string.IsNullOrEmpty( www.error ) || www.bytes == null || www.bytes.Length == 0 ) {
			DebugLogger.Log( "DB download failed: " + www.error );
			cb( ResultCode.DownLoadFailed );
			yield break;
		}
		// The open connection is closed before the file under it is replaced.
		close();
		Singleton<LocalFileManage>.GetInstance().requestWrite( DB_FILE_NAME, www.bytes, null );
		PlayerPrefs.SetString( PlayerPrefsKey.HASH_KEY, version );
		PlayerPrefs.Save();
		cb( ResultCode.DownLoadSuccess );
	}

	public bool isLocalFile() {
		return Singleton<LocalFileManage>.GetInstance().isFile( DB_FILE_NAME );
	}

	/// <summary>
	/// Runs a query on the local file, opening it on first use. Values go in as @p0, @p1, ...
	/// </summary>
	public DataTable ExecuteQuery( string sql, params object[] args ) {
		if( _db == null ) {
			_db = new SqliteDatabase( Singleton<LocalFileManage>.GetInstance().Path + "/" + DB_FILE_NAME );
		}
		return _db.ExecuteQuery( sql, args );
	}

	private void close() {
		if( _db != null ) {
			_db.Close();
			_db = null;
		}
	}

	public new void Free() {
		close();
		base.Free();
	}
}
