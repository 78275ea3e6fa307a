/*
 * Queues requests for images, sounds, text and bytes and runs at most two at a time, serving each
 * from the data cache, a local file or an HTTP GET. requestLoad wraps each request in a
 * DataLoaderOne and appends it to _reqList; loadNext moves the front request to _nowLoadingList,
 * and completed requests end in onDoneOne, which frees the slot and pulls the next request.
 * Results go to the caller's callback and, for some types, into _loadingDataStock keyed by type
 * and name. setup must run first so coroutines have a MonoBehaviour and the stock exists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/**
 * @brief 画像データ読み込みマネージャークラス
 */
public class DataLoaderMgr : Singleton<DataLoaderMgr>
{

	/// <summary>
	/// Failure limit shared by every request; isFailedLoading turns true and HTTP retries stop once
	/// _failedCnt reaches it.
	/// </summary>
	private int LOAD_FAILED_MAX = 10;

	/// <summary>
	/// Upper bound on _nowLoadingList: with 2, a third request waits in _reqList until onDoneOne
	/// frees a slot.
	/// </summary>
	private const int MAX_LOAD_NUM = 2;
	/// <summary>
	/// Folders in the local file store; loadNext checks the image folder before the sound folder.
	/// </summary>
	private const string LOAD_IMAGE_PATH = "load_image/";
	private const string LOAD_SOUND_PATH = "load_sound/";

	// データタイプ
	public enum EDataType
	{
		DATA_TYPE_IMG_TEXTURE = 1,
		DATA_TYPE_IMG_SPRITE,
		DATA_TYPE_SOUND_SE,
		DATA_TYPE_IMG_SAVE,
		DATA_TYPE_SOUND_SAVE,
		DATA_TYPE_TEXT,
		DATA_TYPE_BYTES
	}

	// onEndCb
	public delegate void onEndCb(bool isSuccess, EDataType type, string url, System.Object loadingData, System.Object cbParam);


	private MonoBehaviour _belong;
	/// <summary>
	/// One name-to-data dictionary per EDataType; null before setup and after resetDataStock.
	/// </summary>
	private Dictionary<EDataType, Dictionary<string, System.Object>> _loadingDataStock;

	private List<DataLoaderOne> _reqList = new List<DataLoaderOne>();	// リクエスト待ちリスト
	private List<DataLoaderOne> _nowLoadingList = new List<DataLoaderOne>(); // ロード中のリスト


	/// <summary>
	/// Counts HTTP and local-file failures across all requests; it is only incremented, and no
	/// member of this class resets it.
	/// </summary>
	private byte _failedCnt = 0;

	// リクエスト待ち数
	public int ReqListCount { get { return _reqList.Count; } }

	// ロード中数
	public int NowLoadingListCount { get { return _nowLoadingList.Count; } }


	/**
	 * @brief ロードマネージャーのセットアップ処理
	 */
	public void setup(MonoBehaviour belong)
	{
		// Calling setup again replaces the MonoBehaviour but keeps an existing stock.
		_belong = belong;
		if (_loadingDataStock == null) {
			_loadingDataStock = new Dictionary<EDataType, Dictionary<string, System.Object>>();
			// Creates an empty dictionary for each of the seven EDataType values, so later lookups
			// by type find an entry.
			foreach (EDataType dataType in Enum.GetValues(typeof(EDataType))) {
				_loadingDataStock.Add(dataType, new Dictionary<string, System.Object>());
			}
		}
	}


	/**
	 * @brief ストックデータの解放
	 */
	public void resetDataStock()
	{
		if (_loadingDataStock == null) {
			return;
		}

		foreach (KeyValuePair<EDataType, Dictionary<string, System.Object>> dataTypeInfo in _loadingDataStock) {
			_loadingDataStock[dataTypeInfo.Key].Clear();
		}
		_loadingDataStock.Clear();
		// Leaves the stock null, so setup must be called again before getDataStock or any request
		// that stocks data.
		_loadingDataStock = null;
	}


