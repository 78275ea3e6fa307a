/*
 * Runs a debug menu scene. Start looks up its input fields, buttons and dropdown by object name,
 * and InitUI prefills them and attaches listeners. Each listener either changes something locally
 * (server environment in PlayerPrefs, local data deletion, a fixed user ID) or starts a coroutine
 * that sends a debug API request and waits for IsHttpCmp each frame. Every action sets
 * debugResultString_. OnGUI draws that message along the bottom of the screen, together with a
 * button that unloads the DebugMenu scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 各種デバッグ設定メニュー
/// </summary>
public class DebugMenu : MonoBehaviour
{
    /// <summary>
    /// Font size for both IMGUI styles; Start sets it to 32 before OnGUI first builds the styles.
    /// </summary>
    int fontSize_;
	GUIStyle guiStyleLabel_;
	GUIStyleState guiStyleStateLabel_;
	GUIStyle guiStyleButton_;
	Collider2D touchColl_;
	
	/// デバッグ処理実行後のメッセージ
    string debugResultString_ = string.Empty;

    private InputField fixUserIdInputField_;
    private Button fixUserIdButton_;
    private Button deleteLocalDataButton_;
    
    private InputField addFreeIngotInputField_;
    private Button addFreeIngotButton_;

    private InputField addGoldInputField_;
    private Button addGoldButton_;

    private InputField updateCarIdInputField_;
    private InputField updateCarLvInputField_;
    private Button updateCarButton_;

    private Button boostEndButton_;

    private Dropdown envDropdown_;
    private Button envButton_;

    void Awake()
    {
    }

    void OnDestroy()
	{
		touchColl_.enabled = false;
	}

	// Use this for initialization
	void Start()
	{
        fontSize_ = 32;
        // A BoxCollider2D must be on this object; it is enabled here and disabled again in
        // OnDestroy.
        touchColl_ = transform.GetComponent<BoxCollider2D>();
		touchColl_.enabled = true;

        // Get set objects.
        deleteLocalDataButton_ = GameObject.Find("DeleteLocalDataButton").GetComponent<Button>();
        // GameObject.Find returns only active objects, so each named object must exist and be
        // active when Start runs, or GetComponent is called on null and Start throws.
        fixUserIdInputField_   = GameObject.Find("FixUserIdInputField").GetComponent<InputField>();
        fixUserIdButton_       = GameObject.Find("FixUserIdButton").GetComponent<Button>();
        addFreeIngotInputField_ = GameObject.Find("AddFreeIngotInputField").GetComponent<InputField>();
        addFreeIngotButton_ = GameObject.Find("AddFreeIngotButton").GetComponent<Button>();
        addGoldInputField_ = GameObject.Find("AddGoldInputField").GetComponent<InputField>();
        addGoldButton_ = GameObject.Find("AddGoldButton").GetComponent<Button>();
        updateCarIdInputField_ = GameObject.Find("UpdateCarIdInputField").GetComponent<InputField>();
        updateCarLvInputField_ = GameObject.Find("UpdateCarLvInputField").GetComponent<InputField>();
        updateCarButton_ = GameObject.Find("UpdateCarButton").GetComponent<Button>();
        boostEndButton_ = GameObject.Find("BoostEndButton").GetComponent<Button>();
        envDropdown_ = GameObject.Find("EnvDropdown").GetComponent<Dropdown>();
        envButton_ = GameObject.Find("EnvButton").GetComponent<Button>();

        // Initialize.
        InitUI();
	}

    void InitUI()
    {
        // Local data.
        UserData userData = Singleton<UserData>.GetInstance();

        // ----- サーバー環境設定 -----
        int appEnvironmentId = PlayerPrefs.GetInt("environment", GameLib.Def.ENVIRONMENT_SERVER_DEVELOPMENT);

        // PlayerPrefs Dropdownにはテキストを設定する
        string dropdownValue = string.Empty;

        // Any stored id other than the two known ones is shown as Development, the same as when
        // nothing is stored.
        switch (appEnvironmentId)
        {
            // Development
            case GameLib.Def.ENVIRONMENT_SERVER_DEVELOPMENT:
                dropdownValue = "Development";
                break;
            // Staging
            case GameLib.Def.ENVIRONMENT_SERVER_STAGING:
                dropdownValue = "Staging";
                break;
            default:
                dropdownValue = "Development";
                break;
        }

        // Dropdownにoptionを追加する
        List<string> environmentList = new List<string>(){ "Development", "Staging" };

        // Options are appended to the dropdown's existing list, so index i matches the stored
        // setting only if the list starts empty; with the two entries, a stored Staging selects
        // value 1.
        for (int i = 0; i < environmentList.Count; ++i)
        {
            Dropdown.OptionData optionData = new Dropdown.OptionData();
            optionData.text = environmentList[i];
            envDropdown_.options.Add(optionData);

            // 現在の設定をDropdownにセットする
            if (environmentList[i] == dropdownValue)
            {
                envDropdown_.value = i;
            }
        }

        // Dropdownの反映
        envDropdown_.RefreshShownValue();

        // ボタンクリック時のイベントリスナーの登録
        envButton_.onClick.AddListener(() =>
        {
                    // Dropdownの値を取得
                    string selectDropDown = envDropdown_.options[envDropdown_.value].text;
            
            // Only the two known texts write PlayerPrefs, and Save flushes the change at once; the
            // restart message is set in every case.
            switch (selectDropDown)
            {
                case "Development":
                    PlayerPrefs.SetInt(
                        "environment", 
                        GameLib.Def.ENVIRONMENT_SERVER_DEVELOPMENT
                    );
                    PlayerPrefs.Save();
                    break;
                case "Staging":
                    PlayerPrefs.SetInt(
                        "environment", 
                        GameLib.Def.ENVIRONMENT_SERVER_STAGING
                    );

                    PlayerPrefs.Save();
                    break;
            }

            // デバッグAPIメッセージを更新 
            debugResultString_ = "環境設定を変更しました。アプリを再起動して下さい。";
        });



        // ----- ローカルデータ削除 -----
        deleteLocalDataButton_.onClick.AddListener(() =>
        {
            userData.DebugDelete();
            debugResultString_ = "ローカルデータを削除しました。アプリを再起動して下さい。";
        });

        // ----- ユーザーID -----

        fixUserIdInputField_.text = userData.UserId.ToString();

        fixUserIdButton_.onClick.AddListener(() =>
        {
            // Convert.ToInt64 throws FormatException on empty or non-numeric text, which ends the
            // listener before the user ID or the message changes.
            long fixUserId = System.Convert.ToInt64(fixUserIdInputField_.text);
            userData.DebugFixUserId(fixUserId);

            debugResultString_ = "ユーザーIDを固定しました。";
        });

        // ----- フリーインゴット -----
        addFreeIngotInputField_.text = "999";
        
        addFreeIngotButton_.onClick.AddListener(() =>
        {
            // The success message is set right after the request coroutine starts, before the
            // server has answered; bad text throws here as it does for the user ID.
            long freeIngot = System.Convert.ToInt64(addFreeIngotInputField_.text);
            StartCoroutine(this.RequestDebugAddFreeIngot(freeIngot));
            debugResultString_ = "フリーインゴットを追加しました。";
        });

        // ----- ゴールド -----
        addGoldInputField_.text = "999999";

        addGoldButton_.onClick.AddListener(() =>
        {
            long gold = System.Convert.ToInt64(addGoldInputField_.text);
            StartCoroutine(this.RequestDebugAddGold(gold));
            debugResultString_ = "ゴールドを追加しました。";
        });

        // ----- 車の所持 -----
        updateCarIdInputField_.text = "1";

        updateCarLvInputField_.text = "1";

        updateCarButton_.onClick.AddListener(() =>
        {
            // Both fields are parsed before the request starts, so a non-numeric level stops the
            // update even when the id is valid.
            int carId = System.Convert.ToInt32(updateCarIdInputField_.text);
            int carLv = System.Convert.ToInt32(updateCarLvInputField_.text);

            StartCoroutine(this.RequestDebugUpdateCar(carId, carLv));
            
            debugResultString_ = "車を更新しました。";
        });

        // ----- ブーストのみ終了させる -----
        boostEndButton_.onClick.AddListener(() =>
        {
            StartCoroutine(this.RequestDebugBoostEnd());
            
            debugResultString_ = "ブースト効果を終了させました。";
        });
    }

	void OnGUI()
	{
		// Styles are built lazily inside OnGUI because GUI.skin can only be used there; the null
		// checks make each style get built once.
		if(guiStyleButton_ == null)
		{
			guiStyleButton_ = new GUIStyle(GUI.skin.GetStyle("button"));
			guiStyleButton_.fontSize = fontSize_;
		}
		
		if(guiStyleLabel_ == null)
		{
			guiStyleLabel_ = new GUIStyle(GUI.skin.GetStyle("label"));
			guiStyleLabel_.fontSize = fontSize_;
			
			guiStyleStateLabel_ = new GUIStyleState();
			guiStyleStateLabel_.textColor = Color.green;
			guiStyleLabel_.normal = guiStyleStateLabel_;
		}
		
		// The close button sits 100 pixels above the bottom edge, a third of the screen wide and a
		// sixteenth of it tall.
		if (GUI.Button(new Rect(20, UnityEngine.Screen.height - 100, (UnityEngine.Screen.width/3), (UnityEngine.Screen.height/16)), "DebugMenu Close", guiStyleButton_))
		{
		    SceneManager.UnloadScene("DebugMenu");
        }
        
		// エラーログ等の表示
		float _x = 20;
		float _y = UnityEngine.Screen.height - 100;
			
		float _w = UnityEngine.Screen.width;
		// The division is done on integers before the float conversion: on a 1080-pixel screen _h
		// is 67, not 67.5.
		float _h = UnityEngine.Screen.height/16;
			_y += _h + 50;
        
        // The label spans the full width one row above the bottom edge; on a 1080-pixel screen it
        // starts at y 1013.
        _y = (float)UnityEngine.Screen.height - _h;
        _w = (float)UnityEngine.Screen.width;
        
		GUI.Label(
			new Rect (
				_x, 
				_y,
				_w,
				_h),
			debugResultString_,
			guiStyleLabel_);
		
	}


    // External function.
    private IEnumerator RequestDebugAddFreeIngot(long ingot)
    {
        // API作成
        DebugAddFreeIngotApi api = new DebugAddFreeIngotApi();

        // Initialize api.
        api.Startup();

        // 通信データ作成
        api.Request = new DebugAddFreeIngotApi.DebugAddFreeIngotRequest();
        api.Request.freeIngot = ingot;

        // API通信開始
        StartCoroutine(api.RequestStart());

        // 通信完了待ち
        while (true)
        {
            // RequestStart runs as its own coroutine; this loop checks only IsHttpCmp, once per
            // frame, before the response is read.
            if (api.IsHttpCmp)
            {
                break;
            }
            yield return null;
        }

        UserData userData = Singleton<UserData>.GetInstance();
        // The free ingot total and the overall ingot total are both taken from the server's
        // response, replacing the local values rather than adding to them.
        userData.FreeIngot = api.Response.freeIngot;
        // Update ingot.
        userData.Ingot = api.Response.ingot;
    }

    private IEnumerator RequestDebugAddGold(long gold)
    {
        // API作成
        DebugAddGoldApi api = new DebugAddGoldApi();

        // Initialize api.
        api.Startup();

        // 通信データ作成
        api.Request = new DebugAddGoldApi.DebugAddGoldRequest();
        api.Request.gold = gold;

        // API通信開始
        StartCoroutine(api.RequestStart());

        // 通信完了待ち
        while (true)
        {
            if (api.IsHttpCmp)
            {
                break;
            }
            yield return null;
        }

        UserData userData = Singleton<UserData>.GetInstance();
        // The gold total from the response replaces the local value.
        userData.Gold = api.Response.gold;
    }

    private IEnumerator RequestDebugBoostEnd()
    {
        // API作成
        DebugBoostEndApi api = new DebugBoostEndApi();

        // Initialize api.
        api.Startup();

        // 通信データ作成
        api.Request = new DebugBoostEndApi.DebugBoostEndRequest();

        // API通信開始
        StartCoroutine(api.RequestStart());

        // 通信完了待ち
        while (true)
        {
            // Boost end and car update only wait for completion; nothing from their responses is
            // copied into UserData.
            if (api.IsHttpCmp)
            {
                break;
            }
            yield return null;
        }
    }

    private IEnumerator RequestDebugUpdateCar(int carId, int carLv)
    {
        // API作成
        DebugUpdateCarApi api = new DebugUpdateCarApi();

        // Initialize api.
        api.Startup();

        // 通信データ作成
        api.Request = new DebugUpdateCarApi.DebugUpdateCarRequest();
        api.Request.carId = carId;
        api.Request.carLv = carLv;

        // API通信開始
        StartCoroutine(api.RequestStart());

        // 通信完了待ち
        while (true)
        {
            if (api.IsHttpCmp)
            {
                break;
            }
            yield return null;
        }
    }

}
