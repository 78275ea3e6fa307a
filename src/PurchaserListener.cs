/*
 * Wraps Unity IAP for the app. The app first registers products, a Google public key, a payload
 * and callbacks, then calls InitializeIAP, which builds the purchasing configuration and hands
 * this object to UnityPurchasing as its store listener. Once OnInitialized stores the controller
 * and extension provider, BuyProductID, RestorePurchases and GetProduct can use them. Each known
 * purchase reaches ProcessPurchase, which saves its receipt in PlayerPrefs and forwards it to the
 * purchase callback, leaving the transaction pending until ConfirmPendingPurchase is called.
 * Failed purchases and restore requests make the shop's current item button pressable again.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// 通貨購入
/// </summary>
public class PurchaserListener : IStoreListener
{
	private IStoreController _storeController;
	private IExtensionProvider _storeExtensionProvider;

	/// <summary>
	/// Read by InitializeIAP to register products with the store, and by ProcessPurchase at call
	/// time to decide whether a purchased ID is known.
	/// </summary>
	private List<ProductData> _productDataList = new List<ProductData>();
	string _googlePublicKey = string.Empty;
	/// <summary>
	/// Sent with every InitiatePurchase call and replaced only through SetPayload.
	/// </summary>
	string _payload = string.Empty;

	public delegate void CallbackProcessPurchase(PurchaseEventArgs e);
	/// <summary>
	/// Receiver for each known purchase. When it is null, ProcessPurchase discards the saved
	/// receipt and completes the transaction instead of leaving it pending.
	/// </summary>
	CallbackProcessPurchase _callbackProcessPurchase = null;

	Action<IStoreController, IExtensionProvider> _callbackOnInitialized = null;

	public ShopManage shopMgr;

	public PurchaserListener()
	{

	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void InitializeIAP()
	{
		// Purchase
		DebugLogger.Log ("##########Purchase Start##########");

		// Already set
		if (IsInitialized())
		{
			// The early return makes repeat calls harmless once OnInitialized has run. The
			// references are set only in that callback, so a second call made while initialization
			// is still under way gets past this check.
			return;
		}

		//Create purchasing module
		var module = StandardPurchasingModule.Instance();

		//Create builder
		var builder = ConfigurationBuilder.Instance( module );

		// Google Public Key
		builder.Configure<IGooglePlayConfiguration>().SetPublicKey( _googlePublicKey );

		// Entry of product ID
		foreach ( ProductData productData in _productDataList )
		{
			//Add products you wish to purchase and their cataloged IDs per store
			builder.AddProduct( productData.ProductId, productData.ProductType, productData.StoreProductIds );
		}

		// Initializing in Unity Purchasing
		UnityPurchasing.Initialize( this, builder );

		// Initialization is asynchronous. Its result arrives later through OnInitialized or
		// OnInitializeFailed.
		return;
	}

	/// <summary>
	/// 課金成功、失敗などが来るシステムの初期化が終了しているか
	/// </summary>
	bool IsInitialized( )
	{
		//Only say we are initialized if both the Purchasing references are set.
		return (_storeController != null) && (_storeExtensionProvider != null);
	}

	/// <summary>
	/// 通貨購入
	/// </summary>
	public void BuyProductID(string productId)
	{
		DebugLogger.Log ("##########BuyProductID##########");
		// Any exception from the lookup or the purchase start is logged and swallowed, so the
		// caller gets no failure signal from this method.
		try
		{
			// Already set
			if ( IsInitialized() )
			{
				// 側のアイテムを検索する
				Product product = _storeController.products.WithID( productId );

				// 見つかって、かつ購入可能ならば購入する
				if ( product != null && product.availableToPurchase )
				{
					// The outcome arrives later through ProcessPurchase or OnPurchaseFailed, not
					// as a return value here.
					Debug.Log ( string.Format( "Purchasing product asychronously: '{0}'", product.definition.id ) );

					// 非同期に購入開始する
					// 通常は、成功, 失敗, 保留の3つの結果になります。
					_storeController.InitiatePurchase( product, _payload );
				}
				else
				{
					// A product unknown to the controller, or not available for purchase, ends
					// here with only a log message.
					Debug.Log( "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase" );
				}
			}
			else
			{
				// 設定されていない
				DebugLogger.Log( "BuyProductID FAIL. Not initialized." );
			}
		}
		catch ( Exception e )
		{
			Debug.Log( "BuyProductID: FAIL. Exception during purchase. " + e );
		}
	}

	/// <summary>
	/// 復元
	/// </summary>
	public void RestorePurchases()
	{
		DebugLogger.Log ("##########RestorePurchases##########");

		// Already set
		if (IsInitialized() == false)
		{
			DebugLogger.Log ("RestorePurchases FAIL. Not initialized.");
			// Returning here skips the button re-enable at the end of the method.
			return;
		}
		
		// iOS デバイスを使用している場合は、
		// Apple StoreKit’s restore メソッドを Xcode プロジェクトでレシートを復元します。
		if ( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			// The check above guarantees the extension provider from OnInitialized is set before
			// GetExtension is used on it.
			DebugLogger.Log( "RestorePurchases started ..." );

			// iOS への Fetch
			var apple = _storeExtensionProvider.GetExtension<IAppleExtensions>();

			// アプリがインストールしたアカウントに関連アプリ内課金を復元するには
			// (インストールされていないアプリ内課金は復元しない、
			// 経由で v1 アプリから StoreKit をアップグレードするユーザーなど）
			// ご希望の時刻に復元の購入を初期化します。
			// このコール成功と失敗ハンドラが渡されます。
			// iOS 上で常に呼び出されます。全くコールバックしないプラットフォームもあります。
			apple.RestoreTransactions( ( result ) => {
				// リストアされたトランザクションごとに ProcessPurchase が呼ばれている
				// 無い場合は、ユーザーはリストアするアイテムがない
				DebugLogger.Log( "RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore." );
			} );
		}
		else
		{
			// Unity IAP の全ての実装で必要ではない、
			// システムはアプリの起動時に、ユーザーのアップルIDにレシートをポストする
			DebugLogger.Log( "RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform );
		}

		//押せるようにしてやる
		if(shopMgr != null)
		{
			// Runs right after the restore request on every platform. It does not wait for the
			// restore to finish, because RestoreTransactions reports its result only later through
			// the lambda.
			shopMgr.ShopItemView.nowShopItemButton.interactable = true;
		}
	}


	/////////////////////////////////////////////////////////////////////////////
	//
	// 以下のメソッドは Unity IAP のコールバックにより呼ばれます
	//
	/////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// 課金システムの初期化
	/// </summary>
	public void OnInitialized( IStoreController controller, IExtensionProvider extensions )
	{
		DebugLogger.Log ("##########OnInitialized##########");
		// Purchasing has succeeded initializing. Collect our Purchasing references.
		_storeController = controller;
		// IsInitialized reports true only once both references are stored.
		_storeExtensionProvider = extensions;

		if ( _callbackOnInitialized != null )
		{
			// The external callback runs after the references are stored, so it can already call
			// BuyProductID or GetProduct.
			_callbackOnInitialized( controller, extensions );
		}

		return;
	}

	public void OnInitializeFailed( InitializationFailureReason error )
	{
		// The controller stays null, so IsInitialized stays false and later buy and restore calls
		// only log.
		DebugLogger.Log( "!!!!!!!!!!OnInitializeFailed InitializationFailureReason:" + error );
	}

	public void OnPurchaseFailed( Product i, PurchaseFailureReason p )
	{
		DebugLogger.Log( string.Format("!!!!!!!!!!OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", i.definition.storeSpecificId, p) );

		//押せるようにしてやる
		if(shopMgr != null)
		{
			// Lets the player press the current shop item button again after any purchase failure,
			// cancellation included.
			shopMgr.ShopItemView.nowShopItemButton.interactable = true;
		}
	}

	/// <summary>
	/// 商品を購入する時のアプリ側処理。
	/// 成功(Complete)のリターンを受けたら、それが処理されるまで何回も来る
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs e )
	{
		DebugLogger.Log ("##########ProcessPurchase##########");

		bool isKnownProduct = false;
		// Matching uses the app's own product ID (definition.id), not the store-specific ID. For
		// example, a purchase with id "gem100" is accepted only if a ProductData with ProductId
		// "gem100" was added.
		foreach ( ProductData productData in _productDataList )
		{
			if ( string.Equals( e.purchasedProduct.definition.id, productData.ProductId ) )
			{
				DebugLogger.Log ("##########ProcessPurchase > findProduct(" + productData.ProductId + ")##########");
				isKnownProduct = true;
				break;
			}
		}

		if ( isKnownProduct )
		{
			// 課金をして購入できるようになったら保存
			PlayerPrefs.SetString( "PURCHASE_RECEIPT", e.purchasedProduct.receipt );
			PlayerPrefs.SetString( "PURCHASE_PRODUCT_ID", e.purchasedProduct.definition.id );
			PlayerPrefs.SetString( "PURCHASE_STORE_PRODUCT_ID", e.purchasedProduct.definition.storeSpecificId );
			// Fixed keys mean each save overwrites the previous one, so only the latest purchase
			// is kept.
			PlayerPrefs.Save();
			// productを残らず調べる！
			Product product = e.purchasedProduct;
			StringBuilder sb = new StringBuilder();
			sb.Append ("availableToPurchase=" + product.availableToPurchase);
			sb.Append ("\ndefinition.id=" + product.definition.id);
			sb.Append ("\ndefinition.storeSpecificId=" + product.definition.storeSpecificId);
			sb.Append ("\ndefinition.type=" + product.definition.type);
			sb.Append ("\nhasReceipt=" + product.hasReceipt);
			sb.Append ("\nmetadata.isoCurrencyCode=" + product.metadata.isoCurrencyCode);
			sb.Append ("\nmetadata.localizedDescription=" + product.metadata.localizedDescription);
			sb.Append ("\nmetadata.localizedPrice=" + product.metadata.localizedPrice);
			sb.Append ("\nmetadata.localizedPriceString=" + product.metadata.localizedPriceString);
			sb.Append ("\nmetadata.localizedTitle=" + product.metadata.localizedTitle);
			sb.Append ("\nreceipt=" + product.receipt);
			sb.Append ("\ntransactionID=" + product.transactionID);

			// The log includes the full receipt and the transaction ID.
			DebugLogger.Log ("##########ProcessPurchase > ProductCollection##########\n" + sb.ToString());

			// どこかに流してあげる
			DebugLogger.Log ("##########ProcessPurchase > callback(prev)##########");
			if(this._callbackProcessPurchase != null )
			{
				DebugLogger.Log ("##########ProcessPurchase > callback(OK)##########");
				// After the callback the method returns Pending. The store then keeps the
				// transaction open and delivers it again until ConfirmPendingPurchase is called
				// with this product.
				this._callbackProcessPurchase( e );
			}
			else
			{
				DebugLogger.Log ("##########ProcessPurchase > callback(NG)##########");

				//落ちたやつだから修正
				PlayerPrefs.DeleteKey("PURCHASE_RECEIPT");
				PlayerPrefs.DeleteKey("PURCHASE_PRODUCT_ID");
				PlayerPrefs.DeleteKey("PURCHASE_STORE_PRODUCT_ID");
				PlayerPrefs.Save();
				// With no receiver, the receipt is removed and Complete is returned, so the store
				// treats the purchase as finished.
				return PurchaseProcessingResult.Complete;
			}

		}
		else
		{
			// ストアに未知のプロダクトが来た
			// 悪さされた可能性がある
			DebugLogger.Log( string.Format( "ProcessPurchase: FAIL. Unrecognized product: '{0}'", e.purchasedProduct.definition.id ) );
		}

		// 未完了のまま戻り値を send PurchaseProcessingResult。
		return PurchaseProcessingResult.Pending;
	}

	/// <summary>
	/// 残りのトランザクションを片付ける
	/// </summary>
	public void ConfirmPendingPurchase( Product product )
	{
		DebugLogger.Log ("##########ConfirmPendingPurchase##########");
		// Meant for use after the purchase callback has handled a product. It needs OnInitialized
		// to have run, because _storeController is used directly.
		_storeController.ConfirmPendingPurchase( product );
	}

	/////////////////////////////////////////////////////////////////////////////
	//
	// 以下のメソッドはアプリ自身が呼びます
	//
	/////////////////////////////////////////////////////////////////////////////
	public void AddProduct( ProductData productData )
	{
		// Products added after InitializeIAP still count in ProcessPurchase but are never
		// registered with the store.
		_productDataList.Add ( productData );
	}

	public void SetGooglePublicKey( string key )
	{
	    _googlePublicKey = key;
	}

	public void SetPayload( string payload )
	{
		_payload = payload;
	}

	/// <summary>
	/// OnInitializedの処理をもう一箇所でやらせたい時用
	/// </summary>
	public void SetCallbackOnInitialized( Action<IStoreController, IExtensionProvider> callback )
	{
		// Replaces any earlier callback, so only one receiver is held at a time.
		this._callbackOnInitialized = callback;
	}

	public void SetCallbackProcessPurchase( CallbackProcessPurchase callback )
	{
		// Replaces any earlier receiver. Setting null makes ProcessPurchase complete purchases
		// without handing them on.
		this._callbackProcessPurchase = callback;
	}


	public Product GetProduct(string productId)
	{
		// Needs OnInitialized to have run. Returns null for unknown or unavailable products, as
		// BuyProductID's check does.
		Product product = _storeController.products.WithID(productId) ;

		if(product != null && product.availableToPurchase)
		{
			return product ;
		}

		return null ;
	}

	private static Action<bool> hk;
}
