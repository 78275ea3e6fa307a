/*
 * Runs the title screen from launch until it hands off to the next scene. Start builds the static
 * UI and starts StartScene, which fetches domain info, sets up the loader and database singletons,
 * and starts a local database check; on success that check continues into getSceneData. A tap
 * handled by OnMouseDown requests the image and sound manifest CSVs. Their callbacks queue file
 * downloads and set the install counts, which checkLoadAllEnd turns into a gauge and loopTips uses
 * for first-play tips. When the loader reports completion, NextScene chooses the battle, the
 * resume dialog or the main scene, and _nextSceneFlg lets the tap start this only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class TitleManage : MonoBehaviourCustom
{
	[SerializeField]
	private Camera _mainCamera;

	[SerializeField]
	private GameObject _logoObj;

	[SerializeField]
	private Text _touchScreen;

	[SerializeField]
	private Text _nowLoadingStr;

	[SerializeField]
	private RectTransform _cacheClearButton;

	[SerializeField]
	private RectTransform _userPolicyButton;

	[SerializeField]
	private CanvasGroup _tipsGroup;

	[SerializeField]
	private Image _tipsImage;

	[SerializeField]
	private Text _tipsTitleMainText;

	[SerializeField]
	private Text _tipsTitleSubText;

	[SerializeField]
	private Text _tipsInfoMainText;

	[SerializeField]
	private Text _tipsInfoSubText;

	[SerializeField]
	private UnityEngine.Collider2D _touchColl;

	private ShopData _shopData;

	private Dictionary<string, string> _preloadingDic;

	/// <summary>
	/// -1 until the image manifest callback has run; after that it holds the loader's pending
	/// request count taken when that callback finished queuing.
	/// </summary>
	private int _installImageMax = -1;

	private int _installSoundMax = -1;

	private GaugeUI _installGauge;

	private int _fontSize;

	private GUIStyle _guiStyleLabel;

	private GUIStyle _guiStyleButton;

	private bool _nextSceneFlg;

	private string _copyrightStr = "Copyright © 2016 Sample Works Co.";
	private List<Sprite> _howToPlayImageList;

	/// <summary>
	/// Combined progress total: -1 while either manifest count is still unknown, otherwise the
	/// larger of the two. Example: image 40 and sound 12 gives 40. Each callback stores the
	/// loader's whole ReqListCount at that moment, not only its own additions.
	/// </summary>
	private int _installMax
	{
		get
		{
			if (_installImageMax == -1 || _installSoundMax == -1)
			{
				return -1;
			}
			return Mathf.Max(_installImageMax, _installSoundMax);
		}
	}

	/// <summary>
	/// Layout runs before StartScene so the gauge, buttons and prompt exist and are hidden before
	/// the coroutine shows them again; the path dump only goes to the debug log.
	/// </summary>
	private void Start()
	{
		startSetting();
		_shopData = Singleton<ShopData>.GetInstance();
		_fontSize = 32;
		drawTitle();
		StartCoroutine(StartScene());
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		stringBuilder.AppendLine("==================== File Save Path ====================");
		stringBuilder.AppendLine("Application.dataPath=" + Application.dataPath);
		stringBuilder.AppendLine("Application.persistentDataPath=" + Application.persistentDataPath);
		stringBuilder.AppendLine("Application.temporaryCachePath=" + Application.temporaryCachePath);
		DebugLogger.Log(stringBuilder.ToString());
	}

	private void drawTitle()
	{
		GameObject.Find("LoadScene").GetComponent<LoadScene>();
		GameObject versionLabelObject = Common.getChildGameObject("Canvas", "VersionLabel");
		GameObject copyrightLabelObject = Common.getChildGameObject("Canvas", "CopyrightLabel");
		Text versionLabel = versionLabelObject.GetComponent<Text>();
		Text copyrightLabel = copyrightLabelObject.GetComponent<Text>();
		Outline copyrightOutline = copyrightLabelObject.GetComponent<Outline>();
		versionLabel.text = "Ver " + Common.GetBinVersion();
		_userPolicyButton.gameObject.SetActive(false);
		copyrightLabel.font = Common.DEFAULT_FONT;
		copyrightLabel.color = Color.white;
		copyrightLabel.alignment = TextAnchor.MiddleCenter;
		copyrightLabel.fontSize = 18;
		copyrightLabel.text = _copyrightStr;
		copyrightOutline.effectColor = Color.black;
		StartCoroutine(moveTitleLogo());
		_touchScreen.gameObject.SetActive(false);
		_cacheClearButton.gameObject.SetActive(false);
		_cacheClearButton.GetComponent<Button>().onClick.AddListener(cacheClear);
		_userPolicyButton.GetComponent<Button>().onClick.AddListener(onClickUserPolicyButton);
		_installGauge = Common.getGameObjectComponent<GaugeUI>("InstallGauge");
		// The 0..100 range matches the percentage that checkLoadAllEnd passes to changeValue.
		_installGauge.setting(100f);
		_installGauge.changeValue(0f);
		_installGauge.gameObject.SetActive(false);
	}

	/// <summary>
	/// Resetting both counts to -1 makes _installMax report "unknown" until fresh manifests arrive.
	/// The domain request is then polled once per frame through IsHttpCmp.
	/// </summary>
	public IEnumerator StartScene()
	{
		_installImageMax = -1;
		_installSoundMax = -1;
		DomainGetApi api = new DomainGetApi();
		api.Startup();
		api.Request = new DomainGetApi.DomainGetApiRequest();
		api.Request.env = Common.GetEnvironmentServer();
		StartCoroutine(api.RequestStart());
		while (true)
		{
			if (api.IsHttpCmp)
			{
				break;
			}
			yield return null;
		}
		// Domain info from the response is stored before any loader or database setup below runs.
		Common.SetDomainInfo(api.Response);
		Singleton<DataLoaderMgr>.GetInstance().setup(this);
		Singleton<LocalFileManage>.GetInstance().setup(this);
		Singleton<LocalDataBase>.GetInstance().setup(this);
		// The version check runs asynchronously: checkEndCb continues into getSceneData, while
		// this coroutine goes on to enable the tap prompt without waiting for it.
		Singleton<LocalDataBase>.GetInstance().checkVersionAndUpdate(checkEndCb);
		// FIRST_PLAY_END is written only in transitionBattleScene, so the five how-to-play sprites
		// used by loopTips are loaded only until the first battle has started.
		if (!PlayerPrefs.HasKey("FIRST_PLAY_END"))
		{
			_howToPlayImageList = new List<Sprite>();
			_howToPlayImageList.Add(Resources.Load<Sprite>(Common.GetResourcesLoadPath("howtoplay01")));
			_howToPlayImageList.Add(Resources.Load<Sprite>(Common.GetResourcesLoadPath("howtoplay02")));
			_howToPlayImageList.Add(Resources.Load<Sprite>(Common.GetResourcesLoadPath("howtoplay03")));
			_howToPlayImageList.Add(Resources.Load<Sprite>(Common.GetResourcesLoadPath("howtoplay04")));
			_howToPlayImageList.Add(Resources.Load<Sprite>(Common.GetResourcesLoadPath("howtoplay05")));
		}
		_preloadingDic = null;
		_installGauge.gameObject.SetActive(false);
		_touchScreen.gameObject.SetActive(true);
		_cacheClearButton.gameObject.SetActive(true);
		// Enabling the collider is what lets OnMouseDown receive the tap that starts downloading.
		_touchColl.enabled = true;
		StartCoroutine(moveTouchScreen());
		LoadScene load_scene = SingletonMonoBehaviour<LoadScene>.GetInstance();
		load_scene.endLoading();
	}

	/// <summary>
	/// Runs once every download has ended. It starts the game manager, then checks in order: first
	/// play goes to the first battle through the start API, a saved suspension offers resume or
	/// delete, and anything else goes to Main.
	/// </summary>
	private IEnumerator NextScene()
	{
		GameLib.GameMgr gameMgr = GameLib.GameMgr.GetInstance();
		yield return StartCoroutine(gameMgr.StartupGame());
		DebugLogger.Log("TitleManage NextScene dbg1");
		LoadScene load_scene = SingletonMonoBehaviour<LoadScene>.GetInstance();
		if (!PlayerPrefs.HasKey("FIRST_PLAY_END"))
		{
			StartCoroutine(transitionBattleScene());
		}
		else if (IsBattleResume())
		{
			// The first button cancels the suspended battle on the server and then goes to Main;
			// the second resumes straight into Battle.
			Singleton<SceneAlertManager>.GetInstance().show(string.Empty, Singleton<TextData>.GetInstance().data["RESUME_DATA_MESSAGE"], Singleton<TextData>.GetInstance().data["RESUME_DATA_DELETE"], Singleton<TextData>.GetInstance().data["RESUME_DATA_START"], delegate
			{
				StartCoroutine(cancelBattleResume());
			}, delegate
			{
				load_scene.nextScene("Battle");
			}, null, false, _mainCamera, "UI", 0);
		}
		else
		{
			load_scene.nextScene("Main");
		}
	}

	/// <summary>
	/// True only when the receipt, product id and store product id are all stored; any missing key
	/// means there is no purchase to resume.
	/// </summary>
	public bool IsPurchaseResume()
	{
		bool result = false;
		result = PlayerPrefs.HasKey("PURCHASE_RECEIPT");
		if (!result)
		{
			return false;
		}
		result = PlayerPrefs.HasKey("PURCHASE_PRODUCT_ID");
		if (!result)
		{
			return false;
		}
		result = PlayerPrefs.HasKey("PURCHASE_STORE_PRODUCT_ID");
		return result;
	}

	public bool IsBattleResume()
	{
		return PlayerPrefs.HasKey("BATTLE_SUSPENSION_INFO");
	}

	/// <summary>
	/// Waits for the cancel reply, deletes the local battle save and goes to Main. The response
	/// status is only logged, so the transition happens whatever status comes back.
	/// </summary>
	public IEnumerator cancelBattleResume()
	{
		BattleCancelApi api = new BattleCancelApi();
		api.Startup();
		api.Request = new BattleCancelApi.BattleCancelRequest();
		StartCoroutine(api.RequestStart());
		while (true)
		{
			if (api.IsHttpCmp)
			{
				break;
			}
			yield return null;
		}
		DebugLogger.Log("battleCancelApi.Response.status = " + api.Response.status);
		Singleton<BattleData>.GetInstance().saveDelete();
		SingletonMonoBehaviour<LoadScene>.GetInstance().nextScene("Main");
	}

	/// <summary>
	/// The first-play flag is saved only after the start request completes, so quitting before that
	/// point sends the next launch down the first-play route again.
	/// </summary>
	public IEnumerator transitionBattleScene()
	{
		BattleStartApi api = new BattleStartApi();
		api.Startup();
		api.Request = new BattleStartApi.BattleStartRequest();
		StartCoroutine(api.RequestStart());
		while (true)
		{
			if (api.IsHttpCmp)
			{
				break;
			}
			yield return null;
		}
		PlayerPrefs.SetString("FIRST_PLAY_END", "true");
		SingletonMonoBehaviour<LoadScene>.GetInstance().nextScene("Battle");
	}

	/// <summary>
	/// Tap handler for the title collider. The world-space touch point is scaled by 100 and then
	/// compared with each button's localPosition ± half its sizeDelta. Example: a button centred at
	/// (300,-500) with size 200x80 covers x 200..400 and y -540..-460. Taps inside the cache-clear
	/// button, or inside the policy button when it is active, are ignored so those clicks don't
	/// also start loading.
	/// </summary>
	private void OnMouseDown()
	{
		Vector2 touchPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition) * 100f;
		Vector2 buttonHalfSize = _cacheClearButton.sizeDelta * 0.5f;
		Vector2 buttonCenter = _cacheClearButton.localPosition;
		if (touchPoint.x >= buttonCenter.x - buttonHalfSize.x && touchPoint.x <= buttonCenter.x + buttonHalfSize.x && touchPoint.y >= buttonCenter.y - buttonHalfSize.y && touchPoint.y <= buttonCenter.y + buttonHalfSize.y)
		{
			return;
		}
		if (_userPolicyButton.gameObject.activeSelf)
		{
			buttonHalfSize = _userPolicyButton.sizeDelta * 0.5f;
			buttonCenter = _userPolicyButton.localPosition;
			if (touchPoint.x >= buttonCenter.x - buttonHalfSize.x && touchPoint.x <= buttonCenter.x + buttonHalfSize.x && touchPoint.y >= buttonCenter.y - buttonHalfSize.y && touchPoint.y <= buttonCenter.y + buttonHalfSize.y)
			{
				return;
			}
		}
		// Ignored while an alert is open or after an earlier tap was accepted; setting
		// _nextSceneFlg also ends the blinking in moveTouchScreen.
		if (!Singleton<SceneAlertManager>.GetInstance().isShow && !_nextSceneFlg)
		{
			DataLoaderMgr instance = Singleton<DataLoaderMgr>.GetInstance();
			string data_path_s = Common.GetDataImgServerNoExtensionURL("load_image.csv");
			// Both manifests are fetched as raw bytes and their callbacks queue the real files.
			// checkLoadAllEnd starts immediately and polls the loader from the next frame on.
			instance.requestLoad(DataLoaderMgr.EDataType.DATA_TYPE_BYTES, string.Empty, data_path_s, null, onEndLoadImageCsv);
			data_path_s = Common.GetDataSoundServerNoExtensionURL("load_sound.csv");
			instance.requestLoad(DataLoaderMgr.EDataType.DATA_TYPE_BYTES, string.Empty, data_path_s, null, onEndLoadSoundCsv);
			StartCoroutine(checkLoadAllEnd());
			if (!PlayerPrefs.HasKey("FIRST_PLAY_END"))
			{
				StartCoroutine(loopTips());
			}
			_nextSceneFlg = true;
			DebugLogger.Log("************************************************************************");
		}
	}

	/// <summary>
	/// Only HashMatch and DownLoadSuccess continue to getSceneData; any other code shows the load
	/// error screen instead.
	/// </summary>
	private void checkEndCb(LocalDataBase.ResultCode code)
	{
		DebugLogger.Log("ローカルデータベースチェック終了。\ncode：" + code);
		if (code == LocalDataBase.ResultCode.HashMatch || code == LocalDataBase.ResultCode.DownLoadSuccess)
		{
			StartCoroutine(getSceneData());
		}
		else
		{
			Debug.LogError("ローカルデータベースのダウンロードに失敗");
			SingletonMonoBehaviour<LoadScene>.GetInstance().loadError(null);
		}
	}

	/// <summary>
	/// Waits for user data, then in order: resumes an interrupted purchase, runs a URL-scheme code,
	/// loads level and text data, shows the policy button, shows the banner when allowed and starts
	/// the title BGM.
	/// </summary>
	private IEnumerator getSceneData()
	{
		UserData userData = Singleton<UserData>.GetInstance();
		userData.checkGetUserData(this);
		while (!userData.isGetData())
		{
			yield return null;
		}
		// The shop list is fetched first because the purchaser is initialised from its response,
		// with exeProcessPurchase passed as the purchase handler.
		if (IsPurchaseResume())
		{
			ShopListApi api = new ShopListApi();
			api.Startup();
			api.Request = new ShopListApi.ShopListRequest();
			api.Request.ageType = Singleton<UserData>.GetInstance().AgeType;
			StartCoroutine(api.RequestStart());
			while (true)
			{
				if (api.IsHttpCmp)
				{
					break;
				}
				yield return null;
			}
			GameLib.GameMgr gameMgr = GameLib.GameMgr.GetInstance();
			yield return StartCoroutine(gameMgr.InitPurchaserCoroutine(api.Response, exeProcessPurchase));
			gameMgr.Purchaser.SetShopManage(null);
		}
		// The code API is called only when both code_id and code are present; otherwise the stored
		// scheme data is deleted. int.Parse throws if code_id is not numeric.
		if (URLSchemeReader.ExistURLSchemeData())
		{
			string codeId = URLSchemeReader.GetURLSchemeParam("code_id");
			string code = URLSchemeReader.GetURLSchemeParam("code");
			if (codeId != null && code != null)
			{
				CodeExecApi codeApi = new CodeExecApi();
				codeApi.Startup();
				codeApi.Request = new CodeExecApi.CodeExecRequest();
				codeApi.Request.codeId = int.Parse(codeId);
				codeApi.Request.code = code;
				StartCoroutine(codeApi.RequestStart());
				while (true)
				{
					if (codeApi.IsHttpCmp)
					{
						break;
					}
					yield return null;
				}
				DebugLogger.Log("codeExecApi.Response.status = " + codeApi.Response.status);
			}
			else
			{
				URLSchemeReader.DeleteURLSchemeData();
			}
		}
		Singleton<GameLvData>.GetInstance().loadGameLvData();
		Singleton<TextData>.GetInstance().saveTextData();
		_userPolicyButton.gameObject.SetActive(true);
		Text userPolicyLabel = Common.getChildComponent<Text>(_userPolicyButton.gameObject, "Text");
		userPolicyLabel.font = Common.DEFAULT_FONT;
		UITextFactory.setTextUI(userPolicyLabel.gameObject, Singleton<TextData>.GetInstance().getTextData("USER_POLICY"));
		BannerManager bannerManager = SingletonMonoBehaviour<BannerManager>.GetInstance();
		yield return bannerManager.Init();
		if (bannerManager.CanDisplayBanner())
		{
			bannerManager.DisplayBanner();
		}
		SingletonMonoBehaviour<AudioManage>.GetInstance().playBgm(AudioBgmType.TITLE);
	}

	/// <summary>
	/// Runs every frame: it destroys any displayed banner first, then updates the gauge and the
	/// NOWLOADING dots, and exits on loader end or failure. The gauge shows 0 while _installMax is
	/// -1 and 100 when it is 0 or nothing is pending. Example: _installMax 40 with 10 requests
	/// pending gives (40-10)/40*100 = 75.
	/// </summary>
	private IEnumerator checkLoadAllEnd()
	{
		BannerManager bannerManager = SingletonMonoBehaviour<BannerManager>.GetInstance();
		if (bannerManager.IsDisplayBanner())
		{
			bannerManager.Destroy();
		}
		bool load_end = false;
		// The dots advance every 0.7 s: NOWLOADING, then one, two and three dots, then back to
		// none.
		float timeleft = 0.7f;
		_nowLoadingStr.text = "NOWLOADING";
		do
		{
			float gaugeValue = 0f;
			if (_installMax == 0)
			{
				gaugeValue = 100f;
			}
			else if (_installMax >= 1)
			{
				if (!_installGauge.gameObject.activeSelf)
				{
					_installGauge.gameObject.SetActive(true);
				}
				if (Singleton<DataLoaderMgr>.GetInstance().ReqListCount == 0)
				{
					gaugeValue = 100f;
				}
				else
				{
					// Clamped so that a pending count larger than _installMax yields 0 instead of
					// a negative percentage.
					int num = Mathf.Max(0, _installMax - Singleton<DataLoaderMgr>.GetInstance().ReqListCount);
					DebugLogger.Log("(requestRem:" + num + " / _installMax:" + _installMax + ") * 100.0f");
					gaugeValue = (float)num / (float)_installMax * 100f;
				}
			}
			gaugeValue = Mathf.Max(0f, gaugeValue);
			_installGauge.changeValue(gaugeValue);
			timeleft -= Time.deltaTime;
			if (timeleft <= 0f)
			{
				if (_nowLoadingStr.text == "NOWLOADING...")
				{
					_nowLoadingStr.text = "NOWLOADING";
				}
				else
				{
					_nowLoadingStr.text += ".";
				}
				timeleft = 0.7f;
			}
			if (Singleton<DataLoaderMgr>.GetInstance().isLoadingEnd())
			{
				DebugLogger.Log("LoadingEnd!!!");
				load_end = true;
			}
			else
			{
				// On failure the error screen is shown and the coroutine stops without hiding the
				// gauge or calling NextScene.
				if (Singleton<DataLoaderMgr>.GetInstance().isFailedLoading())
				{
					DebugLogger.Log("LoadingFailed!!!");
					LoadScene load_scene = SingletonMonoBehaviour<LoadScene>.GetInstance();
					load_scene.loadError(null);
					yield break;
				}
				DebugLogger.Log("gaugeValue:" + gaugeValue);
			}
			yield return null;
		}
		while (!load_end);
		DebugLogger.Log("全ての読み込みが完了！");
		_installGauge.gameObject.SetActive(false);
		StartCoroutine(NextScene());
	}

	private void accessLocalDB()
	{
		_preloadingDic = new Dictionary<string, string>();
		DataTable preloadingData = Singleton<lm_preloading>.GetInstance().getPreloadingData();
		int count = preloadingData.Rows.Count;
		for (int i = 0; i < count; i++)
		{
			DataRow dataRow = preloadingData.Rows[i];
			string key = Convert.ToString(dataRow["save_name"]);
			string value = Convert.ToString(dataRow["file_path"]);
			_preloadingDic.Add(key, value);
		}
	}

	/// <summary>
	/// Image manifest callback. Each CRLF-separated line has the form "folder\file,value"; a key is
	/// derived from the folder and file name, and the value is written to PlayerPrefs under that
	/// key. Each entry with a non-empty key is then queued as an image-save download under the same
	/// key. Failure does nothing, leaving the count at -1.
	/// </summary>
	private void onEndLoadImageCsv(bool isSuccess, DataLoaderMgr.EDataType type, string url, object loadingData, object cbParam)
	{
		if (isSuccess)
		{
			if (_installImageMax == -1)
			{
				_installImageMax = 0;
			}
			byte[] src = (byte[])loadingData;
			uint crc = CRC32.Compute(src);
			// The CRC of the whole manifest, as hex, is stored under LoadImageCsv as its
			// fingerprint.
			string crcHex = crc.ToString("X2");
			PlayerPrefs.DeleteKey("LoadImageCsv");
			if (PlayerPrefs.HasKey("LoadImageCsv") && PlayerPrefs.GetString("LoadImageCsv") == crcHex)
			{
				return;
			}
			PlayerPrefs.SetString("LoadImageCsv", crcHex);
			_preloadingDic = new Dictionary<string, string>();
			string csvText = System.Text.Encoding.UTF8.GetString(src);
			string[] lines = csvText.Split(new string[1]
			{
				"\r\n"
			}, StringSplitOptions.RemoveEmptyEntries);
			foreach (string line in lines)
			{
				string[] columns = line.Split(new string[1]
				{
					","
				}, StringSplitOptions.RemoveEmptyEntries);
				// The first column splits on backslash into folder and file name; a line lacking a
				// comma-separated value or a backslash throws an index exception.
				string[] pathParts = columns[0].Split(new string[1]
				{
					"\\"
				}, StringSplitOptions.RemoveEmptyEntries);
				string folder = pathParts[0];
				string fileName = pathParts[1];
				string csvValue = columns[1];
				string saveKey = string.Empty;
				// Each folder takes fixed character offsets from the file name, and numeric parts
				// go through int.Parse, which drops leading zeros. Example: "bg012.png" gives
				// Substring(2,3) = "012" and the key "bg_12"; "00123ab.png" in object gives
				// "object_123ab".
				if (folder == "bg")
				{
					string number = fileName.Substring(2, 3);
					saveKey = "bg_" + int.Parse(number);
				}
				else if (folder == "object")
				{
					string number = fileName.Substring(0, 5);
					string suffix = fileName.Substring(5, 2);
					saveKey = "object_" + int.Parse(number) + suffix;
				}
				else if (folder == "object_dead")
				{
					// The id is kept as raw text, so its zeros stay: "00123_05.png" gives
					// "object_00123_5".
					string id = fileName.Substring(0, 5);
					string number = fileName.Substring(6, 2);
					saveKey = "object_" + id + "_" + int.Parse(number);
				}
				else if (folder == "texture")
				{
					string[] nameParts = fileName.Split(new string[1]
					{
						"."
					}, StringSplitOptions.RemoveEmptyEntries);
					saveKey = "texture_" + nameParts[0];
				}
				else if (folder == "drop")
				{
					string[] nameParts = fileName.Split(new string[1]
					{
						"."
					}, StringSplitOptions.RemoveEmptyEntries);
					saveKey = "drop_" + int.Parse(nameParts[0]);
				}
				else if (folder == "weapon")
				{
					string number = fileName.Substring(6, 6);
					saveKey = "weapon_" + int.Parse(number);
				}
				else if (folder == "unit")
				{
					// Example: "0001234_a.png" gives "unit_1234_a"; unit_large uses the same
					// offsets with its own prefix.
					string number = fileName.Substring(0, 7);
					string suffix = fileName.Substring(8, 1);
					saveKey = "unit_" + int.Parse(number) + "_" + suffix;
				}
				else if (folder == "unit_barrel")
				{
					string number = fileName.Substring(6, 7);
					saveKey = "barrel_" + int.Parse(number);
				}
				else if (folder == "unit_large")
				{
					string number = fileName.Substring(0, 7);
					string suffix = fileName.Substring(8, 1);
					saveKey = "unit_large_" + int.Parse(number) + "_" + suffix;
				}
				else if (folder == "logo")
				{
					string number = fileName.Substring(4, 2);
					saveKey = "logo_" + int.Parse(number);
				}
				else if (folder == "menu")
				{
					string number = fileName.Substring(4, 2);
					saveKey = "menu_" + int.Parse(number);
				}
				else if (folder == "main_ui_game_lv")
				{
					// Not parsed, so leading zeros in these two characters stay in the key.
					saveKey = "main_ui_game_lv_" + fileName.Substring(5, 2);
				}
				else
				{
					// Other folders use the text before the first dot. Two files with the same
					// base name then share one key, and the second _preloadingDic.Add throws on
					// the duplicate.
					string[] nameParts = fileName.Split(new string[1]
					{
						"."
					}, StringSplitOptions.RemoveEmptyEntries);
					saveKey = nameParts[0];
				}
				if (!(saveKey == string.Empty))
				{
					PlayerPrefs.DeleteKey(saveKey);
					if (!PlayerPrefs.HasKey(saveKey) || PlayerPrefs.GetString(saveKey) != csvValue)
					{
						PlayerPrefs.SetString(saveKey, csvValue);
						_preloadingDic.Add(saveKey, folder + "/" + fileName);
					}
				}
			}
			// Each entry is downloaded from load_image/folder/file and saved under its PlayerPrefs
			// key.
			foreach (KeyValuePair<string, string> item in _preloadingDic)
			{
				string data_path_s = Common.GetDataImgServerNoExtensionURL("load_image/" + item.Value);
				Singleton<DataLoaderMgr>.GetInstance().requestLoad(DataLoaderMgr.EDataType.DATA_TYPE_IMG_SAVE, item.Key, data_path_s, null, null);
			}
			// Read after queuing, so the count includes these new requests.
			_installImageMax = Singleton<DataLoaderMgr>.GetInstance().ReqListCount;
			DebugLogger.Log("request Success : " + url);
		}
	}

	/// <summary>
	/// Sound manifest callback, using the same line format but with three path parts:
	/// type\folder\file. Only the "se" type produces a key, built from the file name's first three
	/// characters. Example: "se\x\007a.wav" gives "se_x_7". Lines of any other type are neither
	/// recorded nor downloaded.
	/// </summary>
	private void onEndLoadSoundCsv(bool isSuccess, DataLoaderMgr.EDataType type, string url, object loadingData, object cbParam)
	{
		if (isSuccess)
		{
			if (_installSoundMax == -1)
			{
				_installSoundMax = 0;
			}
			byte[] src = (byte[])loadingData;
			uint crc = CRC32.Compute(src);
			string crcHex = crc.ToString("X2");
			PlayerPrefs.DeleteKey("LoadSoundCsv");
			if (PlayerPrefs.HasKey("LoadSoundCsv") && PlayerPrefs.GetString("LoadSoundCsv") == crcHex)
			{
				return;
			}
			PlayerPrefs.SetString("LoadSoundCsv", crcHex);
			_preloadingDic = new Dictionary<string, string>();
			string csvText = System.Text.Encoding.UTF8.GetString(src);
			string[] lines = csvText.Split(new string[1]
			{
				"\r\n"
			}, StringSplitOptions.RemoveEmptyEntries);
			foreach (string line in lines)
			{
				string[] columns = line.Split(new string[1]
				{
					","
				}, StringSplitOptions.RemoveEmptyEntries);
				string[] pathParts = columns[0].Split(new string[1]
				{
					"\\"
				}, StringSplitOptions.RemoveEmptyEntries);
				string soundType = pathParts[0];
				string folder = pathParts[1];
				string fileName = pathParts[2];
				string csvValue = columns[1];
				string saveKey = string.Empty;
				if (soundType == "se")
				{
					string number = fileName.Substring(0, 3);
					saveKey = soundType + "_" + folder + "_" + int.Parse(number);
				}
				if (!(saveKey == string.Empty))
				{
					PlayerPrefs.DeleteKey(saveKey);
					if (!PlayerPrefs.HasKey(saveKey) || PlayerPrefs.GetString(saveKey) != csvValue)
					{
						PlayerPrefs.SetString(saveKey, csvValue);
						_preloadingDic.Add(saveKey, soundType + "/" + folder + "/" + fileName);
					}
				}
			}
			foreach (KeyValuePair<string, string> item in _preloadingDic)
			{
				string data_path_s = Common.GetDataSoundServerNoExtensionURL("load_sound/" + item.Value);
				Singleton<DataLoaderMgr>.GetInstance().requestLoad(DataLoaderMgr.EDataType.DATA_TYPE_SOUND_SAVE, item.Key, data_path_s, null, null);
			}
			_installSoundMax = Singleton<DataLoaderMgr>.GetInstance().ReqListCount;
			DebugLogger.Log("request Success : " + url);
		}
	}

	/// <summary>
	/// Every 3 to 5 seconds it shakes the logo vertically for 0.3 s; the loop never ends by itself.
	/// </summary>
	private IEnumerator moveTitleLogo()
	{
		while (true)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 5f));
			iTween.ShakePosition(_logoObj, iTween.Hash("y", UnityEngine.Random.Range(0.05f, 0.05f), "time", 0.3f));
		}
	}

	/// <summary>
	/// The prompt starts transparent and waits 0.05 s. It then toggles alpha between 0 and 1 every
	/// 0.5 s, keeping the original RGB, until a tap sets _nextSceneFlg, and finally hides the text.
	/// </summary>
	private IEnumerator moveTouchScreen()
	{
		Color str_color = _touchScreen.color;
		_touchScreen.color = Color.clear;
		_touchScreen.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.05f);
		while (!_nextSceneFlg)
		{
			if (str_color.a == 0f)
			{
				str_color.a = 1f;
			}
			else
			{
				str_color.a = 0f;
			}
			_touchScreen.color = str_color;
			yield return new WaitForSeconds(0.5f);
		}
		_touchScreen.color = Color.clear;
	}

	/// <summary>
	/// Asks for confirmation; the OK path disables the tap collider so loading can't start. It then
	/// deletes the local database file and the downloaded image and sound folders, removes any
	/// banner and reloads the title scene so everything is fetched again.
	/// </summary>
	public void cacheClear()
	{
		Singleton<SceneAlertManager>.GetInstance().show(string.Empty, InAppliTextData.getInAppliText(InAppliTextData.IN_APPLI_TEXT_KEY.CACHE_CLEAR_MESSAGE), InAppliTextData.getInAppliText(InAppliTextData.IN_APPLI_TEXT_KEY.CACHE_CLEAR_BUTTON_CANCEL_LABEL), InAppliTextData.getInAppliText(InAppliTextData.IN_APPLI_TEXT_KEY.CACHE_CLEAR_BUTTON_OK_LABEL), null, delegate
		{
			_touchColl.enabled = false;
			Singleton<LocalFileManage>.GetInstance().deleteFile("amz1504.db");
			Singleton<LocalFileManage>.GetInstance().deleteFolderAll("load_image");
			Singleton<LocalFileManage>.GetInstance().deleteFolderAll("load_sound");
			BannerManager bannerManager = SingletonMonoBehaviour<BannerManager>.GetInstance();
			if (bannerManager.IsDisplayBanner())
			{
				bannerManager.Destroy();
			}
			SingletonMonoBehaviour<LoadScene>.GetInstance().goTitleScene("Title");
		}, null, false, _mainCamera, "Pop", 5);
	}

	/// <summary>
	/// The URL is built from RequestWebDomain, which is filled from the domain info fetched in
	/// StartScene.
	/// </summary>
	public void onClickUserPolicyButton()
	{
		Application.OpenURL(Common.RequestWebDomain + "info/userpolicy");
	}

	/// <summary>
	/// Runs only on first play, after the tap. It waits until both manifest counts are known and
	/// gives up when there is nothing to download. Otherwise it fades in and rotates tips while the
	/// gauge is visible; checkLoadAllEnd hides the gauge at completion, which ends the loop.
	/// </summary>
	private IEnumerator loopTips()
	{
		int index = 0;
		while (_installMax == -1)
		{
			yield return null;
		}
		if (_installMax == 0)
		{
			yield break;
		}
		StartCoroutine(fadeInTips());
		TextData textData = Singleton<TextData>.GetInstance();
		while (_installGauge.gameObject.activeSelf)
		{
			_tipsImage.sprite = _howToPlayImageList[index];
			_tipsTitleMainText.text = textData.data["TIPS_TITLE_LABEL_MAIN"];
			_tipsTitleSubText.text = textData.data["TIPS_TITLE_LABEL_SUB"];
			// Text keys are 1-based while the sprite index is 0-based: index 0 shows sprite 0 with
			// TIPS_INFO_LABEL_MAIN_1, and after the last sprite the index wraps to 0.
			_tipsInfoMainText.text = textData.data["TIPS_INFO_LABEL_MAIN_" + (index + 1)];
			_tipsInfoSubText.text = textData.data["TIPS_INFO_LABEL_SUB_" + (index + 1)];
			index++;
			if (index >= _howToPlayImageList.Count)
			{
				index = 0;
			}
			// Each tip stays up to 150 frames, and the wait is cut short as soon as the gauge is
			// hidden.
			for (int i = 0; i < 150; i++)
			{
				if (_installGauge.gameObject.activeSelf)
				{
					yield return null;
					continue;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Alpha rises by 0.2 per frame and is clamped at 1, so a fade from 0 takes five frames.
	/// </summary>
	private IEnumerator fadeInTips()
	{
		float alpha = _tipsGroup.alpha;
		while (alpha < 1f)
		{
			alpha += 0.2f;
			if (alpha > 1f)
			{
				alpha = 1f;
			}
			_tipsGroup.alpha = alpha;
			yield return null;
		}
	}

	/// <summary>
	/// Mirror of fadeInTips: 0.2 per frame down to a clamp at 0.
	/// </summary>
	private IEnumerator fadeOutTips()
	{
		float alpha = _tipsGroup.alpha;
		while (alpha > 0f)
		{
			alpha -= 0.2f;
			if (alpha < 0f)
			{
				alpha = 0f;
			}
			_tipsGroup.alpha = alpha;
			yield return null;
		}
	}

	/// <summary>
	/// Handler given to InitPurchaserCoroutine in getSceneData; it only starts the coroutine that
	/// does the work.
	/// </summary>
	public void exeProcessPurchase(PurchaseEventArgs e)
	{
		StartCoroutine(CallbackProcessPurchase(e));
	}

	/// <summary>
	/// The purchase is confirmed only after OnPurchase has registered it with the server. The
	/// product is looked up from the stored product id and reported to the ad trackers, and the
	/// first-purchase event fires when the server count is 1. Clearing the three keys afterwards
	/// makes IsPurchaseResume return false on the next launch.
	/// </summary>
	public IEnumerator CallbackProcessPurchase(PurchaseEventArgs e)
	{
		yield return StartCoroutine(OnPurchase(e));
		GameLib.GameMgr gameMgr = GameLib.GameMgr.GetInstance();
		Product product = gameMgr.Purchaser.GetProduct(PlayerPrefs.GetString("PURCHASE_PRODUCT_ID"));
		gameMgr.Purchaser.ConfirmPendingPurchase(product);
		AdvertiseTapjoy.GetInstance().TrackPurchase(product.definition.id, (int)product.metadata.localizedPrice);
		Advertise.PartyTrackPaymentObserve(product.metadata.localizedTitle, 1, (int)product.metadata.localizedPrice, 0);
		TapjoyTrackEvent.storePurchaseProductId(product.definition.id);
		if (_shopData.purchaseNum == 1)
		{
			TapjoyTrackEvent.storePurchaseFirst();
		}
		PlayerPrefs.DeleteKey("PURCHASE_RECEIPT");
		PlayerPrefs.DeleteKey("PURCHASE_PRODUCT_ID");
		PlayerPrefs.DeleteKey("PURCHASE_STORE_PRODUCT_ID");
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Sends the receipt, both product ids and the user's age type, polls until the reply arrives
	/// and stores the returned purchaseNum, which CallbackProcessPurchase then reads.
	/// </summary>
	public IEnumerator OnPurchase(PurchaseEventArgs e)
	{
		DebugLogger.Log("receipt received for: " + e.purchasedProduct.definition.id);
		StorePurchaseApi api = new StorePurchaseApi();
		api.Startup();
		api.Request = new StorePurchaseApi.StorePurchaseRequest();
		api.Request.receipt = e.purchasedProduct.receipt;
		api.Request.productId = e.purchasedProduct.definition.id;
		api.Request.storeProductId = e.purchasedProduct.definition.storeSpecificId;
		api.Request.ageType = Singleton<UserData>.GetInstance().AgeType;
		StartCoroutine(api.RequestStart());
		while (true)
		{
			if (api.IsHttpCmp)
			{
				break;
			}
			yield return null;
		}
		_shopData.purchaseNum = api.Response.purchaseNum;
		DebugLogger.Log("PurchaseCoroutine");
	}

	private void OnGUI()
	{
	}
}
