/*
 * Turns Tapjoy placement events into shop UI updates. Init must hand in the ShopManage first;
 * until then every handler only logs. The free gold button becomes interactable again when a
 * request finds no content, a request fails, the content is dismissed, or ShowContents does not
 * start playback. Failure and dismissal also end the loading panel.
 */
using TapjoyUnity;
using UnityEngine;

public class ShopTapjoyDelegate : AdvertiseTapjoy.AdvertiseTapjoySceneDelegate {

	private ShopManage _shopMgr;

	public void Init(ShopManage shopMgr) {
		_shopMgr = shopMgr;
	}

	public override void HandlePlacementRequestSuccess (TJPlacement placement)
	{
		DebugLogger.Log("ShopTapjoyDelegate : HandlePlacementRequestSuccess : " + placement.GetName());

		if (placement.IsContentAvailable()) {
			DebugLogger.Log(" +*+*+*+*+ HandlePlacementRequestSuccess IsContentAvailable +*+*+*+");
		} else {
			// ここに切り替えボタンを有効化する処理の移転
			if (_shopMgr != null)
			{
				_shopMgr.ShopItemView.FreeGoldGetButton.interactable = true;
			}
		}
	}

	public override void HandlePlacementRequestFailure (TJPlacement placement, string error)
	{
		DebugLogger.Log("ShopTapjoyDelegate : HandlePlacementRequestFailure : " + placement.GetName());

		if (_shopMgr != null)
		{
			_shopMgr.ShopItemView.FreeGoldGetButton.interactable = true;
			_shopMgr.endLoadingPanel();
		}
	}

	public override void HandlePlacementContentDismiss (TJPlacement placement)
	{
		DebugLogger.Log("ShopTapjoyDelegate : HandlePlacementContentDismiss : " + placement.GetName());

		if (_shopMgr != null)
		{
			_shopMgr.ShopItemView.FreeGoldGetButton.interactable = true;
			_shopMgr.endLoadingPanel();
		}
	}

	public override void HandlePlacementContentReady (TJPlacement placement)
	{
		DebugLogger.Log("ShopTapjoyDelegate : HandlePlacementContentReady : " + placement.GetName());

		// ゲームからコンテンツ再生を可能にする 制御をゲームに移す
		bool isPlay = AdvertiseTapjoy.GetInstance().ShowContents();

		// Content is shown as soon as it is ready; only a false result re-enables the button here.
		if (false == isPlay)
		{
			if (_shopMgr != null)
			{
				// ここに切り替えボタンを有効化する処理の移転
				_shopMgr.ShopItemView.FreeGoldGetButton.interactable = true;
			}
		}
	}
}