	/**
	 * @brief ロードマネージャーの解放処理
	 */
	public void free()
	{
		if (_belong != null) {
			// Stops every coroutine on the owning MonoBehaviour, including pending WaitAsync
			// polls, before the stock is dropped.
			_belong.StopAllCoroutines();
		}

		resetDataStock();
		Free();
	}


	/// <summary>
	/// Returns the live dictionaries, not a copy, so callers see later additions and their edits
	/// change the stock.
	/// </summary>
	public Dictionary<EDataType, Dictionary<string, System.Object>> getDataStock()
	{
		return _loadingDataStock;
	}


	public Dictionary<string, System.Object> getDataStock(EDataType type)
	{
		return _loadingDataStock[type];
	}


	/**
	 * @brief データリクエスト
	 * @param[in] dataType 画像種別
	 * @param[in] name 取得時のKey（[DATA_TYPE_IMAGE]LoadTexture：要拡張子, [DATA_TYPE_SAVE]sprite）
	 * @param[in] path 読み込み先URL
	 * @param[in] data 受け取る際のパラメーター
	 * @param[in] onEndCbFunc EDataType.DATA_TYPE_IMGを使用した時は必須
	 */
	public void requestLoad(EDataType dataType, string name, string path, System.Object data, onEndCb onEndCbFunc)
	{
		// Sprite & Texture & Sound の保存情報
		if (dataType == EDataType.DATA_TYPE_IMG_SAVE ||
			dataType == EDataType.DATA_TYPE_SOUND_SAVE) {
			// Save requests are skipped when the file already exists in the type's folder; no
			// callback is called in that case.
			string pathRoot = LOAD_IMAGE_PATH;
			if (dataType == EDataType.DATA_TYPE_SOUND_SAVE) {
				pathRoot = LOAD_SOUND_PATH;
			}
			if (Singleton<LocalFileManage>.GetInstance().isFile(pathRoot, name)) {
				return;
			}
		}

		DebugLogger.Log("requestLoad : " + path);
		// Queued first; loadNext starts it only if a slot is free, so requests start in the order
		// they were made.
		DataLoaderOne oneData = new DataLoaderOne (this, _belong);
		oneData.setup(dataType, name, path, data, onEndCbFunc);
		_reqList.Add(oneData);
		loadNext();
	}

	/**
	 * @brief 完了済かどうか
	 */
	public bool isLoadingEnd()
	{
		// True only when nothing is queued or running; isNotLoading ignores the queue.
		if (_nowLoadingList.Count == 0 && _reqList.Count == 0) {
			return true;
		}
		return false;
	}

	/**
	 * @brief ローディング中でないかどうか
	 */
	public bool isNotLoading()
	{
		if (_nowLoadingList.Count == 0) {
			return true;
		}
		return false;
	}

	/**
	 * @brief ロードの失敗回数が上限を超えているかどうか
	 */
	public bool isFailedLoading()
	{
		if (_failedCnt >= LOAD_FAILED_MAX) {
			// 失敗回数が上限値
			return true;
		}
		return false;
	}


