/*
 * Shows one advertising banner at the top of the screen, chosen at random by weight from the
 * entries passed to SetBannerResponse. Init must run after SetBannerResponse: it requests images
 * for self banners that are not already in the loader's stock, and marks the manager initialized
 * only once the loader reports all loads done. DisplayBanner builds either a sprite banner with a
 * touch collider or a component-driven Eball banner. Update opens the chosen banner's link when
 * the banner is tapped, and Destroy removes the banner so it can be shown again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BannerManager : SingletonMonoBehaviour<BannerManager>
{
	private class BannerData
	{
		private int _bannerId;
		private int _bannerType;
		private int _bannerImageId;
		private string _url;
		private int _rate;

		public BannerData(BannerResponse response)
		{
			_bannerId = response.bannerId;
			_bannerType = response.bannerType;
			_bannerImageId = response.bannerImageId;
			_url = response.url;
			_rate = response.rate;
		}

		public int BannerId
		{
			get { return _bannerId; }
		}

		public int BannerType
		{
			get { return _bannerType; }
		}

		public int BannerImageId
		{
			get { return _bannerImageId; }
		}

		public string Url
		{
			get { return _url; }
		}

		public int Rate
		{
			get { return _rate; }
		}
	}

	/// <summary>
	/// Self banners use sprites downloaded by image ID, while Eball banners are drawn by the
	/// EballBannerViewCustom component instead.
	/// </summary>
	private const int BANNER_TYPE_SELF = 1;
	private const int BANNER_TYPE_EBALL = 2;
	private const string DEFAULT_URL = "http://www.studio.example/";

	private bool _isInitialized = false;
	private bool _isDisplayBanner = false;

	private DataLoaderMgr _dataLoaderMgr;
	private StockImageData _stockImageData;
	private Dictionary<string, object> _loadSpriteList;

	private List<BannerData> _bannerDatas = new List<BannerData>();

	private GameObject _banner;
	private GameObject _bannerBack;
	private BannerData _currentBannerData;

	/// <summary>
	/// バナー画像が押されたかフラグ
	/// </summary>
	private bool _isBannerTouch = false;

	/// <summary>
	/// バナー画像が押された経過時間（何度も押下検出をしないようにするため）
	/// </summary>
	private int _bannerTouchTimer = 0;

	/// <summary>
	/// While this is false, Eball entries are filtered out of the draw and never shown.
	/// </summary>
	private bool _isEnableEballBanner = true;

	public void SetBannerResponse(List<BannerResponse> bannerResponses)
	{
		// This appends rather than replaces, so calling it twice keeps the entries from both
		// calls.
		int num = bannerResponses.Count;
		for ( var i = 0; i < num; i++ )
		{
			BannerData bannerData = new BannerData( bannerResponses[i] );
			_bannerDatas.Add( bannerData );
		}
	}

	public IEnumerator Init()
	{
		_dataLoaderMgr = Singleton<DataLoaderMgr>.GetInstance();
		_dataLoaderMgr.setup( this );
		_stockImageData = Singleton<StockImageData>.GetInstance();

		requestImageLoad();
		yield return StartCoroutine( checkLoadAllEnd() );
	}

	private IEnumerator checkLoadAllEnd()
	{
		bool load_end = false;
		do
		{
			if( _dataLoaderMgr.isLoadingEnd() )
			{
				load_end = true;
			}
			else if( _dataLoaderMgr.isFailedLoading() )
			{
				// On a failed load the coroutine ends without setting _isInitialized, so
				// CanDisplayBanner stays false unless a later Init succeeds.
				yield break;
			}
			yield return null;
		}
		while( !load_end );
		Debug.Log( "全バナーの読み込みが完了！" );
		_isInitialized = true;
	}

	public bool IsInitialized()
	{
		return _isInitialized;
	}

	private void requestImageLoad()
	{
		int num = _bannerDatas.Count;
		if( num == 0 )
		{
			return;
		}

		//画像ロードリスト
		Dictionary<string, string> loadImgList = new Dictionary<string, string>();
		for( int i = 0; i < num; i++ )
		{
			if ( _bannerDatas[i].BannerType != BANNER_TYPE_SELF )
			{
				continue;
			}

			string name = GetBannerImageKey(_bannerDatas[i].BannerImageId);
			string path = GetBannerImagePath(_bannerDatas[i].BannerImageId);
			// Banners that share one image ID collapse to a single download under that image's
			// key.
			if( !loadImgList.ContainsKey( name ) )
			{
				loadImgList.Add( name, path );
			}
			else
			{
				loadImgList[name] = path;
			}
		}
		// 既にDLした画像は除外
		Dictionary<string, object> stock_list
			= _dataLoaderMgr.getDataStock( DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE );
		foreach( KeyValuePair<string, string> kv in loadImgList )
		{
			if( stock_list.ContainsKey( kv.Key ) )
			{
				continue;
			}
			string url = Common.GetDataImgServerURL(kv.Value);
			Dictionary<string, object> add_dic = setRequestSpriteAddData(kv.Key);

            // 非同期通信を開始.引数はDataLoaderMgr.requestLoad()参照.
            _dataLoaderMgr.requestLoad(
				DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE,
				kv.Key,		// データキー
				url,		// URL
				add_dic,
				onEndLoadImage );
		}
	}

	/// <summary>
	/// Returns null, so requestLoad gets no extra data for these downloads.
	/// </summary>
	private Dictionary<string, object> setRequestSpriteAddData( string image_name )
	{
		// プラットフォームを上書きしたい場合は、以下の戻り値を変更する
		return null;
	}

    /**
	 * 非同期通信の完了を処理するコールバック関数. 成功/失敗は引数のisSuccessを使って判定する.
	 */
    private void onEndLoadImage(bool isSuccess, DataLoaderMgr.EDataType type, string url, object loadingData, object cbParam)
	{
		// The downloaded sprite stays in the loader's stock, and DisplayBanner reads it from
		// there, so nothing is stored here.
		if (isSuccess)
		{
			// リスト化画像は後で読むようにするので
			// スルー
			Debug.Log("request Success : " + url);
		}
    }

	public void DisplayBanner()
	{
		// Stops a second banner from being built while one exists, so Destroy must run before
		// DisplayBanner is called again.
		if (_banner || _bannerBack)
		{
			return;
		}

		// With no server entries, a bundled default image is shown, and a tap on it opens
		// DEFAULT_URL.
		if (_bannerDatas.Count == 0)
		{
			Sprite defaultSprite = Resources.Load<Sprite>(Common.GetResourcesBannerPath("0000"));
			AddBannerObject(defaultSprite);
		}
		else
		{
			// バナーを抽選して決める
			_currentBannerData = GetRandomBannerData();
			if (_currentBannerData == null)
			{
				// This happens when no entry can be drawn or all weights are zero; the display
				// flag stays false, so a later call can try again.
				return;
			}

			if (_currentBannerData.BannerType == BANNER_TYPE_SELF)
			{
				// 読み込みがWWWが失敗していると、
				// 画像がデフォルト画像になるので
				// 生成前にcheckしましょう
				Dictionary<string, object> loaded_list = _dataLoaderMgr.getDataStock(DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE);
				_loadSpriteList = _stockImageData.setLoadSpriteData(loaded_list);
				// 動的にリストインスタンスされた画像を設定
				string spriteKey = GetBannerImageKey(_currentBannerData.BannerImageId);
				// Looks up the sprite by the same key requestImageLoad used; for example, image ID
				// 12 gives "banner_0012".
				Sprite sprite = _loadSpriteList[spriteKey] as Sprite;

				AddBannerObject(sprite);
			}
			else if (_isEnableEballBanner && _currentBannerData.BannerType == BANNER_TYPE_EBALL)
			{
				_banner = GameObjectFactory.create("Banner", "UI", (int)Layer.UI, null);

				EballBannerViewCustom eballBanner = _banner.AddComponent<EballBannerViewCustom>();
				eballBanner.Init();
				eballBanner.SetVisible();
			}
		}

		_isDisplayBanner = true;
	}

	/// <summary>
	/// Weighted draw: with rates 30 and 70, point falls in 0 to 99. A point of 45 is not under the
	/// first cumulative total of 30 but is under 100, so the second entry is chosen. A total of 0
	/// gives a point of 0, which matches nothing, so null is returned.
	/// </summary>
	private BannerData GetRandomBannerData()
	{
		List<BannerData> bannerDatas = ExtractCanDisplayBannerData();

		int rateSum = 0;
		for (int i = 0; i < bannerDatas.Count; i++)
		{
			rateSum += bannerDatas[i].Rate;
		}
		int point = UnityEngine.Random.Range(0, rateSum);
		int rate = 0;
		for (int i = 0; i < bannerDatas.Count; i++)
		{
			rate += bannerDatas[i].Rate;
			if (point < rate)
			{
				return bannerDatas[i];
			}
		}
		return null;
	}

	private List<BannerData> ExtractCanDisplayBannerData()
	{
		if (_isEnableEballBanner)
		{
			// Returns the stored list itself, not a copy, when every type may be shown.
			return _bannerDatas;
		}

		List<BannerData> bannerDatas = new List<BannerData>();
		for (var i = 0; i < _bannerDatas.Count; i++)
		{
			if (_bannerDatas[i].BannerType == BANNER_TYPE_SELF)
			{
				bannerDatas.Add(_bannerDatas[i]);
			}
		}

		return bannerDatas;
	}

	private void AddBannerObject(Sprite bannerSprite)
	{
		// バナー部分の枠を設定
		_bannerBack = GameObjectFactory.create("BannerBack", "UI", (int)Layer.UI, null);
		// The frame and the banner sit at the same position, and sorting orders 10 and 11 keep the
		// banner image drawn over its frame.
		_bannerBack.transform.localPosition = new Vector3(0.0f, 3.650f, 0.0f);
		Sprite backSprite = UnityEngine.Resources.Load<Sprite>(Common.GetResourcesBannerPath("back"));
		SpriteRendererFactory.addSpriteRenderer(_bannerBack, backSprite, Vector3.one, "UI", 10);

		// バナー広告画像を設定
		_banner = GameObjectFactory.create("Banner", "UI", (int)Layer.UI, null);
		_banner.transform.localPosition = new Vector3(0.0f, 3.650f, 0.0f);
		// 動的にリストインスタンスされた画像を設定
		SpriteRenderer spriteRenderer = SpriteRendererFactory.addSpriteRenderer(_banner, bannerSprite, Vector3.one, "UI", 11);

		// バナー画像をタッチした時のサイズ設定
		BoxCollider2D collider = _banner.AddComponent<BoxCollider2D>();
		// The collider matches the sprite's bounds, so the tap test in Update hits anywhere on the
		// image.
		collider.size = spriteRenderer.bounds.size;
	}

	private string GetBannerImageKey(int bannerImageId)
	{
		// D4 pads the ID to four digits, so ID 7 gives "banner_0007" here and "common/banner/0007"
		// as the path.
		return string.Format("banner_{0:D4}", bannerImageId);
	}

	private string GetBannerImagePath(int bannerImageId)
	{
		string imgPath = string.Format("common/banner/{0:D4}", bannerImageId);
		return imgPath;
	}

	public bool CanDisplayBanner()
	{
		return IsInitialized() && !_isDisplayBanner;
	}

	public bool IsDisplayBanner()
	{
		return _isDisplayBanner;
	}

	public void Destroy()
	{
		if (!IsDisplayBanner())
		{
			return;
		}

		if (_bannerBack)
		{
			Destroy(_bannerBack);
		}
		if (_banner)
		{
			Destroy(_banner);
		}

		if (_isEnableEballBanner)
		{
			// Destroy defers removal until the end of the frame, so Find can still reach the
			// "Banner" object just passed to Destroy and run its cleanup.
			GameObject bannerObj = GameObject.Find("Banner").gameObject;
			EballBannerViewCustom eballBanner = bannerObj.GetComponent<EballBannerViewCustom>();
			if (eballBanner)
			{
				eballBanner.OnDestory();
			}
		}

		_isDisplayBanner = false;
		_isBannerTouch = false;
		_bannerTouchTimer = 0;
		_currentBannerData = null;
	}

	private void Update()
	{
		if (!IsDisplayBanner())
		{
			return;
		}

		if (_isBannerTouch)
		{
			// Debounce: after a tap, the next nine frames are ignored, and the tenth frame resets
			// the flag and checks touches again.
			_bannerTouchTimer++;
			if (_bannerTouchTimer < 10)
			{
				return;
			}
			_isBannerTouch = false;
			_bannerTouchTimer = 0;
		}
		int touchCount = Input.touchCount;
		if (touchCount == 0)
		{
			return;
		}
		// The point comes from mousePosition while touchCount only decides whether to test at all;
		// the hit is matched by the name "Banner", which both kinds of banner are given.
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Collider2D hit = Physics2D.OverlapPoint(pos);
		if (hit)
		{
			GameObject hitobj = hit.transform.gameObject;
			Debug.Log(hitobj.name);
			if (hitobj.name == "Banner")
			{

				_isBannerTouch = true;
				// リンクを開く
				string url = DEFAULT_URL;
				// With no server entries only the default banner can be showing, so the default
				// link stays in use.
				if (_bannerDatas.Count > 0)
				{
					url = _currentBannerData.Url;
				}
				Application.OpenURL(url);
			}
		}
	}
}
