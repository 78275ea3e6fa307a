/*
 * Runs the loading screen that covers scene changes. nextScene fills in a random how-to-play tip,
 * fades the loading canvas in and loads the target scene in the background, holding activation
 * until both the load and the fade-in are complete. Before activating, it destroys every active
 * tagged object outside the Load and System tags and waits until they are gone. endLoading stops
 * the fade-in and fades out, while loadError stops the text animation and shows a dialog that
 * returns to the title scene. _groupAlpha is shared between the fade coroutines and the
 * scene-switch wait.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Events;


public class LoadScene : SingletonMonoBehaviour<LoadScene>
{
    /// <summary>
    /// Alpha change per frame; a full fade from 0 takes seven frames (0.15, 0.30 … 0.90, then
    /// clamped to 1).
    /// </summary>
    private float FADE_SPEED = 0.15f;

    [SerializeField]
    private GameObject _loadingCameraObj;
    [SerializeField]
	private GameObject _errorWindow;
	[SerializeField]
	private CanvasGroup _loadCanvasGroup;
    [SerializeField]
    private Image _bgImage;
	[SerializeField]
	private Image _tipsImage;	
	[SerializeField]
    private Text _loadText;
	[SerializeField]
	private SpriteRenderer _loadIcon;
    [SerializeField]
    private Text _titleMainText;
    [SerializeField]
    private Text _titleSubText;
    [SerializeField]
	private Text _infoMainText;
	[SerializeField]
	private Text _infoSubText;
	[SerializeField]
	private List<Sprite> _howToPlayImageList;
	private int _howToPlayIndex;
	private float _groupAlpha;
    private Coroutine _startLoadCoroutine;
    private bool _errorFlg;
    public bool drawLoadingFlg;

	private void OnApplicationQuit() {
		PlayerPrefs.Save();
	}

	private void Start() {
		// Starting from the canvas's current alpha lets the first fade continue from whatever
		// value the scene set.
		this._groupAlpha = this._loadCanvasGroup.alpha;
        this._errorFlg = false;
		this._howToPlayIndex = 0;
        // Falls back to five sprites from Resources when none are assigned in the inspector, so
        // nextScene always has a tip to pick.
        if ( this._howToPlayImageList == null || this._howToPlayImageList.Count == 0 ) {
            this._howToPlayImageList = new List<Sprite>();
            this._howToPlayImageList.Add(Resources.Load<Sprite>( Common.GetResourcesLoadPath( "howtoplay01" ) ) );
            this._howToPlayImageList.Add(Resources.Load<Sprite>( Common.GetResourcesLoadPath( "howtoplay02" ) ) );
            this._howToPlayImageList.Add(Resources.Load<Sprite>( Common.GetResourcesLoadPath( "howtoplay03" ) ) );
            this._howToPlayImageList.Add(Resources.Load<Sprite>( Common.GetResourcesLoadPath( "howtoplay04" ) ) );
            this._howToPlayImageList.Add(Resources.Load<Sprite>( Common.GetResourcesLoadPath( "howtoplay05" ) ) );
        }
    }

    //シーンの切り替え
    //-------------------------------------------------------------
    public void nextScene(string scene_name) {
        
		BannerManager bannerManager = SingletonMonoBehaviour<BannerManager>.GetInstance();
        if (bannerManager.IsDisplayBanner()) {
            bannerManager.Destroy();
        }
		
		//遊び方ページ内容設定
		this._howToPlayIndex = UnityEngine.Random.Range(0, this._howToPlayImageList.Count);
		this._tipsImage.sprite = this._howToPlayImageList[this._howToPlayIndex];
        TextData textData = Singleton<TextData>.GetInstance();
		this._titleMainText.text = textData.data["TIPS_TITLE_LABEL_MAIN"];
		this._titleSubText.text  = textData.data["TIPS_TITLE_LABEL_SUB"];
		this._infoMainText.text = textData.data["TIPS_INFO_LABEL_MAIN_"+(_howToPlayIndex+1)];
		this._infoSubText.text  = textData.data["TIPS_INFO_LABEL_SUB_"+(_howToPlayIndex+1)];
		
		//ローディング画面開始
        this._startLoadCoroutine = StartCoroutine(StartLoad());

        // Runs alongside the fade-in and waits on _groupAlpha, so the new scene never activates
        // before the screen is fully covered.
        StartCoroutine(NextSceneCoroutine(scene_name));
        this._loadingCameraObj.SetActive(true);
    }
	
	public void endLoading() {
		// Does nothing unless nextScene has run at least once.
		if ( this._startLoadCoroutine == null ) {
			return;
		}
		this.StopCoroutine(this._startLoadCoroutine);
        StartCoroutine(EndLoad());
	}

    /// <summary>ロード中か</summary>
    //--------------------------------------------------------
    public bool isLoading() {
        // Stays true during a fade-out until EndLoad deactivates the canvas.
        return this._loadCanvasGroup.gameObject.activeSelf;
    }

    /// <summary>ローディング中のエラーを表示します</summary>
    //--------------------------------------------------------
    public void loadError( UnityEngine.Events.UnityAction action = null ) {
		// Setting _errorFlg stops the Now Loading animation; the dialog is drawn on the loading
		// camera at order 5, and its only button runs the optional action and then loads the title
		// scene directly.
		this._errorFlg = true;
        Singleton<SceneAlertManager>.GetInstance().show(string.Empty,
                                                        InAppliTextData.getInAppliText(InAppliTextData.IN_APPLI_TEXT_KEY.HTTP_ERROR_MESSAGE),
                                                        null,
                                                        InAppliTextData.getInAppliText(InAppliTextData.IN_APPLI_TEXT_KEY.HTTP_ERROR_BUTTON_OK_LABEL),
                                                        null,
                                                        delegate {
            if ( action != null ) {
                action();
            }
            this.goTitleScene("Title");
        },
        null,
        false,
        this._loadingCameraObj.GetComponent<Camera>(),
        "Load",
        5);
    }
    
    /// <summary>シーンのアンロード</summary>
    //--------------------------------------------------------
    public void unLoadScene(string name) {
        SceneManager.UnloadScene(name);
    }

    /// <summary>LoadSceneの呼び出し</summary>
    //--------------------------------------------------------
    public void loadScene(string name) {
        SceneManager.LoadSceneAsync(name);
    }

    /// <summary>タイトルへ遷移</summary>
    //--------------------------------------------------------
    public void goTitleScene(string title_scene_name) {
        // Loads synchronously and replaces every loaded scene without showing the loading screen.
        SceneManager.LoadScene(title_scene_name);
    }

	//ロード中文字アニメーション
    IEnumerator LoadTextAnim() {
		string base_str = "Now Loading";
		string str = base_str;
		while( this.drawLoadingFlg && !this._errorFlg) {
			// Cycles through four texts every half second: no dots, one, two, three, then back to
			// none.
			if ( str == base_str + "..." ) {
				str = base_str;
			} else {
				str += ".";
			}
			this._loadText.text = str;
			yield return new WaitForSeconds(0.5f);
		}
    }
	
    //ローディング画面のフェードイン
    IEnumerator StartLoad() {
        // Set before starting the text animation, whose loop would otherwise exit at once.
        this.drawLoadingFlg = true;
        StartCoroutine(this.LoadTextAnim());

        this._loadCanvasGroup.gameObject.SetActive(true);
        do {
            this._groupAlpha = Mathf.Clamp(this._groupAlpha + this.FADE_SPEED, 0f, 1f);
            this._loadCanvasGroup.alpha = this._groupAlpha;
            this._loadIcon.color = Color.white * this._groupAlpha;
            // Yielding any value just waits one frame; the do loop applies at least one step even
            // when alpha is already 1.
            yield return false;

        } while (this._groupAlpha < 1f);
    }

    //ローディング画面のフェードアウト
    IEnumerator EndLoad() {
        do {
            this._groupAlpha = Mathf.Clamp(this._groupAlpha - this.FADE_SPEED, 0f, 1f);
            this._loadCanvasGroup.alpha = this._groupAlpha;
            this._loadIcon.color = Color.white * this._groupAlpha;
            yield return false;

        } while (this._groupAlpha > 0f);
        
        // Clearing the flag only after the fade ends keeps the text animating while the screen
        // fades out.
        this.drawLoadingFlg = false;

        this._loadCanvasGroup.gameObject.SetActive(false);
        this._loadingCameraObj.SetActive(false);
    }

    //シーンの切り替え
    IEnumerator NextSceneCoroutine(string scene_name) {
        AsyncOperation async = SceneManager.LoadSceneAsync(scene_name);
        // With activation held back, Unity stops progress at 0.9, which is why the wait below
        // tests 0.9 rather than 1.
        async.allowSceneActivation = false;

        do {
            DebugLogger.Log(
                "progress: " + async.progress +
                "isDone: " + async.isDone
            );

            yield return false;
        } while (
            async.progress < 0.9f ||
            this._groupAlpha < 1f
        );

        DebugLogger.Log("Loading complete");
        DebugLogger.Log(
            "final progress: " + async.progress +
            "isDone: " + async.isDone
        );

        //DestroyObjectを生成したObject、staticとresourcesフォルダからloadしたものは生き残って変数に入っていてもnullなので、自分で削除
        foreach (GameObject g in Resources.FindObjectsOfTypeAll(typeof(GameObject)))
        {
            // FindObjectsOfTypeAll also returns inactive objects and assets, so only objects
            // active in the hierarchy and tagged something other than Untagged, Load or System are
            // destroyed.
            if (g.activeInHierarchy
                && g.tag != "Untagged"
                && g.tag != "Load"
                && g.tag != "System")
            {
                Destroy(g);
            }
        }

        //削除待ち
        int cnt = 0;
        // Destroy takes effect at the end of the frame, so matching objects are counted again each
        // frame until none remain.
        do
        {
            cnt = 0;
            foreach (GameObject g in Resources.FindObjectsOfTypeAll(typeof(GameObject)))
            {
                if (g.activeInHierarchy
                    && g.tag != "Untagged"
                    && g.tag != "Load"
                    && g.tag != "System")
                {
                    cnt++;
                }
            }
            yield return false;
        } while (cnt > 0);

        //念のためメモリ解放を明示的に開始
        System.GC.Collect();
        Resources.UnloadUnusedAssets();

        // Lets the held-back load finish and switch to the new scene.
        async.allowSceneActivation = true;
    }
}
