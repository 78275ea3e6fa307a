using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using GameLib;
//=============================================================================
//=============================================================================
/// <summary>
/// 共通クラス
/// Object lookups, texture slicing, number formats, resource paths and server URLs.
/// </summary>
public static class Common
{
	/// <summary>
	/// Responses are plain JSON: the fixed key for domain/get stays hidden (AES_KEY_PLACEHOLDER).
	/// </summary>
	public static bool CryptEnableFlg = false;

	/// <summary>
	/// The data version of the last API reply (common.dataCacheVersion).
	/// </summary>
	public static string DATA_CACHE_VERSION = string.Empty;

	// 1 unit = 100 px, as the loaders create every sprite
	private const float PIXELS_PER_UNIT = 100f;

	private static Font _defaultFont = null;
	private static string _webRoot = string.Empty;
	private static string _dataRoot = string.Empty;

	//=========================================================================
	// フォント
	//=========================================================================
	/// <summary>
	/// Font set on every Text the code builds, loaded on first use.
	/// </summary>
	public static Font DEFAULT_FONT
	{
		get {
			if (_defaultFont == null) {
				_defaultFont = Resources.Load<Font>("Font/DefaultFont");
			}
			return _defaultFont;
		}
	}

	//=========================================================================
	// 端末・環境
	//=========================================================================
	/// <summary>
	/// Environment chosen in the debug menu (PlayerPrefs "environment", default development).
	/// </summary>
	public static int GetEnvironmentServer()
	{
		return PlayerPrefs.GetInt(PlayerPrefsKey.ENVIRONMENT, Def.ENVIRONMENT_SERVER_DEVELOPMENT);
	}

