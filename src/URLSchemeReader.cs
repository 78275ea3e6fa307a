/*
 * Fetches a singleton from a Java class via its static GetInstance and relays calls that check,
 * read and clear the launch parameters it holds. Init must run first, since every other method
 * calls through _clsObj, which stays null until then; AndroidJavaClass works only in an Android
 * player.
 */
using UnityEngine;

public class URLSchemeReader
{
    static AndroidJavaObject _clsObj = null;

	public static bool IsInitialized { get; private set; }
    
    /// <summary>
    /// 初期化
    /// </summary>
    public static void Init()
    {
        AndroidJavaClass obj = new AndroidJavaClass("jp.co.amazing.valretrojar.valretroActivity");
		_clsObj = obj.CallStatic<AndroidJavaObject>("GetInstance");
		// IsInitialized turns true only after GetInstance returns, so a thrown Java exception
		// leaves it false.
		IsInitialized = true;
    }
    
    /// <summary>
    /// URLスキーマで起動した情報があるかチェック
    /// </summary>
    public static bool ExistURLSchemeData()
    {
        return _clsObj.Call<bool>("existURLSchemeData");
    }
    
    /// <summary>
    /// URLスキーマで起動した情報からキーの情報を取得する。
    /// </summary>
    public static string GetURLSchemeParam(string key)
    {
        return _clsObj.Call<string>("getURLSchemeParam", key);
    }

    /// <summary>
    /// URLスキーマで起動した情報を削除する
    /// </summary>
    public static void DeleteURLSchemeData()
    {
        _clsObj.Call("deleteURLSchemeData");
    }
}