	//--------------------------------------------------------------
	// private --->
	//--------------------------------------------------------------//
	// ロード開始
	private void loadNext()
	{
		// リストが空っぽ
		if (_reqList.Count == 0) {
			return;
		}

		// ロード数を超えた
		if (_nowLoadingList.Count >= MAX_LOAD_NUM) {
			return;
		}

		// ロード開始
		DataLoaderOne oneData = _reqList[0];
		_reqList.Remove(oneData);

		// キャッシュにデータあり
		System.Object loadingData = Singleton<DataCache>.GetInstance().getData(oneData._url);
		if (loadingData == null) {
			// キャッシュデータなし
			LocalFileManage localFileManage = Singleton<LocalFileManage>.GetInstance();
			// Local files are found by name alone, so a request of any type whose name exists in
			// load_image takes the image route.
			if (localFileManage.isFile(LOAD_IMAGE_PATH, oneData._name)) {
				// Imageのローカルデータあり
				DebugLogger.Log("Local : " + oneData._name);
				// WaitAsync moves the completion into a coroutine on _belong, so
				// onLocalLoadImageDone runs on a later frame rather than inside the file callback.
				WaitAsync waitAsync = new WaitAsync(onLocalLoadImageDone, _belong);
				localFileManage.requestLoadAsync (LOAD_IMAGE_PATH, oneData._name, oneData, waitAsync, onLocalLoadImageAsyncDone);
				// The request takes a slot even on the local path. If the local read fails, it
				// is removed from _nowLoadingList and that slot is freed.
				_nowLoadingList.Add(oneData);
			} else if (localFileManage.isFile(LOAD_SOUND_PATH, oneData._name)) {
				// Soundのローカルデータあり
				DebugLogger.Log("Local : " + oneData._name);
				WaitAsync waitAsync = new WaitAsync(onLocalLoadSoundDone, _belong);
				localFileManage.requestLoadAsync (LOAD_SOUND_PATH, oneData._name, oneData, waitAsync, onLocalLoadSoundAsyncDone);
				_nowLoadingList.Add(oneData);
			} else {
				DebugLogger.Log("Load : " + oneData._name);
				_nowLoadingList.Add(oneData);
				oneData.StartLoad();
			}
		} else {
			// キャッシュデータあり
			DebugLogger.Log("Cache : " + oneData._name);
			// キャッシュにあるデータをストックへ
			_loadingDataStock[oneData._dataType].Add(oneData._name, loadingData);
			// コールバックでは読み込んだ情報を返す
			if (oneData._onEndCb != null) {
				oneData._onEndCb(true, oneData._dataType, oneData._url, loadingData, oneData._data);
			}
			// 特に後処理なく読みこみ完了
			onDoneOne(oneData, loadingData, true);
		}
	}


	/// <summary>
	/// Shared end of finished requests: frees the slot, optionally stores the result in DataCache
	/// by URL, then starts the next queued request.
	/// </summary>
	internal void onDoneOne(DataLoaderOne oneData, System.Object loadingData, bool cache)
	{
		_nowLoadingList.Remove(oneData);
		if (cache) {
			Singleton<DataCache>.GetInstance().addData(oneData._url, loadingData);
		}
		loadNext();
	}
	/// <summary>
	/// Restarts the same HTTP request while the shared count is below 10 and the request is still
	/// loading; OnF ail has already reported the failure, so a caller can get several false
	/// callbacks for one request.
	/// </summary>
	private void onFailedOne(DataLoaderOne oneData)
	{
		_failedCnt ++;
		DebugLogger.Log("DataLoader Failed("+_failedCnt +"):"+ oneData._url);
		if (_failedCnt < LOAD_FAILED_MAX) {
			if (_nowLoadingList.Contains(oneData)) {
				oneData.StartLoad();
			}
		}
	}

	/// <summary>
	/// Non-null bytes go to the WaitAsync; null bytes count as a failure that reports false and
	/// frees the slot.
	/// </summary>
	private void onLocalLoadImageAsyncDone(bool isSuccess, string name, byte[] loadingData, System.Object obj, System.Object waitAssync)
	{
		DebugLogger.Log ("onLocalLoadImageAsyncDone:load_sound/" + name);
		DataLoaderOne oneData = obj as DataLoaderOne;
		WaitAsync waitAsync = waitAssync as WaitAsync;
		if (loadingData != null) {
			waitAsync.set (loadingData, obj);
		} else {
			// 失敗
			_failedCnt ++;
			DebugLogger.Log("DataLoaderLocal Failed("+_failedCnt +"):load_image/"+ oneData._name);
			if (oneData._onEndCb != null) {
				oneData._onEndCb(false, oneData._dataType, oneData._url, null, oneData._data);
			}
			onDoneOne(oneData, null, false);
		}
	}
	private void onLocalLoadImageDone(System.Object obj, byte[] loadingData)
	{
		DataLoaderOne oneData = obj as DataLoaderOne;
		if (loadingData != null) {
			// LoadImage replaces the 1x1 size with the decoded image's dimensions.
			Texture2D texture2d = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			texture2d.LoadImage(loadingData);
			texture2d.name = oneData._name;

			System.Object resultData = null;
			if (oneData._dataType == EDataType.DATA_TYPE_IMG_SPRITE) {
				resultData = changeSpriteFromTexture2D (oneData, texture2d);
			} else {
				resultData = texture2d;
			}
			// Every non-sprite type read from load_image is stocked as a Texture2D; the callback
			// is called without a null check, so such requests need one.
			_loadingDataStock[oneData._dataType].Add(oneData._name, resultData);
			oneData._onEndCb(true, oneData._dataType, oneData._url, resultData, oneData._data);
			onDoneOne(oneData, resultData, false);
		} else {
			// 失敗
			_failedCnt ++;
			DebugLogger.Log("DataLoaderLocal Failed("+_failedCnt +"):load_image/"+ oneData._name);
		}
	}
	private void onLocalLoadSoundDone(System.Object obj, byte[] loadingData)
	{
		DataLoaderOne oneData = obj as DataLoaderOne;
		if (loadingData != null) {
			// なにもしない
			System.Object resultData = loadingData;	// 必要なら変換
			_loadingDataStock[oneData._dataType].Add(oneData._name, resultData);
			// _data must be a Dictionary<string, object>; the callback finds isLocal set to true
			// there and receives raw bytes, not an AudioClip.
			Dictionary<string, System.Object> param = (Dictionary<string, System.Object>)oneData._data;
			param ["isLocal"] = true;
			oneData._onEndCb(true, oneData._dataType, oneData._url, resultData, oneData._data);
			onDoneOne(oneData, resultData, false);
		} else {
			// 失敗
			_failedCnt ++;
			DebugLogger.Log("DataLoaderLocal Failed("+_failedCnt +"):load_sound/"+ oneData._name);
		}
	}