	/// <summary>
	/// OS code sent to the server: 1 Android, 2 iPhone, 0 anything else.
	/// </summary>
	public static int GetOSType()
	{
		if (Application.platform == RuntimePlatform.Android) {
			return 1;
		}
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			return 2;
		}
		return 0;
	}

	public static string GetBinVersion()
	{
		return Application.version;
	}

	public static string GetDeviceModel()
	{
		return SystemInfo.deviceModel;
	}

	public static byte[] ChangeStringToByteUTF8(string str)
	{
		return Encoding.UTF8.GetBytes(str);
	}

	//=========================================================================
	// サーバーURL
	//=========================================================================
	/// <summary>
	/// Address of the server that answers domain/get. The start passes it in through the
	/// environment variable GAME_SERVER (e.g. http://127.0.0.1:PORT/); every environment uses it.
	/// </summary>
	public static string RequestBeginDomain(int env)
	{
		return JoinUrl(Environment.GetEnvironmentVariable("GAME_SERVER") ?? string.Empty, string.Empty);
	}

	/// <summary>
	/// Base of the API and web pages (webDomain + webFolder), ending in "/"; the domain/get server
	/// until domain/get has answered (a scene started without Title, e.g. DebugMenu).
	/// </summary>
	public static string RequestWebDomain
	{
		get { return _webRoot.Length > 0 ? _webRoot : RequestBeginDomain(GetEnvironmentServer()); }
	}

	/// <summary>
	/// Keeps the domains of the domain/get reply.
	/// </summary>
	public static void SetDomainInfo(DomainGetApi.DomainGetApiResponse info)
	{
		_webRoot = JoinUrl(info.webDomain, info.webFolder);
		_dataRoot = JoinUrl(info.dataDomain, info.dataFolder);
	}

	/// <summary>
	/// domain + "/" + folder + "/", without doubled slashes; an empty folder adds nothing.
	/// </summary>
	private static string JoinUrl(string domain, string folder)
	{
		string url = domain.EndsWith("/") ? domain : domain + "/";
		string sub = (folder ?? string.Empty).Trim('/');
		if (sub.Length > 0) {
			url += sub + "/";
		}
		return url;
	}

	/// <summary>
	/// Image on the data server; the path comes without extension (".png" is added).
	/// </summary>
	public static string GetDataImgServerURL(string path)
	{
		return _dataRoot + path + ".png";
	}

	public static string GetDataImgServerNoExtensionURL(string path)
	{
		return _dataRoot + path;
	}

	public static string GetDataSoundServerNoExtensionURL(string path)
	{
		return _dataRoot + path;
	}

	//=========================================================================
	// Resourcesパス
	//=========================================================================
	public static string GetResourcesUiButtonPath(string name)
	{
		return "Image/UI/Button/" + name;
	}

	public static string GetResourcesUiWindowPath(string name)
	{
		return "Image/UI/Window/" + name;
	}

	public static string GetResourcesLoadPath(string name)
	{
		return "Image/Load/" + name;
	}

	public static string GetResourcesBannerPath(string name)
	{
		return "Image/Banner/" + name;
	}

	//=========================================================================
	// 数値
	//=========================================================================
	/// <summary>
	/// Zero-padded to digits places (0: no padding).
	/// </summary>
	public static string fillZero(long value, int digits)
	{
		return value.ToString("D" + digits, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Thousands separated by commas: 1234567 gives "1,234,567".
	/// </summary>
	public static string getValueCommaStr(long value)
	{
		return value.ToString("N0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Decimal digit counted from 1 at the ones place: getDigitValue(10006, 5) is 1.
	/// </summary>
	public static byte getDigitValue(uint value, int digit)
	{
		for (int i = 1; i < digit; ++i) {
			value /= 10;
		}
		return (byte)(value % 10);
	}

	public static void Clamp<T>(ref T value, T min, T max) where T : IComparable<T>
	{
		if (value.CompareTo(min) < 0) {
			value = min;
		} else if (value.CompareTo(max) > 0) {
			value = max;
		}
	}

	/// <summary>
	/// Cut down to digits decimals: 1.239 with 2 gives 1.23.
	/// </summary>
	public static float ToRoundDown(float value, int digits)
	{
		double scale = Math.Pow(10, digits);
		return (float)(Math.Floor(Math.Round(value * scale, 3)) / scale);
	}

	//=========================================================================
	// 画像
	//=========================================================================
	/// <summary>
	/// Cuts the texture into width x height cells, row by row from the top-left. Only whole cells
	/// are cut.
	/// </summary>
	public static List<Sprite> sliceTexture2D(Texture2D texture, int width, int height, Vector2 pivot)
	{
		List<Sprite> list = new List<Sprite>();
		int rows = texture.height / height;
		int columns = texture.width / width;
		for (int y = 0; y < rows; ++y) {
			for (int x = 0; x < columns; ++x) {
				Rect rect = new Rect(x * width, texture.height - (y + 1) * height, width, height);
				list.Add(Sprite.Create(texture, rect, pivot, PIXELS_PER_UNIT));
			}
		}
		return list;
	}

	/// <summary>
	/// Larger side of the sprite in world units.
	/// </summary>
	public static float getSpriteSize(Sprite sprite)
	{
		return Mathf.Max(sprite.rect.width, sprite.rect.height) / PIXELS_PER_UNIT;
	}

	//=========================================================================
	// ゲームオブジェクト
	//=========================================================================
	public static GameObject getGameObject(string name)
	{
		return GameObject.Find(name);
	}

	public static T getGameObjectComponent<T>(string name) where T : Component
	{
		GameObject go = GameObject.Find(name);
		return go != null ? go.GetComponent<T>() : null;
	}

	/// <summary>
	/// Child (or path below) the parent, null when absent.
	/// </summary>
	public static GameObject getChildGameObject(Transform parent, string name)
	{
		Transform child = parent.Find(name);
		return child != null ? child.gameObject : null;
	}

	public static GameObject getChildGameObject(GameObject parent, string name)
	{
		return getChildGameObject(parent.transform, name);
	}

	public static GameObject getChildGameObject(string parentName, string name)
	{
		return getChildGameObject(GameObject.Find(parentName), name);
	}

	public static T getChildComponent<T>(this GameObject parent, string name) where T : Component
	{
		return getChildComponent<T>(parent.transform, name);
	}

	public static T getChildComponent<T>(Transform parent, string name) where T : Component
	{
		GameObject child = getChildGameObject(parent, name);
		return child != null ? child.GetComponent<T>() : null;
	}

	/// <summary>
	/// Searches all descendants, depth first, for the first object with that name.
	/// </summary>
	public static GameObject getFindGameObject(GameObject parent, string name)
	{
		GameObject found = findDescendant(parent.transform, name);
		if (found == null) {
			// Prefab content that is not there yet: Transform.Find makes it on placeholders (null elsewhere).
			Transform t = parent.transform.Find(name);
			found = t != null ? t.gameObject : null;
		}
		return found;
	}

	static GameObject findDescendant(Transform parentTrans, string name)
	{
		for (int i = 0; i < parentTrans.childCount; ++i) {
			GameObject child = parentTrans.GetChild(i).gameObject;
			if (child.name == name) {
				return child;
			}
			GameObject found = findDescendant(child.transform, name);
			if (found != null) {
				return found;
			}
		}
		return null;
	}

	public static GameObject getFindGameObject_fromPath(GameObject parent, string path)
	{
		return getChildGameObject(parent.transform, path);
	}

	/// <summary>
	/// The component of that type, added when the object has none.
	/// </summary>
	public static T addComponent<T>(this GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		if (component == null) {
			component = go.AddComponent<T>();
		}
		return component;
	}
}
