/*
 * Runs the clear bonus scene shown after a battle. Once the local database check passes, it loads
 * user data, works out which ad types can't be shown, and sends the battle-end request with that
 * list. It then turns the response into treasure chests to spawn. When chests are due, images and
 * sounds load first. ExeTreasureChest then spawns one chest per step at a random delay, and
 * CountTreasureChestGold animates the gold total once spawning stops. After the last chest the
 * player may be offered a reward ad, and finishing it spawns a second wave of chests. The counters
 * and flags on this component coordinate all these coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ClearBonusManage : MonoBehaviourCustom
{
    /// <summary>
    /// Upper bound, in seconds, on the random delay between two chest spawns, used both for the
    /// first wave and for the ad wave.
    /// </summary>
    private const float TREASURE_CHEST_INTERVAL_MAX = 0.3f;

	[SerializeField]
	private GameObject _canvasObj;

	[SerializeField]
	private GameObject _unityAdsObj;

	[SerializeField]
	private TapTreasure _tapTreasureObj;

	[SerializeField]
	private GameObject _goldConfirmView;

	[SerializeField]
	private GameObject _eballRectangleCanvas;

	[SerializeField]
	private Camera _mainCamera;

    [SerializeField]
    private Image _boostIcon;
#pragma warning restore 649

#pragma warning restore 169
	/// <summary>
	/// Shows the animated gold total; CountTreasureChestGold and changeTreasureChestGoldLabel write
	/// to it.
	/// </summary>
	private Text _treasureChestGoldLabel;

	/// <summary>
	/// This label and the sub label below hold one unit text between them;
	/// changeTreasureChestGoldUnitLabel moves it from one to the other on every call.
	/// </summary>
	private Text _treasureChestGoldUnitLabel;

	private Text _treasureChestGoldUnitSubLabel;

	private LoadScene _loadScene;

	private DataLoaderMgr _dataLoaderMgr;

	private LocalFileManage _localFileMgr;

	private LocalDataBase _localDataBase;

	private StockImageData _stockImageData;

	private TextData _textData;

	private UserData _userData;

	private BattleEndData _battleEndData;

	private ClearBonusData _clearBonusData;

	/// <summary>
	/// Decides whether EballRectangleCoroutine looks up and drives the banner component, or only
	/// shows the canvas and waits for a touch.
	/// </summary>
	private bool _isEnableEballRectangle = true;

	private Dictionary<string, string> _useTextList;

	private Dictionary<string, object> _loadSpriteList;

	private Dictionary<string, object> _loadTextureList;

	/// <summary>
	/// Chests still on screen or still to spawn; CheckTreasureChest hides the tap label when it
	/// reaches zero, and finishAdsAction uses it to work out how many have vanished.
	/// </summary>
	private int _nowTreasureChestNum;

	/// <summary>
	/// Total number of chests to spawn. It is zero when the battle was not cleared, and
	/// finishAdsAction raises it for the ad wave.
	/// </summary>
	private int _createTreasureChestNum;

	/// <summary>
	/// Number of chests spawned so far. It is also the index into ClearBonusData.treasureChestList
	/// for the next chest, so it must stay below the list length.
	/// </summary>
	private int _createTreasureChestCount;

    /// <summary>
    /// Gold value the label currently shows; CountTreasureChestGold animates from it toward
    /// treasureChestGoldEnd and then catches it up.
    /// </summary>
    public int treasureChestGoldStart;
    /// <summary>
    /// Target gold total. addTreasureChestGoldEnd raises it and clamps it to
    /// ClearBonusData.treasureChestGold.
    /// </summary>
    public int treasureChestGoldEnd;

	private GameObject _treasureChestObj;

	private GameObject _coinPrefab;

	private List<GameObject> _coinPrefabList;

	/// <summary>
	/// Latched true once every chest has spawned or Next is pressed; from then on
	/// CreateTreasureChest adds no chests, and gold counting can start.
	/// </summary>
	private bool _createdTreasureChestFlg;

	/// <summary>
	/// False only while finishAdsAction spawns the ad wave, which pauses CountTreasureChestGold
	/// until that wave is fully on screen.
	/// </summary>
	private bool _createdAdsTreasureChestFlg;

	/// <summary>
	/// Set by the Next button so that any chest added afterwards starts vanishing right away.
	/// </summary>
	private bool _autoVanishTreasureChestFlg;

	/// <summary>
	/// Set to true whenever the tap prompt is shown through startTapTreasureChest; it is never
	/// cleared here.
	/// </summary>
	public bool startVanishTreasureChestFlg;

	private bool _isAdsReady;

	private Button _nextButton;

	private EballRectangleViewCustom _eballBh;

	/// <summary>
	/// Comma-terminated list of ad type numbers to exclude, built by RequestAdsTypeCoroutine and
	/// sent with the battle-end request; for example, if both checks fail it holds the video type,
	/// a comma, the Tapjoy type and a comma.
	/// </summary>
	private string _requestIgnoreAdsType = string.Empty;

	/// <summary>
	/// Created in RequestAdsTypeCoroutine and registered on the ad singleton; it is polled until
	/// the placement request ends.
	/// </summary>
	private TapjoyClearBonusDelegate _tapjoyClearBonusDelegate;

	public TextData TextData
	{
		get
		{
			return this._textData;
		}
	}

	public BattleEndData BattleEndData
	{
		get
		{
			return this._battleEndData;
		}
	}

	public ClearBonusData ClearBonusData
	{
		get
		{
			return this._clearBonusData;
		}
	}

	public Dictionary<string, string> UseTextList
	{
		get
		{
			return this._useTextList;
		}
		set
		{
			this._useTextList = value;
		}
	}

	public Dictionary<string, object> LoadSpriteList
	{
		get
		{
			return this._loadSpriteList;
		}
	}

	public Dictionary<string, object> LoadTextureList
	{
		get
		{
			return this._loadTextureList;
		}
	}

	/// <summary>
	/// Other scripts can change the remaining count through this public setter, and
	/// CheckTreasureChest and finishAdsAction react to that value.
	/// </summary>
	public int NowTreasureChestNum
	{
		get
		{
			return this._nowTreasureChestNum;
		}
		set
		{
			this._nowTreasureChestNum = value;
		}
	}

	public List<GameObject> CoinPrefabList
	{
		get
		{
			return this._coinPrefabList;
		}
	}

	public bool CreatedTreasureChestFlg
	{
		get
		{
			return this._createdTreasureChestFlg;
		}
	}

	private void Start()
	{
        // The tap prompt and its Next button are placed inactive in the scene; startTapTreasureChest shows them.
        this._tapTreasureObj.gameObject.SetActive(false);
        this.startSetting();
        // Every manager reference is filled in inside this coroutine, so none of them is set until
        // it has run.
        base.StartCoroutine(this.StartScene());
	}

	public IEnumerator StartScene()
	{
        // Collects every singleton first, then yields a single frame before the setup calls that
        // pass this component to the loaders.
        this._loadScene              = SingletonMonoBehaviour<LoadScene>.GetInstance();
        this._dataLoaderMgr          = Singleton<DataLoaderMgr>.GetInstance();
        this._localFileMgr           = Singleton<LocalFileManage>.GetInstance();
        this._localDataBase          = Singleton<LocalDataBase>.GetInstance();
        this._stockImageData         = Singleton<StockImageData>.GetInstance();
        this._textData               = Singleton<TextData>.GetInstance();
        this._userData               = Singleton<UserData>.GetInstance();
        this._battleEndData          = SingletonMonoBehaviour<BattleEndData>.GetInstance();
        this._clearBonusData         = Singleton<ClearBonusData>.GetInstance();
		yield return null;
        this._dataLoaderMgr.setup(this);
        this._localFileMgr.setup(this);
        this._localDataBase.setup(this);
        // Scene data is fetched only in the callback after the local database check. On failure it
        // is logged and reported as a load error.
        this._localDataBase.checkVersionAndUpdate(checkEndCb);
	}

    private void checkEndCb(LocalDataBase.ResultCode code)
    {
        Debug.Log("ローカルデータベースチェック終了。\ncode：" + code);
        // A matching hash and a successful download both count as success, and only these two
        // codes lead on to fetching scene data.
        if (code == LocalDataBase.ResultCode.HashMatch || code == LocalDataBase.ResultCode.DownLoadSuccess)
        {
            StartCoroutine(getSceneData());

        }
        else
        {
            Debug.LogError("ローカルデータベースのダウンロードに失敗");
            this._loadScene.loadError(null);
        }
    }

    private IEnumerator getSceneData()
    {
        // ユーザーデータチェック
        this._userData.checkGetUserData( this );
        // Polls each frame until the user data request reports that data is present; this loop has
        // no timeout.
        while( !this._userData.isGetData() )
        {
            yield return null;
        }

        // リクエスト用のアドステータス取得
        yield return StartCoroutine(RequestAdsTypeCoroutine());

        // 戦闘報酬取得
        BattleEndApi battleEndApi = new BattleEndApi();
        battleEndApi.Startup();
        // The ignore list comes from RequestAdsTypeCoroutine, which has finished by this point, so
        // the server learns which ad types the device can't show.
        battleEndApi.Request = new BattleEndApi.BattleEndRequest(this._battleEndData,this._requestIgnoreAdsType );
        battleEndApi.Request.gameLvId = this._userData.SelectGameLv;
        StartCoroutine( battleEndApi.RequestStart() );
        // Waits for the HTTP call to complete. Nothing is checked beyond completion before the
        // response is read below.
        while (true)
        {
            if (battleEndApi.IsHttpCmp)
            {
                break;
            }
            yield return null;
        }

        // ClearBonusData is reset before the response is applied, so values from an earlier scene
        // don't carry over.
        this._clearBonusData.Init();
        this._clearBonusData.setData( battleEndApi.Response );
        Singleton<BattleData>.GetInstance().saveDelete();
        // Must follow setData, because it reads unlockGameLvId from the fresh response.
        this.saveUnlockGameLv();

        // DBアクセス
        this.accessLocalDb();
        // Runs after accessLocalDb, which loads the treasure chest table that this calculation
        // relies on.
        this._clearBonusData.calcTakeTreasureChest(this._battleEndData.dropDic);

        // With no chests there is nothing to load, so the scene goes straight to Main without
        // images, sounds or BGM.
        if (this._clearBonusData.treasureChestNum > 0)
        {
            // 画像読み込み
            this.requestImageLoad();
            // サウンド読み込み
            this.requestSoundLoad();
            // ロード終了をコルーチンでチェック
            StartCoroutine(this.checkLoadAllEnd());
        }
        else
        {
            // 読み込み終了
            transitionMainScene();
        }
    }

    /// <summary>
    /// Polls image and sound loading each frame. It only finishes when the loader is done and every
    /// audio clip has been created.
    /// </summary>
    private IEnumerator checkLoadAllEnd()
	{
		bool load_end = false;
		// Failure is checked only while the loader is not done. A loader that has finished
		// therefore keeps the loop waiting on audio and never reports an error.
		do
		{
            if (this._dataLoaderMgr.isLoadingEnd())
            {
                if (Singleton<AudioClipMakeManage>.GetInstance().isAllEndCreat())
                {
                    load_end = true;
                }
            }
            else if (this._dataLoaderMgr.isFailedLoading())
            {
                this._loadScene.loadError(null);
                yield break;
            }
            yield return null;
		}
		while (!load_end);
        Debug.Log("全ての読み込みが完了！");
        // Sets _createTreasureChestNum through settingImage, so the zero test below sees the value
        // after the cleared check.
        this.loadAllEndSetting();
        // Zero here means the battle was not cleared even though chests were rolled, because
        // settingImage clears the count in that case.
        if (_createTreasureChestNum == 0)
        {
            // 読み込み終了 (the loading screen stays up: fading it out would fight the fade-in to Main)
            transitionMainScene();
        }
        else
        {
            this._loadScene.endLoading();
            // BGM再生
            SingletonMonoBehaviour<AudioManage>.GetInstance().playBgm(AudioBgmType.CLEAR_BONUS);
        }
	}

	/// <summary>
	/// The loaded stocks must be stored before settingImage, which reads _loadTextureList for the
	/// arc image. The unit label toggle at the end moves the unit text into the sub label.
	/// </summary>
	private void loadAllEndSetting()
	{
		Dictionary<string, object> spriteData = this._dataLoaderMgr.getDataStock(DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE);
		Dictionary<string, object> textureData = this._dataLoaderMgr.getDataStock(DataLoaderMgr.EDataType.DATA_TYPE_IMG_TEXTURE);
		this._loadSpriteList = this._stockImageData.setLoadSpriteData(spriteData);
		this._loadTextureList = this._stockImageData.setLoadTextureData(textureData);
		this.settingImage();
		this.changeTreasureChestGoldUnitLabel();
	}

	/// <summary>
	/// Saves text data and keeps the dictionary, then loads the treasure chest table that
	/// calcTakeTreasureChest relies on.
	/// </summary>
	private void accessLocalDb()
	{
		this._textData.saveTextData();
		this.UseTextList = this._textData.data;
		this._clearBonusData.loadTreasureChestData();
	}

	/// <summary>
	/// Registers the sprites and textures the scene looks up by key later. These include the chest
	/// sprites for addTreasureChest, the arc texture for settingImage and the gold icon for the
	/// review flow.
	/// </summary>
	private void requestImageLoad()
	{
		// The chest key and path for the selected level are built by string concatenation; for
		// example, level 3 gives key "drop_203" and path "battle/drop/203".
		byte selectGameLv = this._userData.SelectGameLv;
		Dictionary<string, string> spriteUrlList = new Dictionary<string, string>
		{
			{
				"drop_1",
				"load_image/drop/001"
			},
			{
				"drop_2",
				"load_image/drop/002"
			},
			{
				"drop_3",
				"load_image/drop/003"
			},
			{
				"drop_4",
				"load_image/drop/004"
			},
			{
				"drop_5",
				"load_image/drop/005"
			},
			{
				"drop_20" + selectGameLv,
				"battle/drop/20" + selectGameLv
			},
			{
				"clear_bonus_ui_icon_gold0",
				"common/icon/shopgold00"
			},
            {
                "icon_boost",
                "common/icon/doubleboost01"
            }
		};
		Dictionary<string, string> textureUrlList = new Dictionary<string, string>
		{
			{
				"clear_bonus_ui_window_ui_arc",
				"common/window/ui_arc00"
			},
			{
				"texture_coin00",
				"load_image/texture/coin00"
			},
			{
				"texture_krkr00",
				"load_image/texture/krkr00"
			},
			{
				"texture_hahen00",
				"load_image/texture/hahen00"
			},
			{
				"texture_bomb00",
				"load_image/texture/bomb00"
			},
			{
				"texture_kemu00",
				"load_image/texture/kemu00"
			},
			{
				"texture_kemu01",
				"load_image/texture/kemu01"
			},
			{
				"texture_fire00",
				"load_image/texture/fire00"
			},
			{
				"texture_cartridge00",
				"load_image/texture/cartridge00"
			},
			{
				"texture_mzlflash00",
				"load_image/texture/mzlflash00"
			},
			{
				"texture_thunder00",
				"load_image/texture/thunder00"
			},
			{
				"texture_flash00",
				"load_image/texture/flash00"
			},
			{
				"texture_slash00",
				"load_image/texture/slash00"
			}
		};
		foreach (KeyValuePair<string, string> spriteEntry in spriteUrlList)
		{
			string dataImgServerURL = Common.GetDataImgServerURL(spriteEntry.Value);
			Dictionary<string, object> addData = this.setRequestSpriteAddData(spriteEntry.Key);
            // The callback only logs success. Completion and failure are detected by polling in
            // checkLoadAllEnd instead.
            this._dataLoaderMgr.requestLoad(DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE, spriteEntry.Key, dataImgServerURL, addData, new DataLoaderMgr.onEndCb(this.onEndLoadImage));
		}
		foreach (KeyValuePair<string, string> textureEntry in textureUrlList)
		{
			string textureUrl = Common.GetDataImgServerURL(textureEntry.Value);
            this._dataLoaderMgr.requestLoad(DataLoaderMgr.EDataType.DATA_TYPE_IMG_TEXTURE, textureEntry.Key, textureUrl, null, new DataLoaderMgr.onEndCb(this.onEndLoadImage));
		}
	}

	/// <summary>
	/// Returns null for every name, so each sprite request carries no extra data.
	/// </summary>
	private Dictionary<string, object> setRequestSpriteAddData(string image_name)
	{
		return null;
	}

	/// <summary>
	/// Requests two sound groups: the UI button and treasure sounds, and three effect sounds
	/// indexed 0 to 2. Each clip is passed to entrySeClip as it is created.
	/// </summary>
	private void requestSoundLoad()
	{
		Dictionary<int, Dictionary<int, string>> audio_dic_map = new Dictionary<int, Dictionary<int, string>>();

        Dictionary<int, string> dic = new Dictionary<int, string>();
        dic.Add(AudioSeType.BUTTON_NO, "se_ui_1");
        dic.Add(AudioSeType.TREASURE_NO, "se_ui_2");
        audio_dic_map.Add(AudioSeType.UI, dic);

        dic = new Dictionary<int, string>();
        dic.Add(0, "se_effect_1");
        dic.Add(1, "se_effect_2");
        dic.Add(2, "se_effect_3");
        audio_dic_map.Add(AudioSeType.EFFECT, dic);
		
        // Completion is not signalled here; checkLoadAllEnd polls isAllEndCreat on the same
        // manager instead.
        Singleton<AudioClipMakeManage>.GetInstance().Create(audio_dic_map, new UnityAction<int, int, AudioClip>(this.entrySeClip), this);
	}

	/// <summary>
	/// Forwards each created clip to AudioManage under its group and index, so playSe can find it
	/// later.
	/// </summary>
	public void entrySeClip(int audio_type, int no, AudioClip clip)
	{
		DebugLogger.Log("entrySeClip[" + audio_type + "][" + no + "]");
		SingletonMonoBehaviour<AudioManage>.GetInstance().entrySeClip(audio_type, no, clip);
	}

	private void onEndLoadImage(bool isSuccess, DataLoaderMgr.EDataType type, string url, object loadingData, object cbParam)
	{
		if (isSuccess)
		{
			Debug.Log("request Success : " + url);
		}
	}

	/// <summary>
	/// Builds the gold labels and sets the chest counts. When at least one chest is due, it also
	/// sets up the chest manager and the coin particle and starts the spawn and count coroutines.
	/// </summary>
	private void settingImage()
	{
		UIImageFactory.setImageUI(this._canvasObj, "ImageArc", this._loadTextureList["clear_bonus_ui_window_ui_arc"] as Texture2D, new Color(0.8117647f, 0.23529412f, 0.23529412f), new Rect(0f, 0f, 450f, 152f), new Vector2(0.5f, 0f));
		// The counting animation always starts from zero gold.
		this.treasureChestGoldStart = 0;
		this.treasureChestGoldEnd = 0;
		this._treasureChestGoldLabel = this._canvasObj.getChildComponent<Text>("LabelGetGold");
		this._treasureChestGoldLabel.font = Common.DEFAULT_FONT;
		this._treasureChestGoldLabel.text = Common.getValueCommaStr(this.treasureChestGoldStart);
		Text bonusGoldLabel = this._canvasObj.getChildComponent<Text>("LabelBonusGold");
		bonusGoldLabel.font = Common.DEFAULT_FONT;
		bonusGoldLabel.text = this._textData.getTextData("CLEAR_BONUS_LABEL_GOLD");
		this._treasureChestGoldUnitLabel = this._canvasObj.getChildComponent<Text>("LabelGoldUnit");
		this._treasureChestGoldUnitLabel.font = Common.DEFAULT_FONT;
		this._treasureChestGoldUnitLabel.text = this._textData.getTextData("MAIN_LABEL_GOLD_UNIT");
		this._treasureChestGoldUnitSubLabel = this._canvasObj.getChildComponent<Text>("LabelGoldUnitSub");
		this._treasureChestGoldUnitSubLabel.font = Common.DEFAULT_FONT;
		this._treasureChestGoldUnitSubLabel.text = string.Empty;
		this._createTreasureChestNum = this._clearBonusData.treasureChestNum;
		this._nowTreasureChestNum = this._clearBonusData.treasureChestNum;
		// A battle that was not cleared shows no chests, even when the server rolled some.
		if (!this._battleEndData.isClear)
		{
			this._createTreasureChestNum = 0;
			this._nowTreasureChestNum = 0;
		}
		if (this._createTreasureChestNum >= 1)
		{
			this._createTreasureChestCount = 0;
			this._treasureChestObj = Resources.Load("Prefabs/TreasureChest") as GameObject;
			// TreasureChest._parent is assigned only here, so actionNextButton, which uses it,
			// relies on this branch having run.
			TreasureChest._parent = new TokenMgr<TreasureChest>(string.Empty, 250, this._treasureChestObj);
            List<GameObject> particleList = PjCommon.loadParticle(new string[] { "coin" }, "UI", "UI", 300);
            this._coinPrefab = particleList[0];
			this._coinPrefabList = new List<GameObject>();
			this._createdTreasureChestFlg = false;
			// Starts true, so only _createdTreasureChestFlg holds back gold counting until
			// finishAdsAction clears it for an ad wave.
			this._createdAdsTreasureChestFlg = true;
			this._autoVanishTreasureChestFlg = false;
			this.startVanishTreasureChestFlg = false;
			// ExeTreasureChest spawns the chests while CountTreasureChestGold waits for spawning
			// to end before it animates gold.
			base.StartCoroutine(this.ExeTreasureChest());
			base.StartCoroutine(this.CountTreasureChestGold());
		}

        // Any nonzero boost value shows the icon, using the sprite loaded under "icon_boost".
        if (this._clearBonusData.isBoost != 0)
        {
            this._boostIcon.sprite = Singleton<StockImageData>.GetInstance().getLoadSpriteData("icon_boost") as Sprite;
            this._boostIcon.gameObject.SetActive(true);         
        }
	}

	/// <summary>
	/// Handles the Next button. It disables the button, makes every remaining chest vanish in a
	/// staggered order and waits, then destroys the chest manager. After that it either starts the
	/// review alerts or goes to Main.
	/// </summary>
	public IEnumerator actionNextButton()
	{
		SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(AudioSeType.UI, AudioSeType.BUTTON_NO);
		this._tapTreasureObj.setInteractableButtonNext(false);
		// Setting these flags stops further spawning, lets the gold counter run, and makes any
		// chest added later vanish at once.
		if (this._nowTreasureChestNum >= 1)
		{
			this._createdTreasureChestFlg = true;
			this._createdAdsTreasureChestFlg = true;
			this._autoVanishTreasureChestFlg = true;
			int cnt = 0;
            // Each existing chest gets an increasing index (0, 1, 2 and so on) as its vanish
            // delay, so they disappear one after another.
            TreasureChest._parent.ForEachExist(delegate(TreasureChest t)
			{
				t.ActionVanishDelay(cnt);
				cnt++;
			});
			// Waits at least 2 seconds, or longer for many chests; for example, 40 chests give 40
			// × 0.061 = 2.44 s, while 20 give 1.22 s, which is raised to 2 s.
			float wait = Mathf.Max(2f, (float)this._createTreasureChestNum * 0.061f);
			yield return new WaitForSeconds(wait);
		}
		// With no chests remaining the wait is skipped, but the manager from settingImage is still
		// destroyed here.
		TreasureChest._parent.Destroy();
		// ClearBonusData decides whether the review prompt appears; otherwise the scene ends now.
		if (this._clearBonusData.isOccurrenceReview())
		{
			DebugLogger.Log("Occurrence Review!!!");
			this.questionReviewEnjoying();
		}
		else
		{
			this.transitionMainScene();
		}
		yield break;
	}

	/// <summary>
	/// Every exit from this scene goes through here. It releases the data loader, the local files
	/// and the clear bonus data, and forces a garbage collection before loading Main.
	/// </summary>
	public void transitionMainScene()
	{
		this._dataLoaderMgr.free();
		this._localFileMgr.Free();
		this._clearBonusData.Free();
		GC.Collect();
		SingletonMonoBehaviour<LoadScene>.GetInstance().nextScene("Main");
	}

    private void saveUnlockGameLv()
    {
        int unlock_game_lv_id = this._clearBonusData.unlockGameLvId;
        // Only ids above 1 are written, so 0 or 1 leaves the stored unlock value as it was; for
        // example, 4 stores 4.
        if (1 < unlock_game_lv_id)
        {
            // 解禁あり
            PlayerPrefs.SetInt("UNLOCK_GAME_LV_ID", unlock_game_lv_id);
            PlayerPrefs.Save();
        }
    }


    /// <summary>
    /// Repeatedly calls CreateTreasureChest as a fresh iterator and uses MoveNext only for its
    /// result. A call that spawns a chest runs to the end and returns false, so the loop waits and
    /// goes on. The call after the last chest yields once and returns true, which ends the loop.
    /// </summary>
    private IEnumerator ExeTreasureChest()
    {
        // 10 / 40 gives 0.25, and 10 / 3 gives 3.3, which the cap lowers to 0.3.
        float interval = this._createTreasureChestNum <= 0 ? 0.5f : 10f / this._createTreasureChestNum;
        if(interval > TREASURE_CHEST_INTERVAL_MAX) {
            interval = TREASURE_CHEST_INTERVAL_MAX;
        }

        // Each pass waits a random time between zero and the capped interval before the next
        // chest.
        while (!this.CreateTreasureChest().MoveNext()) {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f,interval));
        }
        yield break;
    }

    /// <summary>
    /// 報酬コインを作成して画面に振りまくCoroutine
    /// </summary>
	private IEnumerator CreateTreasureChest()
	{
        // Once every chest is spawned, this offers the reward ad when it is available, or shows
        // the tap prompt otherwise, and then starts watching for the board to empty.
        if (this.CanClearBonusAds())
        {
            if (this.IsClearBonusAdsReady())
            {
                this.ShowClearBonusAdsAlert();
            }
            else
            {
                this.startTapTreasureChest();
            }

            base.StartCoroutine(this.CheckTreasureChest());

            // This yield makes MoveNext return true and stop ExeTreasureChest. The code after it
            // never runs on this final call, because the iterator is not resumed.
            yield return null;
        }

        // Always true after the branch above latches the flag, so a chest is added only on calls
        // that didn't offer the ad.
        if (!this._createdTreasureChestFlg)
        {
            // The current spawn count doubles as the list index. For example, the fifth chest
            // reads entry 4 and then raises the count to 5.
            int dropId = this._clearBonusData.treasureChestList[this._createTreasureChestCount].treasureChestId;
            int gold = this._clearBonusData.treasureChestList[this._createTreasureChestCount].gold;
            short weight = this._clearBonusData.treasureChestList[this._createTreasureChestCount].weight;

            this.addTreasureChest(dropId, gold, weight, this._createTreasureChestCount);
            this._coinPrefabList.Add(UnityEngine.Object.Instantiate<GameObject>(this._coinPrefab));
            this._createTreasureChestCount++;
        }


        // Runs once for every chest spawned, so the unit text moves between the two labels with
        // each spawn.
        this.changeTreasureChestGoldUnitLabel();
	}



    /// <summary>
    /// Returns true once spawning is complete, or when the flag was already set by the Next button.
    /// In both cases the flag is latched, which also lets gold counting begin.
    /// </summary>
    private bool CanClearBonusAds()
    {
        if (this._createdTreasureChestFlg || this._createTreasureChestCount >= this._createTreasureChestNum)
        {
            this._createdTreasureChestFlg = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The ad is offered only when ClearBonusData reports an ad occurrence and at least one chest
    /// was spawned.
    /// </summary>
    private bool IsClearBonusAdsReady()
    {
        bool validClearBonus = this._clearBonusData.isOccurrenceAds();
        if (validClearBonus && this._createTreasureChestNum >= 1)
		{
			return true;
		}
        return false;
    }

    private void ShowClearBonusAdsAlert()
    {
        string clearBonusAdsMsg;
        // The unlock line in yellow is appended only when a level unlock is pending and the
        // response allows unlocking through the ad.
        if (this._clearBonusData.unlockGameLvId > 1 && this._clearBonusData.canUnlockNextGameLvAds == 1)
        {
            clearBonusAdsMsg = this.GetClearBonusAdsMessage(this._clearBonusData.AdsType) + "<color=#ffff22><size=17>" + this._textData.getTextData("CLEAR_BONUS_LABEL_UNLOCK_GAME_LV") + "</size></color>";
        }
        else
        {
            clearBonusAdsMsg = this.GetClearBonusAdsMessage(this._clearBonusData.AdsType);
        }

		// The placeholders show the chest count before and after the ad; for example, 10 chests at
		// rate 2 give "10" and "20".
		int byViewAdsTreasureNum = this._clearBonusData.viewAdsTreasureNumRate;
		clearBonusAdsMsg = clearBonusAdsMsg.Replace("#BEFORE_NUM#", this._createTreasureChestNum.ToString());
		clearBonusAdsMsg = clearBonusAdsMsg.Replace("#AFTER_NUM#", (this._createTreasureChestNum * byViewAdsTreasureNum).ToString());
        // The first callback declines the ad and shows the tap prompt; the second plays the ad of
        // the response's AdsType.
        Singleton<SceneAlertManager>.GetInstance().show(string.Empty, clearBonusAdsMsg, this._textData.getTextData("CLEAR_BONUS_BUTTON_ADS_DO_NOT_LOOK"), this._textData.getTextData("CLEAR_BONUS_BUTTON_ADS_LOOK"), delegate
		{
			this.startTapTreasureChest();
		}, delegate
		{
			this.ShowAds(this._clearBonusData.AdsType);
		}, null, false, _mainCamera, "UI", 0);
    }

    private void ShowAds(int adsType)
    {
        // Ad types other than these three start nothing.
        switch (adsType)
        {
            case Def.BATTLE_END_ADS_TYPE_UNITY_VIDEO:
                actionPlayAds();
                break;
            case Def.BATTLE_END_ADS_TYPE_EBALL_RECTANGLE:
                StartCoroutine(EballRectangleCoroutine());
                break;
            case Def.BATTLE_END_ADS_TYPE_TAPJOY_VIDEO:
                StartCoroutine(TapjoyMovieCoroutine());
                break;
        }
    }

    /// <summary>
    /// Both video types share one text, the rectangle type has its own, and any other type returns
    /// an empty string.
    /// </summary>
    private string GetClearBonusAdsMessage(int adsType)
    {
        string adsMsg = string.Empty;

        switch(adsType)
        {
            case Def.BATTLE_END_ADS_TYPE_UNITY_VIDEO:
                adsMsg = this._textData.getTextData("CLEAR_BONUS_LABEL_ADS");
                break;
            case Def.BATTLE_END_ADS_TYPE_EBALL_RECTANGLE:
                adsMsg = this._textData.getTextData("CLEAR_BONUS_LABEL_ADS_RECTANGLE");
                break;
            case Def.BATTLE_END_ADS_TYPE_TAPJOY_VIDEO:
                adsMsg = this._textData.getTextData("CLEAR_BONUS_LABEL_ADS");
                break;
        }

        return adsMsg;
    }

    /// <summary>
    /// Shows the rectangle ad canvas and waits for a touch before granting the ad reward through
    /// exeFinishAdsAction.
    /// </summary>
    private IEnumerator EballRectangleCoroutine()
    {
        yield return new WaitForSeconds(0.1f);

        if (this._isEnableEballRectangle)
        {
            // GameObject.Find only finds active objects, so an object named "EballRectangle" must
            // be active in the scene at this point.
            GameObject eballBanner = GameObject.Find("EballRectangle").gameObject;

            this._eballBh = eballBanner.GetComponent<EballRectangleViewCustom>();
            this._eballBh.Init();
            this._eballBh.SetVisible();
        }

        this._eballRectangleCanvas.gameObject.SetActive(true);
        // Waits for any touch. While the banner is enabled, touches count only after it reports
        // IsLoadEnd.
        while (true)
        {
            int touchCount = Input.touchCount;
            bool canTouch = true;
            if (this._isEnableEballRectangle)
            {
                canTouch = this._eballBh.IsLoadEnd();
            }

            if (canTouch && 0 < touchCount)
            {
                break;
            }

            yield return null;
        }
        
        this._eballRectangleCanvas.gameObject.SetActive(false);
        
        if (this._isEnableEballRectangle)
        {
            this._eballBh.OnDestory();
        }
        // The reward flow starts only after the canvas is hidden and the banner is torn down.
        this.exeFinishAdsAction();
    }
    /// <summary>
    /// Shows the loading panel and then the Tapjoy content, and schedules the panel to close
    /// through EndLoadingPanel with 30 and false. This coroutine does not call exeFinishAdsAction
    /// itself.
    /// </summary>
    private IEnumerator TapjoyMovieCoroutine()
    {
        yield return new WaitForSeconds(0.1f);

        GameMgr gameMgr = GameMgr.GetInstance();
        gameMgr.StartLoadingPanel();

        AdvertiseTapjoy tapjoy = AdvertiseTapjoy.GetInstance();
        tapjoy.ShowContents();

        StartCoroutine(gameMgr.EndLoadingPanel(30f, false));
    }

    /// <summary>
    /// Polls each frame until no chests remain, then hides the tap label; it never ends if the
    /// count stays above zero.
    /// </summary>
    private IEnumerator CheckTreasureChest()
    {
        while (true)
        {
            if (this._nowTreasureChestNum == 0)
            {
                this._tapTreasureObj.setActiveLabelTapTreasure(false);
                break;
            }
            yield return null;
        }

    }

    /// <summary>
    /// Runs for the life of this component. While spawning or an ad wave is in progress it only
    /// waits; otherwise it animates the label whenever the target rises above the shown value.
    /// </summary>
    private IEnumerator CountTreasureChestGold()
	{
		while (true)
		{
			if (!this._createdTreasureChestFlg || !this._createdAdsTreasureChestFlg)
			{
				yield return null;
			}
			else
			{
				if (this.treasureChestGoldEnd > this.treasureChestGoldStart)
				{
                    DebugLogger.Log("CountTreasureChestGold() -> treasureChestGoldEnd:" + treasureChestGoldEnd + " > treasureChestGoldStart:" + treasureChestGoldStart);
					float interval = 0.5f;
					float time = 0f;
					while (time <= interval)
					{
						// The value is interpolated linearly over 0.5 s and floored; for example,
						// from 0 to 300 at 0.25 s it shows 150.
						float treasureChestGold = Mathf.Lerp((float)this.treasureChestGoldStart, (float)this.treasureChestGoldEnd, time / interval);
						int treasureChestGoldInt = Mathf.FloorToInt(treasureChestGold);
						this.changeTreasureChestGoldLabel(treasureChestGoldInt);
						time += Time.deltaTime;
						yield return null;
					}
                    // Catches the start up to the target and writes the exact end value, because
                    // the last frame of the loop may stop short of it.
                    this.treasureChestGoldStart = this.treasureChestGoldEnd;
					this.changeTreasureChestGoldLabel(this.treasureChestGoldEnd);
				}
				yield return null;
			}
		}
	}

	/// <summary>
	/// Besides writing the comma-formatted amount, each call moves the unit text to the other
	/// label, so it alternates from frame to frame during the count.
	/// </summary>
	private void changeTreasureChestGoldLabel(int gold)
	{
		this._treasureChestGoldLabel.text = Common.getValueCommaStr(gold);
		this.changeTreasureChestGoldUnitLabel();
	}

	/// <summary>
	/// Moves whatever text is in one label to the other and empties the first. If the unit text is
	/// empty, both labels stay empty.
	/// </summary>
	private void changeTreasureChestGoldUnitLabel()
	{
		if (this._treasureChestGoldUnitLabel.text == string.Empty)
		{
			this._treasureChestGoldUnitLabel.text = this._treasureChestGoldUnitSubLabel.text;
			this._treasureChestGoldUnitSubLabel.text = string.Empty;
		}
		else
		{
			this._treasureChestGoldUnitSubLabel.text = this._treasureChestGoldUnitLabel.text;
			this._treasureChestGoldUnitLabel.text = string.Empty;
		}
	}

	/// <summary>
	/// Places a chest at a random spot near the top with a random rotation and registers it with
	/// the chest manager. When Next has already been pressed, it starts vanishing at once.
	/// </summary>
	public void addTreasureChest(int dropId, int gold, short weight, int cnt)
	{
		float x = UnityEngine.Random.Range(-1f, 1f);
		float y = UnityEngine.Random.Range(10f, 12f);
		float rot_z = UnityEngine.Random.Range(0f, 360f);
		float scale = 1f;
		// Ids in the 200s map to the level chest sprite loaded under "drop_20" plus the level; for
		// example, 205 gives "drop_205". Other ids use "drop_" plus the id, so 3 gives "drop_3".
		// The resulting key must be one that requestImageLoad loaded.
		string treasureChestKey = (Mathf.FloorToInt((float)(dropId / 100)) != 2) ? string.Format("drop_{0:D}", dropId) : string.Format("drop_20{0:D}", dropId % 200);
		DebugLogger.Log("treasureChestKey[" + _createTreasureChestCount + "] = " + treasureChestKey);
		// The index passed to the manager comes from _createTreasureChestCount rather than cnt,
		// and both callers pass the same value.
		TreasureChest treasureChest = TreasureChest.Add(this._loadSpriteList[treasureChestKey] as Sprite, this._createTreasureChestCount, dropId, gold, weight, x, y, rot_z, scale);
		treasureChest.clearBonusMgr = this.gameObject.GetComponent<ClearBonusManage>();
		// The vanish delay is the chest index, which matches the staggering in actionNextButton.
		if (this._autoVanishTreasureChestFlg)
		{
			treasureChest.ActionVanishDelay(cnt);
		}
	}

	/// <summary>
	/// Adds the chest's gold to the target but never beyond the bonus total; for example, with a
	/// total of 500, a target of 450 plus 100 is clamped to 500.
	/// </summary>
	public void addTreasureChestGoldEnd(int gold)
	{
        this.treasureChestGoldEnd += gold;

        if (this.treasureChestGoldEnd > this._clearBonusData.treasureChestGold)
        {
            this.treasureChestGoldEnd = this._clearBonusData.treasureChestGold;
        }
	}

	/// <summary>
	/// Shows the tap prompt and Next button object that Start hid, and sets the vanish flag.
	/// </summary>
	private void startTapTreasureChest()
	{
		this._tapTreasureObj.gameObject.SetActive(true);
		this.startVanishTreasureChestFlg = true;
	}

    /// <summary>
    /// Builds _requestIgnoreAdsType before the battle-end request. It checks whether the video ad
    /// is ready, then waits for the Tapjoy placement request to finish and checks whether it has
    /// content.
    /// </summary>
    private IEnumerator RequestAdsTypeCoroutine()
    {
        //動画広告取得
        UnityAdsScript unityAdsScript = this._unityAdsObj.GetComponent<UnityAdsScript>();

        _isAdsReady = unityAdsScript.isReadyShow();
        if (!_isAdsReady)
        {
            _requestIgnoreAdsType += Def.BATTLE_END_ADS_TYPE_UNITY_VIDEO.ToString() + ",";
        }
        bool tapjoyAdsMovieAvailable = true;

        _tapjoyClearBonusDelegate = new TapjoyClearBonusDelegate();
        this._tapjoyClearBonusDelegate.Init(this);

        AdvertiseTapjoy tapjoy = AdvertiseTapjoy.GetInstance();
        tapjoy.SetSceneDelegate(_tapjoyClearBonusDelegate);
        tapjoy.CreatePlacement(AdvertiseTapjoy.PLACEMENT_TYPE.CLEAR_BONUS_VIDEO);

        // Waits with no timeout, so the battle-end request is not sent until the placement reports
        // its end.
        while (!_tapjoyClearBonusDelegate.IsRequestEnd())
        {
            yield return null;
        }

        // Overwrites the default of true, so the earlier value never takes effect.
        tapjoyAdsMovieAvailable = _tapjoyClearBonusDelegate.IsContentAvailable();   // Tapjoy動画があるかどうか
        if (!tapjoyAdsMovieAvailable)
        {
            _requestIgnoreAdsType += Def.BATTLE_END_ADS_TYPE_TAPJOY_VIDEO.ToString() + ",";
        }

        yield break;
    }

    //広告再生
    public void actionPlayAds()
    {
        // Skipping the video shows the tap prompt, while finishing it grants the reward through
        // exeFinishAdsAction.
        UnityAdsScript unityAdsScript = this._unityAdsObj.GetComponent<UnityAdsScript>();
        unityAdsScript.show(new UnityAction(skipAdsAction), new UnityAction(exeFinishAdsAction));
    }

	/// <summary>
	/// 広告再生中断
	/// </summary>
	public void skipAdsAction()
	{
        DebugLogger.Log("skipAdsAction()");
		// No ad reward is requested on a skip; the player only gets the tap prompt for the chests
		// already spawned.
		this.startTapTreasureChest();
	}

    /// <summary>
    /// Public entry point used by the video and rectangle ad paths; it starts the coroutine on this
    /// component.
    /// </summary>
    public void exeFinishAdsAction()
    {
        StartCoroutine(finishAdsAction());
    }

	/// <summary>
	/// 広告再生完了
	/// </summary>
	private IEnumerator finishAdsAction()
	{
        // Requests the ad reward for this battle log and applies it. It then spawns the extra
        // chests at a random pace while keeping at most 125 chests on screen, and finally shows
        // the tap prompt.
        DebugLogger.Log("finishAdsAction()");

		// 戦闘報酬取得
		BattleViewAdsApi battleViewAdsApi = new BattleViewAdsApi();
		battleViewAdsApi.Startup();
		battleViewAdsApi.Request = new BattleViewAdsApi.BattleViewAdsRequest();
		battleViewAdsApi.Request.battleLogId = this._clearBonusData.battleLogId;
		StartCoroutine( battleViewAdsApi.RequestStart() );
		while (true)
		{
			if (battleViewAdsApi.IsHttpCmp)
			{
				break;
			}
			yield return null;
		}
		// Both the gold total and the drop data are updated from the same response before the
		// chests are recalculated from the ad drops.
		this._clearBonusData.setViewAdsGold( battleViewAdsApi.Response );
		this._battleEndData.setDropDataFromBattleViewAdsResponse( battleViewAdsApi.Response );
        // A pending level unlock may arrive with the ad reward, so it is saved again here.
        this.saveUnlockGameLv();

        // フラグ変更
        this._createdAdsTreasureChestFlg = false;

		// お得コイン開閉
        this._clearBonusData.calcTakeTreasureChest(this._battleEndData.dropAdsDic);
		// Both counts become the new total, so the number of vanished chests is measured from this
		// point on.
		this._createTreasureChestNum = this._clearBonusData.treasureChestNum;
        this._nowTreasureChestNum = this._clearBonusData.treasureChestNum;

        // Only the chests not spawned yet are added; for example, 10 spawned out of a new total of
        // 20 gives 10 more.
        int addTreasureChestNum = this._createTreasureChestNum - this._createTreasureChestCount;

		for (int i = 0; i < addTreasureChestNum; i++)
		{
			// The number on screen is the spawned count minus the vanished count. For example,
			// with 200 chests in total, 130 spawned and none vanished, 130 exceeds 125, so the
			// loop keeps showing the tap prompt until the player clears some.
			int vanishNum = this._createTreasureChestNum - this._nowTreasureChestNum;

            // 画面に表示されている数が一定値(125)以下になるまでウェイトする
            while (this._createTreasureChestCount - vanishNum > 125f)
			{
				// Recomputed each frame so the wait ends as soon as enough chests have vanished.
				vanishNum = this._createTreasureChestNum - this._nowTreasureChestNum;
				this.startVanishTreasureChestFlg = true;
                this.startTapTreasureChest();
                yield return null;
			}

            // Reads the same list entry layout as CreateTreasureChest, indexed by the running
            // spawn count.
            int dropId = this._clearBonusData.treasureChestList[this._createTreasureChestCount].treasureChestId;
            int gold = this._clearBonusData.treasureChestList[this._createTreasureChestCount].gold;
            short weight = this._clearBonusData.treasureChestList[this._createTreasureChestCount].weight;
            this.addTreasureChest(dropId, gold, weight, this._createTreasureChestCount);
            this._coinPrefabList.Add(UnityEngine.Object.Instantiate<GameObject>(this._coinPrefab));
            this._createTreasureChestCount++;
            // Uses the same capped random interval as ExeTreasureChest, based on the new, larger
            // total.
            float interval = this._createTreasureChestNum <= 0 ? 0.5f : 10f / this._createTreasureChestNum;
            if (interval > TREASURE_CHEST_INTERVAL_MAX)
            {
                interval = TREASURE_CHEST_INTERVAL_MAX;
            }
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, interval));

        }
		// Restoring this flag lets CountTreasureChestGold animate the added gold now that the
		// whole wave is on screen.
		this._createdAdsTreasureChestFlg = true;
		this.startVanishTreasureChestFlg = true;
		this.startTapTreasureChest();
		this.changeTreasureChestGoldUnitLabel();
		yield break;
	}

	/// <summary>
	/// レビュー促進アラート
	/// </summary>
	private void questionReviewEnjoying()
	{
		// Hides Next while the chain of alerts runs; only the support and store branches bring it
		// back.
		this._tapTreasureObj.setActiveButtonNext(false);

        // The first callback leads to the support alert and the second to the gold reward view.
        Singleton<SceneAlertManager>.GetInstance().show(string.Empty, this.TextData.getTextData("REVIEW_LABEL_ENJOYING_MESSAGE"), this.TextData.getTextData("REVIEW_BUTTON_ENJOYING_NO"), this.TextData.getTextData("REVIEW_BUTTON_ENJOYING_YES"), delegate
		{
			this.actionReviewEnjoyingNo();
		}, delegate
		{
			this.actionReviewEnjoyingYes();
		}, null, false, _mainCamera, "UI", 0);
		this.changeTreasureChestGoldUnitLabel();
	}

	/// <summary>
	/// レビュー促進アラートでNOを選択
	/// </summary>
	private void actionReviewEnjoyingNo()
	{
        // The first callback goes to Main; the second opens the mail composer.
        Singleton<SceneAlertManager>.GetInstance().show(string.Empty, this.TextData.getTextData("REVIEW_LABEL_SUPPORT_MESSAGE"), this.TextData.getTextData("REVIEW_BUTTON_SUPPORT_NO"), this.TextData.getTextData("REVIEW_BUTTON_SUPPORT_YES"), delegate
		{
			this.actionReviewSupportNo();
		}, delegate
		{
			this.actionReviewSupportYes();
		}, null, false, _mainCamera, "UI", 0);
		this.changeTreasureChestGoldUnitLabel();
	}

	/// <summary>
	/// レビュー促進アラートでYESを選択
	/// </summary>
	private void actionReviewEnjoyingYes()
	{
		// Fills and shows the gold reward view. It looks up the view's children by path, builds a
		// 9-sliced window behind them, and wires the OK button to the store review alert.
		this._goldConfirmView.SetActive(true);
		GameObject uiGoldConfirmView_Overlay_Back = Common.getFindGameObject_fromPath(this._goldConfirmView, "Overlay/Back");
		GameObject uiGoldConfirmView_Overlay_Window_MessageLabel = Common.getFindGameObject_fromPath(this._goldConfirmView, "Overlay/Window/MessageLabel");
		GameObject uiUoldConfirmView_Overlay_Window_GoldImage = Common.getFindGameObject_fromPath(this._goldConfirmView, "Overlay/Window/GoldImage");
		GameObject uiGoldConfirmView_Overlay_Window_GoldGroup_GoldLabel = Common.getFindGameObject_fromPath(this._goldConfirmView, "Overlay/Window/GoldGroup/GoldLabel");
		GameObject uiGoldConfirmView_Overlay_Window_GoldGroup_GoldUnitLabel = Common.getFindGameObject_fromPath(this._goldConfirmView, "Overlay/Window/GoldGroup/GoldUnitLabel");
		GameObject uiGoldConfirmView_Overlay_Window_OKButton = Common.getFindGameObject_fromPath(this._goldConfirmView, "Overlay/Window/OKButton");
		Text componentMessageLabel = uiGoldConfirmView_Overlay_Window_MessageLabel.GetComponent<Text>();
		Text componentGoldLabel = uiGoldConfirmView_Overlay_Window_GoldGroup_GoldLabel.GetComponent<Text>();
		Text componentGoldUnitLabel = uiGoldConfirmView_Overlay_Window_GoldGroup_GoldUnitLabel.GetComponent<Text>();
		Text componentOKButtonText = uiGoldConfirmView_Overlay_Window_OKButton.getChildComponent<Text>("Text");
		Texture2D slicedTexture2D = Resources.Load<Texture2D>("Image/UI/Window/slice_window001");
		Color markColor = new Color(0.8117647f, 0.23529412f, 0.23529412f);
		// The window texture is cut into 16 by 16 slices, and the factory builds a 410 by 500
		// window under the overlay's Back object.
		List<Sprite> slicedSprites = Common.sliceTexture2D(slicedTexture2D, 16, 16, new Vector2(0.5f, 0.5f));
		UISliceWindowFactory.create(slicedSprites, "UI", (int)Layer.UI, new Vector2(410f, 500f), string.Empty, 14, TextAnchor.MiddleCenter, Color.white, markColor, Vector3.zero, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), Vector3.one, uiGoldConfirmView_Overlay_Back.transform, null);
		componentMessageLabel.text = this.TextData.getTextData("REVIEW_LABEL_GOLD_MESSAGE");
		// Displays the reward amount from the clear bonus data. No gold is granted here; the grant
		// comes from the review reward request in actionReviewStoreYes.
		componentGoldLabel.text = Common.getValueCommaStr(this._clearBonusData.reviewRewardFreeGold);
		componentGoldUnitLabel.text = this.TextData.getTextData("REVIEW_LABEL_GOLD");
		componentOKButtonText.text = this.TextData.getTextData("REVIEW_BUTTON_GOLD_OK");
		// Uses the gold icon sprite loaded in requestImageLoad under "clear_bonus_ui_icon_gold0".
		UIImageFactory.setImageUI(uiUoldConfirmView_Overlay_Window_GoldImage, this.LoadSpriteList["clear_bonus_ui_icon_gold0"] as Sprite, true);
		Button buttonGoldOK = uiGoldConfirmView_Overlay_Window_OKButton.GetComponent<Button>();
		// The listener is added on every call without removing earlier ones.
		buttonGoldOK.onClick.AddListener(delegate
		{
			this.actionReviewGoldOk();
		});
	}

	/// <summary>
	/// 金貨付与アラートで決定を選択
	/// </summary>
	private void actionReviewGoldOk()
	{
		// Hides the gold view and asks about a store review. Declining goes to Main, and accepting
		// runs actionReviewStoreYes.
		this._goldConfirmView.SetActive(false);
        Singleton<SceneAlertManager>.GetInstance().show(string.Empty, this.TextData.getTextData("REVIEW_LABEL_REVIEW_MESSAGE"), this.TextData.getTextData("REVIEW_BUTTON_REVIEW_NO"), this.TextData.getTextData("REVIEW_BUTTON_REVIEW_YES"), delegate
		{
			this.actionReviewStoreNo();
		}, delegate
		{
			base.StartCoroutine(this.actionReviewStoreYes());
		}, null, false, _mainCamera, "UI", 0);
		this.changeTreasureChestGoldUnitLabel();
	}

	/// <summary>
	/// サポート促進アラートでNOを選択
	/// </summary>
	private void actionReviewSupportNo()
	{
		// Declining support ends the scene.
		this.transitionMainScene();
	}

	/// <summary>
	/// サポート促進アラートでYESを選択
	/// </summary>
	private void actionReviewSupportYes()
	{
		DebugLogger.Log("actionReviewSupportYes()");
		// Next was hidden when the alert chain began, so it is shown and enabled again.
		this._tapTreasureObj.setActiveButtonNext(true);
		this._tapTreasureObj.setInteractableButtonNext(true);
		// The next button now leads only to Main, while the mail composer opens on top of this scene.
		this._tapTreasureObj.ButtonNext.onClick.RemoveAllListeners();
		this._tapTreasureObj.ButtonNext.onClick.AddListener(delegate
		{
			this.transitionMainScene();
		});
		Singleton<MailerController>.GetInstance().OpenMailer(MailerController.PURPOSE_TYPE.REQUEST);
	}

	/// <summary>
	/// レビュー促進アラートでNOを選択
	/// </summary>
	private void actionReviewStoreNo()
	{
		// Declining the store review ends the scene without requesting the review reward.
		this.transitionMainScene();
	}

	/// <summary>
	/// レビュー促進アラートでYESを選択
	/// </summary>
	private IEnumerator actionReviewStoreYes()
	{
		// Requests the review reward and waits for it to complete. It then replaces the user's
		// gold with the amount from the response, rewires Next to go to Main, and opens the store
		// listing.
		ReviewRewardApi reviewRewardApi = new ReviewRewardApi();
		reviewRewardApi.Startup();
		reviewRewardApi.Request = new ReviewRewardApi.ReviewRewardRequest();
		StartCoroutine(reviewRewardApi.RequestStart());

		while (true)
		{
			if (reviewRewardApi.IsHttpCmp)
			{
				break;

			}
			yield return null;
		}

		// This assigns the gold rather than adding to it, so the server's figure becomes the new
		// balance.
		this._userData.Gold = reviewRewardApi.Response.gold;
		DebugLogger.Log("actionReviewStoreYes()");
		this._tapTreasureObj.setActiveButtonNext(true);
		this._tapTreasureObj.setInteractableButtonNext(true);
		// Clears the old Next handlers first, so the button now does nothing except go to Main.
		this._tapTreasureObj.ButtonNext.onClick.RemoveAllListeners();
		this._tapTreasureObj.ButtonNext.onClick.AddListener(delegate
		{
			this.transitionMainScene();
		});
		Application.OpenURL("market://details?id=jp.co.galrerix.zombiegoldrush");
	}
}
