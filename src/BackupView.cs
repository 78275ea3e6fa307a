/*
 * Root backup screen with two buttons: one requests a new takeover code and the other opens the
 * code input view. Each button disables itself when pressed, and the navigation controller
 * re-enables both when its back button pops a view. Startup needs the manager's sprite list, so it
 * can run only after loading completes.
 */
using System;
using System.Collections;
using UnityEngine;
using UI;

public class BackupView : ViewController
{
	[SerializeField] private BackupManage _backupMgr;
	[SerializeField] private BackupNavigationViewController _navigationView;
    [SerializeField] private BackupCreateView _backupCreateView;
    [SerializeField] private BackupInputView _backupInputView;
    [SerializeField] private UnityEngine.UI.Button _buttonCreate;
	[SerializeField] private UnityEngine.UI.Button _buttonInput;

    public UnityEngine.UI.Button ButtonCreate { get { return _buttonCreate; } }
	public UnityEngine.UI.Button ButtonInput { get { return _buttonInput; } }

	// Use this for initialization
	public void Startup ()
	{
        UIImageFactory.setImageUI(_buttonCreate.gameObject, _backupMgr.LoadSpriteList["backup_ui_button_common_button000"] as Sprite, true);
        UITextFactory.setTextUI(_buttonCreate.gameObject, "Text", _backupMgr.TextData.getTextData("BACKUP_BUTTON_CREATE_CODE"));
        _buttonCreate.onClick.AddListener(() =>
        {
            OnPressCreateButton();
        });
        _buttonCreate.interactable = true;

		UIImageFactory.setImageUI(_buttonInput.gameObject, _backupMgr.LoadSpriteList["backup_ui_button_common_button000"] as Sprite, true);
		UITextFactory.setTextUI(_buttonInput.gameObject, "Text", _backupMgr.TextData.getTextData("BACKUP_BUTTON_INPUT_CODE"));
		_buttonInput.onClick.AddListener(() =>
        {
			OnPressInputButton();
		});
		_buttonInput.interactable = true;
	}

	
    public void OnPressCreateButton()
    {
        SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(AudioSeType.UI);
        _buttonCreate.interactable = false;
        StartCoroutine(ExeCreateCode());
    }

    public IEnumerator ExeCreateCode()
    {
        TakeoverCreateApi api = new TakeoverCreateApi();

        api.Request = new TakeoverCreateApi.TakeoverCreateRequest();

        api.Startup();
        // No request fields are set; the code and its expiry come only from the response.
        StartCoroutine(api.RequestStart());

        // APIの結果を待つ
        while (true)
        {
            if (api.IsHttpCmp == true)
            {
                break;
            }
            yield return null;
        }

        _backupCreateView.Code = api.Response.code;
        var date = TimeManager.FromUnixTime(api.Response.validTime);
        string timeStamp = TimeManager.DateTime2String(date);
        // The timestamp must split into at least three parts on '-'. The first part is followed by
        // a space and the next two are joined by '/', so a string "a-b-c" becomes "a b/c".
        string[] validTimeList = timeStamp.Split('-');
        string validTime = validTimeList[0] + " "+ validTimeList[1] + "/" + validTimeList[2];
        
        _backupCreateView.ValidTime = validTime;
        _backupCreateView.Startup();
        _navigationView.Push(_backupCreateView);
    }

    public void OnPressInputButton()
	{
		SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(AudioSeType.UI);
		_buttonInput.interactable = false;

		// Startup runs each time the input view opens, so its labels and handlers are set again on
		// every open.
		_backupInputView.Startup();
		_navigationView.Push(_backupInputView);
	}
}
