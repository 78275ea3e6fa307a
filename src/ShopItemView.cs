/*
 * Runs the shop's item grid: it turns ShopManage's shop records into tiles, starts store or ingot
 * purchases when a tile is tapped, and keeps each tile's enabled state in step with the player's
 * ingot balance and boost flag. startup has to run its steps in order, because loadData creates
 * _shopItemList, setData builds _shopItemObjList from it, and the free-gold tile is appended
 * afterwards. A store purchase keeps the chosen item and button in _nowShopItemData and
 * nowShopItemButton, which exeProcessPurchase later reads to confirm the purchase and re-enable
 * the button. Ingot purchases go through a confirm dialog and a server request, then call
 * UpdateActiveShopItemListFromIngot to refresh the grid.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections;
using System.Collections.Generic;

public class ShopItemView : UI.ViewController
{
	[SerializeField]
	private ShopManage _shopMgr;
	
	[SerializeField]
	private ShopNavigationViewController _navigationView;

	private Button _freeGoldGetButton;
	
	public string purchaseLimitMessage = string.Empty;
	[SerializeField]
	private Text _purchaseLimitMessageLabel;
	
	[SerializeField]
	private Button _shikinkessaihouButton;
	
	[SerializeField]
	private Button _tokuteisyoutorihikihouButton;
	
	/// <summary>
	/// Holds only the tiles built by setData; the free-gold tile is added to _shopItemList but not
	/// here, so the update methods never rebuild it.
	/// </summary>
	private List<GameObject> _shopItemObjList;
	
	private List<ShopItemData> _shopItemList;
	
	/// <summary>
	/// nowShopItemButton and _nowShopItemData belong to the store purchase in progress and are
	/// overwritten by each new one.
	/// </summary>
	public Button nowShopItemButton;
	private ShopItemData _nowShopItemData;
	
	public Button FreeGoldGetButton
	{
		get{ return _freeGoldGetButton; }
	}
		
	public void startup()
	{
		loadData();
		setData();
		setFreeGoldButton();
		setPurchaseLimitMessageLabel();
		setShikinkessaihouButton();
		setTokuteisyoutorihikihouButton();
	}
	
	private void loadData()
	{
		// ショップデータ.
		_shopItemList = new List<ShopItemData>();

        // Each record's image is looked up by key: an imgId of 3 reads shop_ui_icon_gold_pay3 from
        // LoadSpriteList.
        foreach (var record in _shopMgr.ShopData.ShopDataList.Values)
        {
			ShopItemData shopItemData = new ShopItemData();
			shopItemData.windowCell = _shopMgr.WindowCell;
			shopItemData.windowPrice = _shopMgr.WindowPrice;
			shopItemData.goldIcon = _shopMgr.LoadSpriteList["shop_ui_icon_coin"] as Sprite;
			shopItemData.goldImage = _shopMgr.LoadSpriteList["shop_ui_icon_gold_pay" + record.imgId] as Sprite;
			shopItemData.ingotIcon = _shopMgr.LoadSpriteList["shop_ui_icon_ingot"] as Sprite;

			shopItemData.productManId = record.productManId;
			shopItemData.title = record.title;
			shopItemData.priceString = record.priceString;
			shopItemData.price = record.price;
			shopItemData.ingot = record.ingot;
			shopItemData.gold = Common.getValueCommaStr(record.gold);
			shopItemData.productId = record.productId;
			shopItemData.storeProductId = record.storeProductId;
			// Only a canPurchase of exactly 1 counts as purchasable.
			shopItemData.canPurchase = (record.canPurchase == 1) ? true : false;

			_shopItemList.Add(shopItemData);
        }
	}
	
	private void setData()
	{
		// The ShopItemView found on this object is handed to every cell so their rebuilt click
		// handlers call back into OnPressBuyButton.
		ShopItemView shopItemView = this.gameObject.GetComponent<ShopItemView>();
		
		// ショップアイテム.
		_shopItemObjList = new List<GameObject>();
		int count = _shopItemList.Count;
		for (int no = 0; no < count; no++)
		{
			ShopItemData shopItemData = _shopItemList[no];
		
			// Two columns, 160 units apart per row: no 0 sits at (-99, 150), no 1 at (99, 150), no
			// 2 at (-99, -10) and no 3 at (99, -10).
			Vector3 localPosition = new Vector3((no % 2) == 0 ? -99 : 99, 150 - ((no / 2) * 160), 0);
		
			// ShopItemCell
			GameObject shopItemObj = Instantiate(Resources.Load("Prefabs/ShopItemCell")) as GameObject;
			shopItemObj.transform.SetParent(gameObject.transform);
			shopItemObj.transform.localScale = Vector3.one;
			shopItemObj.transform.localPosition = localPosition;
		
			shopItemObj.GetComponent<ShopItemCell>().createCellPay(shopItemView, shopItemData);
			
            // 課金アイテム用のボタンを作成
			Button shopItemButton=shopItemObj.GetComponent<Button>();
			// This handler survives only on store tiles; ingot-use tiles are rebuilt by the
			// UpdateActiveShopItemListFromIngot call below, which removes it and binds a new one
			// if the tile is enabled.
			if(shopItemData.canPurchase)
			{
				shopItemButton.onClick.AddListener(
				() =>{
					OnPressBuyButton(shopItemData, shopItemButton);
				});
			}
			else
			{
				// Button Disabled.
				shopItemButton.interactable = false;
			}
			
			_shopItemObjList.Add(shopItemObj);
		}
		
		// インゴット消費によるアクティブ化機能がある場合、この呼び出しでリロードを行う
		UpdateActiveShopItemListFromIngot(_shopMgr.UserData.getIngotSum(), _shopMgr.IsBoost);
	}

	/// <summary>
	/// Parses pipe-separated productManId,flag pairs: 101,1|102,0 enables product 101 and disables
	/// 102. Only store products change; ingot-use tiles keep what UpdateActiveShopItemListFromIngot
	/// set. int.Parse throws on non-numeric parts, a pair without a comma throws on
	/// productAndActive[1], and a repeated productManId makes Dictionary.Add throw.
	/// </summary>
	public void updateActiveShopItemList(string canPurchaseFlags)
	{
		int count = _shopItemObjList.Count;

		Dictionary<int, int> productAndActiveTable = new Dictionary<int, int>();

			string[] productAndActiveArray = canPurchaseFlags.Split(new char[]{'|'});
			for(int i = 0; i < productAndActiveArray.Length; i++)
			{
				string[] productAndActive = productAndActiveArray[i].Split(new char[]{','});
				int productManId = int.Parse(productAndActive[0]);
				int isActive = int.Parse(productAndActive[1]);
				productAndActiveTable.Add(productManId, isActive);
				
				for(int j = 0; j < count; j++)
				{
					ShopItemCell cellPay = _shopItemObjList[j].GetComponent<ShopItemCell>();
					if(productManId == cellPay.ItemData.productManId)
					{
						if(cellPay.ItemData.IsStoreProduct())
						{
							cellPay.setActiveCellPay(isActive == 1);
						}
					}
				}
			}
	}
	
	// フリーゴールド.
	private void setFreeGoldButton()
	{
		// Shown only when ShopManage reports free gold is available; position 5 puts the tile in
		// the right column of the third row, at (99, -170), and picks the sprite
		// shop_ui_icon_gold_free1.
		if (_shopMgr.IsFreeGoldGet == true)
		{
			int position = 5;
			Vector3 localPosition = new Vector3((position % 2) == 0 ? -99 : 99, 150  - ((position / 2) * 160), 0);
			
			ShopItemData shopItemData = new ShopItemData();
			shopItemData.windowCell = _shopMgr.WindowCell;
			shopItemData.windowPrice = _shopMgr.WindowPrice;
			shopItemData.goldIcon = _shopMgr.LoadSpriteList["shop_ui_icon_coin"] as Sprite;
			shopItemData.goldImage = _shopMgr.LoadSpriteList["shop_ui_icon_gold_free" + (position - 4)] as Sprite;
			
			shopItemData.productManId = -1;
			shopItemData.title = _shopMgr.TextData.getTextData("SHOP_BUTTON_FREE_GOLD_GET");
			shopItemData.priceString = _shopMgr.TextData.getTextData("SHOP_BUTTON_FREE_GOLD_WATCH");
			shopItemData.price = 0;
			shopItemData.gold = string.Empty;
			shopItemData.productId = string.Empty;
			shopItemData.storeProductId = string.Empty;
			
			_shopItemList.Add(shopItemData);
			
			// ShopItemCell
			GameObject shopItemObj = Instantiate(Resources.Load("Prefabs/ShopItemCell")) as GameObject;
			shopItemObj.transform.SetParent(gameObject.transform);
			shopItemObj.transform.localScale = Vector3.one;
			shopItemObj.transform.localPosition = localPosition;
			
			shopItemObj.GetComponent<ShopItemCell>().createCellFree(shopItemData);

			// Exposed through FreeGoldGetButton; nothing in this class sets it back to
			// interactable after the tap below.
			_freeGoldGetButton = shopItemObj.GetComponent<Button>();
			_freeGoldGetButton.onClick.AddListener(
			() =>{
				// ローディング画面の表示とTapjoyが成功した時に解除をするGameMgrのEndLoadingPanelを呼び出し
				_shopMgr.startLoadingPanel();

				AdvertiseTapjoy advertiseTapjoy = AdvertiseTapjoy.GetInstance();
				ShopTapjoyDelegate advertiseTapjoyOnScene = new ShopTapjoyDelegate();

				// 連続で実行されないようにボタンを非活性化する
				_freeGoldGetButton.interactable = false;
				// Init receives the manager before the delegate is registered, so the delegate is
				// ready before CreatePlacement is called.
				advertiseTapjoyOnScene.Init(_shopMgr);
				advertiseTapjoy.SetSceneDelegate(advertiseTapjoyOnScene);
				advertiseTapjoy.CreatePlacement(AdvertiseTapjoy.PLACEMENT_TYPE.SHOP_CANCEL);

				// ゴールド動画視聴後にインセンティブが実行されたかを判定するため、この時点でコルーチンを実行しローディング画面の切り忘れを防ぐ
				// タイムアウトのみは通常よりも余裕をもたせたいので30秒
				StartCoroutine(GameLib.GameMgr.GetInstance().EndLoadingPanel(30f, false));
			});
		}
	}
	
	/// <summary>
	/// A null argument keeps the last message; a non-null one also replaces the public
	/// purchaseLimitMessage, so later calls without an argument show it again. startup passes
	/// nothing, showing whatever the field already holds.
	/// </summary>
	public void setPurchaseLimitMessageLabel(string messageStr = null)
	{
		if(messageStr != null)
		{
			purchaseLimitMessage = messageStr;
		}
		_purchaseLimitMessageLabel.font = Common.DEFAULT_FONT;
		_purchaseLimitMessageLabel.fontSize = 18;
		UITextFactory.setTextUI(_purchaseLimitMessageLabel.gameObject, purchaseLimitMessage);
	}
	
	public void setShikinkessaihouButton()
	{
		UITextFactory.setTextUI(Common.getChildGameObject(_shikinkessaihouButton.gameObject, "LabelShikinkessaihou"), _shopMgr.TextData.getTextData("SHOP_BUTTON_SHIKINKESSAIHOU"));
		_shikinkessaihouButton.onClick.AddListener(
		() => {
			SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(AudioSeType.UI, AudioSeType.BUTTON_NO);
			// Opens a page built from Common.RequestWebDomain plus a fixed path;
			// setTokuteisyoutorihikihouButton below follows the same pattern.
			Application.OpenURL(Common.RequestWebDomain + "info/shikinkessaihou");
		});
	}

	public void setTokuteisyoutorihikihouButton()
	{
		UITextFactory.setTextUI(Common.getChildGameObject(_tokuteisyoutorihikihouButton.gameObject, "LabelTokuteisyoutorihikihou"), _shopMgr.TextData.getTextData("SHOP_BUTTON_TOKUTEISYOUTORIHIKIHOU"));
		_tokuteisyoutorihikihouButton.onClick.AddListener(
		() => {
			SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(AudioSeType.UI, AudioSeType.BUTTON_NO);
			Application.OpenURL(Common.RequestWebDomain + "info/tokuteisyoutorihikihou");
		});
	}
	
    /// <summary>
    /// 課金アイテムが押された時の処理。
    /// </summary>
    public void OnPressBuyButton(ShopItemData shopItemData, Button shopItemButton)
    {
		// 簡易判定で【ストア購入】と【インゴット消費】を切り替える
		GameLib.GameMgr gameMgr = GameLib.GameMgr.GetInstance();
		// Store and ingot purchases both stop here without feedback when GameMgr has no Purchaser.
		if(gameMgr.Purchaser == null)
		{
			return;
		}

		if(shopItemData.IsStoreProduct())
		{
			// ストア(iPhone, Android)で購入を行う
			BuyStoreProduct(shopItemData, shopItemButton);
		}
		else
		{
			// インゴットで購入を行う場合
			UseIngot(shopItemData, shopItemButton);
		}
	}

	/// <summary>
	/// ストアで購入を行う場合の処理です
	/// </summary>
	/// <param name="shopItemData">購入対象</param>
	/// <param name="shopItemButton">購入対象のボタン</param>
	private void BuyStoreProduct(ShopItemData shopItemData, Button shopItemButton)
	{
		// When the held ingot is at or above MAX_INGOT only a notice is shown, no purchase starts
		// and the button stays enabled.
		if(_shopMgr.UserData.Ingot >= GameLib.Def.MAX_INGOT)
		{
			// 所持上限を超えるため購入させない
			Singleton<SceneAlertManager>.GetInstance().show(string.Empty, _shopMgr.TextData.getTextData("SHOP_LABEL_GOLD_LIMIT_OVER"),
					null, _shopMgr.TextData.getTextData("SHOP_BUTTON_GOLD_LIMIT_OVER_OK"),
				null,
				() =>
				{
					// OK button
				},
				null, false, _shopMgr.mainCamera);
		}
		else
		{
			// CallbackProcessPurchase reads these fields and is the place that re-enables the
			// button.
			_nowShopItemData = shopItemData;
			nowShopItemButton = shopItemButton;
			// 購入が終わるまでボタンを非活性化する
			nowShopItemButton.interactable = false;
			GameLib.GameMgr gameMgr = GameLib.GameMgr.GetInstance();
			gameMgr.Purchaser.BuyProductID(_nowShopItemData.productId);
		}
	}
    
	/// <summary>
	/// StoreKit onPurcase決済終了で呼ばれるです。
	/// </summary>
	public void exeProcessPurchase(PurchaseEventArgs e)
	{

		StartCoroutine(CallbackProcessPurchase(e));
	}

    /// <summary>
    /// 決済終了後の処理.
    /// </summary>
    public IEnumerator CallbackProcessPurchase(PurchaseEventArgs e)
    {
		// ConfirmPendingPurchase runs only after ShopManage.OnPurchase has finished granting the
		// item.
		yield return StartCoroutine(_shopMgr.OnPurchase(e));
		GameLib.GameMgr gameMgr = GameLib.GameMgr.GetInstance();

		// The product is looked up from the item stored by BuyStoreProduct, not from the event
		// arguments.
		Product product = gameMgr.Purchaser.GetProduct(_nowShopItemData.productId);
		// アプリ内決済でアイテムが付与が終了したので、残ったフラグなどの処理を行う
		gameMgr.Purchaser.ConfirmPendingPurchase(product);
		AdvertiseTapjoy.GetInstance().TrackPurchase(
			product.definition.id, (int)product.metadata.localizedPrice);
		Advertise.PartyTrackPaymentObserve(product.metadata.localizedTitle, 1,
			(int)product.metadata.localizedPrice, 0);

		TapjoyTrackEvent.storePurchaseProductId(product.definition.id); 
		
		if( _shopMgr.ShopData.purchaseNum == 1 ){
			// 初回入金
			TapjoyTrackEvent.storePurchaseFirst();
		}

		// 購入終了後は正常に終了したので残ったキーを削除しておく
		PlayerPrefs.DeleteKey("PURCHASE_RECEIPT");

		PlayerPrefs.DeleteKey("PURCHASE_PRODUCT_ID");
		PlayerPrefs.DeleteKey("PURCHASE_STORE_PRODUCT_ID");
		// Save commits the three key deletions at once instead of waiting for an automatic save.
		PlayerPrefs.Save();

		// ダイアログが終わったのでボタンを復活させる
		nowShopItemButton.interactable = true;
    }

	/// <summary>
	/// インゴットを消費して購入を行う場合の処理です
	/// </summary>
	/// <param name="shopItemData">購入対象</param>
	/// <param name="shopItemButton">購入対象のボタン</param>
	private void UseIngot(ShopItemData shopItemData, Button shopItemButton)
	{
		// The request coroutine is created before the dialog but only runs if OK is pressed;
		// cancel leaves everything unchanged. An id matching neither case leaves the texts empty
		// and requestCol null.
		int ingotUseId = shopItemData.GetIngotUseId();
		string messageStr = string.Empty;
		string cancelButtonLabel = string.Empty;
		string okButtonLabel = string.Empty;
		System.Collections.IEnumerator requestCol = null;

		// INGOT_USE_ID_GOLD1 and INGOT_USE_ID_GOLD2 share one path and each passes its own id to
		// the server request.
		switch(ingotUseId)
		{
		case GameLib.Def.INGOT_USE_ID_GOLD1:
		case GameLib.Def.INGOT_USE_ID_GOLD2:
			DebugLogger.Log("ゴールド交換");
			messageStr = _shopMgr.TextData.getTextData("SHOP_LABEL_USE_INGOT_BUY_GOLD");
			cancelButtonLabel = _shopMgr.TextData.getTextData("SHOP_BUTTON_USE_INGOT_BUY_GOLD_CANCEL");
			okButtonLabel = _shopMgr.TextData.getTextData("SHOP_BUTTON_USE_INGOT_BUY_GOLD_OK");
			requestCol = RequestIngotUseGold(ingotUseId);
			break;
		case GameLib.Def.INGOT_USE_ID_BOOST:
			DebugLogger.Log("ブースト効果");
			messageStr = _shopMgr.TextData.getTextData("SHOP_LABEL_USE_INGOT_BUY_BOOST");
			cancelButtonLabel = _shopMgr.TextData.getTextData("SHOP_BUTTON_USE_INGOT_BUY_BOOST_CANCEL");
			okButtonLabel = _shopMgr.TextData.getTextData("SHOP_BUTTON_USE_INGOT_BUY_BOOST_OK");
			requestCol = RequestIngotUseBoost(ingotUseId);
			break;
		}
		
		Singleton<SceneAlertManager>.GetInstance().show(string.Empty, messageStr,
				cancelButtonLabel, okButtonLabel,
			() =>
			{
				// Cancel button
			},
			() =>
			{
				// OK button
				StartCoroutine(requestCol);
			},
			null, false, _shopMgr.mainCamera);
	}

	/// <summary>
	/// ゴールド交換リクエスト
	/// </summary>
	/// <param name="ingotUseId">インゴット消費対象ＩＤ</param>
	/// <returns>コルーチン</returns>
	private IEnumerator RequestIngotUseGold(int ingotUseId)
	{
		IngotUseGoldApi ingotUseGoldApi = new IngotUseGoldApi();
		ingotUseGoldApi.Startup();
		ingotUseGoldApi.Request = new IngotUseGoldApi.IngotUseGoldRequest();
		ingotUseGoldApi.Request.ingotUseId = ingotUseId;
		StartCoroutine(ingotUseGoldApi.RequestStart());
		// Polls once per frame until the API reports the HTTP exchange complete; the response is
		// read only after that.
		while(ingotUseGoldApi.IsHttpCmp == false )
		{
			yield return null;
		}
		// インゴットとゴールドを減らす処理
		_shopMgr.updateIngotAndGoldControlData(ingotUseGoldApi.Response.freeIngot, ingotUseGoldApi.Response.ingot, ingotUseGoldApi.Response.gold);
		// getIngotSum is read after the update, so tiles are re-evaluated against the new balance.
		UpdateActiveShopItemListFromIngot(_shopMgr.UserData.getIngotSum(), _shopMgr.IsBoost);
	}

	/// <summary>
	/// ブースト購入リクエスト
	/// </summary>
	/// <param name="ingotUseId">インゴット消費対象ＩＤ</param>
	/// <returns>コルーチン</returns>
	private IEnumerator RequestIngotUseBoost(int ingotUseId)
	{
		IngotUseBoostApi ingotUseBoostApi = new IngotUseBoostApi();
		ingotUseBoostApi.Startup();
		ingotUseBoostApi.Request = new IngotUseBoostApi.IngotUseBoostRequest();
		ingotUseBoostApi.Request.ingotUseId = ingotUseId;
		StartCoroutine(ingotUseBoostApi.RequestStart());
		while(ingotUseBoostApi.IsHttpCmp == false )
		{
			yield return null;
		}
		// インゴットを減らす処理
		_shopMgr.updateIngotControlData(ingotUseBoostApi.Response.freeIngot, ingotUseBoostApi.Response.ingot);
		// ブーストフラグを有効に
		_shopMgr.IsBoost = 1;
		// Here the balance passed on is the response's freeIngot plus ingot; IsBoost is already 1,
		// so the boost tile ends up disabled.
		UpdateActiveShopItemListFromIngot(ingotUseBoostApi.Response.freeIngot + ingotUseBoostApi.Response.ingot, _shopMgr.IsBoost);
	}

	/// <summary>
	/// 持っているインゴットから、選択が可能なものを表示する
	/// </summary>
	/// <param name="ingot">Ingot number</param>
	public void UpdateActiveShopItemListFromIngot(long ingot, int isBoost)
	{
		// Store tiles are skipped. An ingot-use tile is enabled when its ingot cost is at most the
		// balance and it is not the boost while boost is active. Example: cost 100 with balance 80
		// disables it; cost 50 with balance 80 enables it unless it is the boost and isBoost is
		// nonzero.
		int count = _shopItemObjList.Count;
		for(int i = 0; i < count; i++)
		{
			ShopItemCell cellPay = _shopItemObjList[i].GetComponent<ShopItemCell>();
			if (false == cellPay.ItemData.IsIngotUseProduct())
			{
				continue;
			}
			bool enable = true;
			if( cellPay.ItemData.ingot > ingot )
			{
				enable = false;
			}
			// 使用するインゴットのＩＤがブーストの場合、すでにブーストフラグが有効になっているのならば、活性化処理を強制的にFalseにする
			if((isBoost != 0 && cellPay.ItemData.GetIngotUseId() == GameLib.Def.INGOT_USE_ID_BOOST) == true)
			{
				enable = false;
			}
			
			// setActiveCellPay rebuilds every ingot-use tile on each call, even when its state did
			// not change.
			cellPay.setActiveCellPay(enable);
		}
	}
}
