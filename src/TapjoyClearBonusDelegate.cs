/*
 * Scene delegate for the clear-bonus video ad: it records whether the placement request finished,
 * whether content was available and ready, and whether the video played to the end, exposing the
 * first three through getters for polling. Failure, content ready, video completion and dismissal
 * each close the loading panel if one is open. On dismissal it hands control back to the
 * ClearBonusManage given to Init, choosing the finish action or the skip action by the video flag.
 */
using UnityEngine;
using TapjoyUnity;
using GameLib;

/// <summary>
/// Tapjoyのデリゲート
/// </summary>
public class TapjoyClearBonusDelegate : AdvertiseTapjoy.AdvertiseTapjoySceneDelegate
{
	ClearBonusManage _clearBonusManage;
	bool _isVideoComplete = false;
	bool _isRequestEnd = false;
	bool _isContentAvailable = false;
	bool _isContentReady = false;

	#region main call---------------------

    /**
     * 初期化
     */
	public void Init (ClearBonusManage clearBonusManage)
	{
		_clearBonusManage = clearBonusManage;
	}
	#endregion

	#region usage method------------------
    /**
     * コンテンツ取得リクエストしたか
     */
	public bool IsRequestEnd()
	{
		return _isRequestEnd;
	}

    /**
     * コンテンツ取得可能か
     */
	public bool IsContentAvailable()
	{
		return _isContentAvailable;
	}

    /**
     * コンテンツの準備が終わったか
     */
	public bool IsContentReady()
	{
		return _isContentReady;
	}
	#endregion

	#region Placement (Direct Play) ----------------
    /**
     * Placementのリクエストが成功した
     */
	public override void HandlePlacementRequestSuccess (TJPlacement placement)
	{
        DebugLogger.Log("TapjoyClearBonusDelegate : HandlePlacementRequestSuccess : " + placement.GetName());
		_isRequestEnd = true;

		// Availability is read once at request success; on failure it stays false, so IsRequestEnd
		// true with IsContentAvailable false means nothing can be shown.
		_isContentAvailable = placement.IsContentAvailable();
	}

    /**
     * Placementのリクエストに失敗した
     */
	public override void HandlePlacementRequestFailure (TJPlacement placement, string error)
	{
		EndLoadingPanel();
		// Set on failure too, so IsRequestEnd marks the end of the request, not its success.
		_isRequestEnd = true;
	}

    /**
     * Placementのコンテンツの準備が終わった
     */
	public override void HandlePlacementContentReady (TJPlacement placement)
	{
		EndLoadingPanel();
		_isContentReady = true;
	}

    /**
     * Placementのコンテンツ表示が終了した
     */
	public override void HandlePlacementContentDismiss (TJPlacement placement)
	{
		EndLoadingPanel();
		// The reward runs on dismissal only after a completed video; closing the ad early goes on
		// without it. The flag is never reset, so this delegate instance must not be reused.
		if(_isVideoComplete && _clearBonusManage != null)
			_clearBonusManage.exeFinishAdsAction();
		else if(_clearBonusManage != null)
			_clearBonusManage.skipAdsAction();
	}

	#endregion

	#region Video ----------------------------------
    /**
     * 動画の視聴
     */
	public override void HandleVideoComplete ()
	{
		EndLoadingPanel();
		_isVideoComplete = true;
	}
	#endregion

	#region other ------------------------------
	/// <summary>
	/// Ends the panel only when one is showing, so several events in a row can each call this
	/// without extra checks.
	/// </summary>
	private void EndLoadingPanel()
	{
		GameMgr gameMgr = GameMgr.GetInstance();
		if(gameMgr.IsLoadingPanel())
		{
			gameMgr.EndLoadingPanel(false);
		}
	}
	#endregion
}
