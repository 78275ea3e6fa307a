/*
 * Same pattern as the banner view but for a rectangle ad in the middle of the screen: Init
 * creates, loads and size-adjusts one static rectangle object. The load callback is an empty
 * delegate, so IsLoadEnd turns true as soon as Init returns rather than when loading ends.
 * SetVisible and OnDestory use the rectangle without a null check, so Init must run first.
 */
using UnityEngine;

/// <summary>
/// レクタングル広告の表示管理
/// </summary>
/// 
public class EballRectangleViewCustom : MonoBehaviour
{
	private static EballRectangleViewObject_Android _rectangle;
	private bool _isDisp = false;	//バナー表示フラグ
	private bool _isLoadEnd = false;	//バナーロード終了フラグ

    public void Init()
    {
		_rectangle = new GameObject("EballRectangleViewObject").AddComponent<EballRectangleViewObject_Android>();

        System.Action<string> ignoreLoadResult = delegate(string m){ };//空デリゲード
		_rectangle.Init(ignoreLoadResult,
              EballRectanglePosition.middle,	//レクタングルの位置
              "DEFAULT");							//指定のBannerIdがあればそれを指定、なければ、NULLまたは空文字指定

		_rectangle.Load();
		_rectangle.IsAdjustAdSize(true);

		_isDisp = true;
		_isLoadEnd = true;
    }
    
    public void SetVisible()
    {
        if( _isDisp ){
			_rectangle.SetVisibility(true);
        }else{
			_rectangle.SetVisibility(false);
        }
    }

	//レクタングルロード終了フラグ取得
	public bool IsLoadEnd()
	{
		return _isLoadEnd;
	}
    
    public void OnDestory()
    {
		_rectangle.SetVisibility(false);
		_rectangle.Destroy();
    }
    
    /// <summary>
    /// The if (_rectangle) tests use Unity's object check, so pause and resume arriving before Init
    /// are ignored.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        //アプリケーションの一時停止：中断・再開をハンドリングする
        if (pauseStatus)
        {
            //中断されました
            
			if (_rectangle){
                Debug.Log("applicationWillResignActive or onPause");
				_rectangle.AdcOnPause();
			}
            
        }
        else
        {
            //再開されました
            
			if (_rectangle){
                Debug.Log("applicationDidBecomeActive or onResume");
				_rectangle.AdcOnResume();
			}
        }
    }
}
