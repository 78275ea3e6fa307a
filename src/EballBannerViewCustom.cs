/*
 * Creates a single banner ad object at the top of the screen, loads it with size adjustment on,
 * and tracks through its callback when loading has stopped. The banner reference is static, so all
 * instances share it and a later Init replaces it. Init must run before SetVisible or OnDestory,
 * which use the banner without a null check.
 */
using UnityEngine;

/// <summary>
/// バナー広告の表示管理
/// </summary>
/// 
public class EballBannerViewCustom : MonoBehaviour
{
    private static EballBannerViewObject_Android _banner;
    private bool _isDisp = false;	//バナー表示フラグ
	private bool _isLoadEnd = false;	//バナーロード終了フラグ

    public void Init()
    {
        _banner = new GameObject("EballBannerViewObject").AddComponent<EballBannerViewObject_Android>();

        // Both "0" and "1" set _isLoadEnd, so IsLoadEnd reports that loading stopped, not that it
        // succeeded; any other message is only logged.
        _banner.Init((msg) =>
        {
            if (msg.Equals("0"))
            {
                DebugLogger.Log("EballBannerDidFailReceiveAd");
				_isLoadEnd = true;
            }
            else if (msg.Equals("1"))
            {
                DebugLogger.Log("EballBannereDidFinishLoad");
				_isLoadEnd = true;
            }
            else
            {
                DebugLogger.Log("EballBannerDidReceiveAd");
            }	
        },
              EballBannerPosition.top,	//バナーの位置
              "DEFAULT");							//指定のBannerIdがあればそれを指定、なければ、NULLまたは空文字指定

        _banner.Load();
        _banner.IsAdjustAdSize(true);

        _isDisp = true;
    }

    public void SetVisible()
    {
        if( _isDisp ){
            _banner.SetVisibility(true);
        }else{
            _banner.SetVisibility(false);
        }
    }

	//バナーロード終了フラグ取得
	public bool IsLoadEnd()
	{
		return _isLoadEnd;
	}

    /// <summary>
    /// Unity calls OnDestroy, not this name, so the owner must call it itself.
    /// </summary>
    public void OnDestory()
    {
        _banner.SetVisibility(false);
        _banner.Destroy();
    }

    /// <summary>
    /// The if (_banner) tests use Unity's object check, so pause and resume arriving before Init
    /// are ignored.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        //アプリケーションの一時停止：中断・再開をハンドリングする
        if (pauseStatus)
        {
            //中断されました

            if (_banner){
                Debug.Log("applicationWillResignActive or onPause");
                _banner.AdcOnPause();
            }
        
        }
        else
        {
            //再開されました

            if (_banner){
                Debug.Log("applicationDidBecomeActive or onResume");            
                _banner.AdcOnResume();
            }
        }
    }
}