	private void onLocalLoadSoundAsyncDone(bool isSuccess, string name, byte[] loadingData, System.Object obj, System.Object waitAssync)
	{
		DebugLogger.Log ("onLocalLoadSoundAsyncDone:load_sound/" + name);
		DataLoaderOne oneData = obj as DataLoaderOne;
		WaitAsync waitAsync = waitAssync as WaitAsync;
		// Unlike the image path, success is judged by isSuccess rather than by the bytes being
		// non-null.
		if (isSuccess) {
			waitAsync.set (loadingData, obj);
		} else {
			// 失敗
			_failedCnt ++;
			DebugLogger.Log("DataLoaderLocal Failed("+_failedCnt +"):load_sound/"+ oneData._name);
			if (oneData._onEndCb != null) {
				oneData._onEndCb(false, oneData._dataType, oneData._url, null, oneData._data);
			}
			onDoneOne(oneData, null, false);
		}
	}

	/// <summary>
	/// Builds a sprite over the whole texture at 100 pixels per unit, so a 256x128 texture becomes
	/// 2.56 by 1.28 units; the pivot is the centre unless _data holds a Vector2 under pivot.
	/// </summary>
	internal Sprite changeSpriteFromTexture2D(DataLoaderOne oneData, System.Object loadingData)
	{
		Vector2 offset = new Vector2(0.5f, 0.5f);
		if (oneData._data != null) {
			Dictionary<string, System.Object> data = (Dictionary<string, System.Object>)oneData._data;
			if (data.ContainsKey("pivot")) {
				offset = (Vector2)data["pivot"];
			}
		}
		Texture2D texture2d = loadingData as Texture2D;
		return Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), offset, 100f);
	}

	/// <summary>
	/// Hands a result from the file callback to a coroutine: set stores the bytes and raises a
	/// flag, and waitCor, polling once per frame, calls the end function once and stops.
	/// </summary>
	internal class WaitAsync
	{
		internal delegate void onEndCb(System.Object loadOne, byte[] loadingData);

		private byte[] _loadingData;
		private System.Object _obj;
		private bool _setFlg;
		private onEndCb _endFnc;


		internal WaitAsync(onEndCb func, MonoBehaviour mono)
		{
			_loadingData = null;
			_obj = null;
			_endFnc = func;
			_setFlg = false;
			// The coroutine starts in the constructor, before requestLoadAsync is issued; if set
			// is never called it polls until stopped, as free does.
			mono.StartCoroutine(waitCor());
		}

		public void set(byte[] loadingData, System.Object obj)
		{
			_loadingData = loadingData;
			_obj = obj;
			_setFlg = true;
		}

		private IEnumerator waitCor()
		{
			while (true) {
				if (_setFlg) {
					// ロード完了
					_endFnc(_obj, _loadingData);
					break;
				}
				yield return null;
			}
		}
	}

	//--------------------------------------------------------------
	// ロード用データ
	//--------------------------------------------------------------//
	internal class DataLoaderOne
	{
		public EDataType _dataType;	// 画像の種類
		public string _name;		// 備考名前
		public string _url;			// 掲載URL
		public System.Object _data;	// イベント取得時のデータ
		public onEndCb _onEndCb;	// ロード終了時のCB
		public DataLoaderMgr _holder;
		public MonoBehaviour _belong;


		// コンストラクタ
		public DataLoaderOne(DataLoaderMgr holder, MonoBehaviour belong)
		{
			_holder = holder;
			_belong = belong;
		}
		public void setup(EDataType dataType, string name, string url, System.Object data, onEndCb onEndCbFunc)
		{
			_dataType = dataType;
			_name = name;
			_url = url;
			_data = data;
			_onEndCb = onEndCbFunc;
		}

		public void StartLoad()
		{
			// リクエスト
			HttpSimple httpSimple = new HttpSimple (_belong, _url);
			httpSimple.OnDone = onDone;
			httpSimple.OnFail = OnFail;
			httpSimple.Request_GetMethod();
		}

		/// <summary>
		/// Converts the response by type and sets two flags: stocking adds the result to the
		/// manager's stock, cache passes it to DataCache. Textures and sprites do both, sound
		/// effects are only cached, and save, text and bytes do neither; save types request a write
		/// of the bytes and give the callback null.
		/// </summary>
		private void onDone(WWW www)
		{
			bool stocking = true;
			bool cache = true;

			System.Object loadingData = null;
			if (_dataType == EDataType.DATA_TYPE_IMG_TEXTURE) {
				// Texture形式
				Texture2D texture2d = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				texture2d.LoadImage(www.bytes);
				texture2d.name = _name;
				loadingData = texture2d;
			} else if (_dataType == EDataType.DATA_TYPE_IMG_SPRITE) {
				// Sprite形式
				Texture2D texture2d = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				texture2d.LoadImage(www.bytes);
				texture2d.name = _name;
				loadingData = texture2d;
				Sprite sprite = _holder.changeSpriteFromTexture2D(this, loadingData);
				sprite.name = _name;
				loadingData = sprite;
			} else if (_dataType == EDataType.DATA_TYPE_SOUND_SE) {
				// audioClip
				loadingData = www.audioClip;
				stocking = false;
			} else if (_dataType == EDataType.DATA_TYPE_IMG_SAVE ||
				_dataType == EDataType.DATA_TYPE_SOUND_SAVE) {
				// そのまま保存
				string pathRoot = LOAD_IMAGE_PATH;
				if (_dataType == EDataType.DATA_TYPE_SOUND_SAVE) {
					pathRoot = LOAD_SOUND_PATH;
				}
				Singleton<LocalFileManage>.GetInstance().requestWrite(pathRoot, _name, www.bytes, null);
				stocking = false;
				cache = false;	// 保存させているので不要
			} else if (_dataType == EDataType.DATA_TYPE_TEXT) {
				// text
				loadingData = www.text;
				stocking = false;
				cache = false;
			} else if (_dataType == EDataType.DATA_TYPE_BYTES) {
				// bytes
				loadingData = www.bytes;
				stocking = false;
				cache = false;
			}

			if (stocking) {
				_holder._loadingDataStock[_dataType].Add (_name, loadingData);
			}
			if (_onEndCb != null) {
				_onEndCb(true, _dataType, _url, loadingData, _data);
			}
			_holder.onDoneOne(this, loadingData, cache);
		}

		/// <summary>
		/// Reports failure to the caller before onFailedOne decides whether to retry.
		/// </summary>
		private void OnFail(WWW www)
		{
			if (_onEndCb != null) {
				_onEndCb(false, _dataType, _url, null, _data);
			}
			_holder.onFailedOne(this);
		}
	}
	//--------------------------------------------------------------//
	// private <---
	//--------------------------------------------------------------//

}
