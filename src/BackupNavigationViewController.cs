/*
 * Navigation controller for the backup scene. Its back button pops a stacked view, or leaves for
 * the Main scene when nothing is stacked. Popping restores the backup label and re-enables both
 * buttons on the backup view, each of which disables itself when pressed. Leaving frees the loader
 * and local file data first.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;

public class BackupNavigationViewController : NavigationViewController
{
	[SerializeField] BackupManage _backupMgr;
	[SerializeField] private GameObject _backButtonObj;

	public GameObject BackButtonObj { get { return _backButtonObj; } }

	public override void OnPressBackButton()
	{
		SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(CommonDefine.SeKind.BACK);
		if(StackedViews.Count >= 1)
		{
            SetBackButtonLabel(_backupMgr.TextData.getTextData("BACKUP_LABEL_BACKUP"), 18, Color.black);
            Pop();
			// ボタン解放
			_backupMgr.BackupView.ButtonCreate.interactable = true;
			_backupMgr.BackupView.ButtonInput.interactable = true;
		}else
		{
			// The button is disabled so repeated presses during the scene change cannot start
			// another transition.
			BackButton.interactable = false;

			// バックボタン
			DebugLogger.Log("BackButton Clicked!!!");

			// backupシーン終了時に必要なクラスをfree
			_backupMgr.DataLoaderMgr.free();
			_backupMgr.LocalFileMgr.Free();
			System.GC.Collect();
			// シーン移動
			SingletonMonoBehaviour<LoadScene>.GetInstance().nextScene("Main");
		}
	}

    public void SetBackButton(Sprite backButtonSprite, string backButtonStr, int fontSize, Color fontColor)
    {
        SetBackButtonImage(backButtonSprite);
        SetBackButtonLabel(backButtonStr, fontSize, fontColor);
    }

    public void SetBackButtonImage(Sprite backButtonSprite)
    {
        UIImageFactory.setImageUI(this.BackButtonObj, backButtonSprite, true);
    }

    public void SetBackButtonLabel(string backButtonStr, int fontSize, Color fontColor)
    {
        this.BackButtonLabel.text = backButtonStr;
        this.BackButtonLabel.fontSize = fontSize;
        this.BackButtonLabel.color = fontColor;
    }

}
