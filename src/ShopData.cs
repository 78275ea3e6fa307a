/*
 * Builds the shop's item table from the server's shop list, taking each item's display price from
 * the store's product collection where a product matches. setShopDataFromShopListResponse replaces
 * the whole table on each call, and entries are keyed by productManId. purchaseNum is a separate
 * value that this method leaves unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
//=============================================================================
//=============================================================================
public class ShopData : Singleton<ShopData>
{
	/// <summary>
	/// This stays null until the first response is set, so ShopDataList returns null before then.
	/// </summary>
	private Dictionary<int, TableInfo> _shopDataList;

	public ShopData()
	{
	}

	public Dictionary<int, TableInfo> ShopDataList
	{
		get{ return _shopDataList; }
	}

	public int purchaseNum { get; set; }	// 購入制限回数.

    /// <summary>
    /// ShopList取得API対応
    /// 取得レスポンスからデータを設定
    /// </summary>
    /// <param name="shopListResponse">Shop list response.</param>
  	public void setShopDataFromShopListResponse( ShopListApi.ShopListResponse shopListResponse, ProductCollection productCollection )
	{
		_shopDataList = new Dictionary<int, TableInfo>();

		foreach ( ShopListApi.ShopListResponse.ItemInfo itemInfo in shopListResponse.items)
		{
			TableInfo info = new TableInfo();

            // ストアから表示価格を取得して設定
            for ( int i = 0, max = productCollection.all.Length; i < max; i++)
            {
                Product product = productCollection.all[i];
                if ( product.definition.id == itemInfo.productId)
                {
                    info.priceString = product.metadata.localizedPriceString;
                    break;
                }
            }

            // ストアから取得した表示価格に値がない場合
            if( info.priceString == null || info.priceString == string.Empty )
            {
                info.priceString = itemInfo.ingot.ToString();
            }

			info.productManId = itemInfo.productManId;
			info.productId = itemInfo.productId;
			info.storeProductId = itemInfo.storeProductId;
			info.title = itemInfo.title;
			info.ingot = itemInfo.ingot;
			info.gold = itemInfo.gold;
			info.imgId = itemInfo.imgId;
			info.price = itemInfo.price;
			info.canPurchase = itemInfo.canPurchase;

			// Dictionary.Add throws ArgumentException if two items share a productManId.
			_shopDataList.Add( info.productManId, info );
		}
	}

	/// <summary>
	/// TableInfo is a value type, so an entry read from ShopDataList is a copy, and editing it
	/// leaves the table unchanged.
	/// </summary>
	public struct TableInfo
	{
		public int productManId;		// 購入商品管理ID
		public string productId;		// 購入商品ID
		public string storeProductId;	// 連携設定商品ID
		public string title;			// タイトル
		public long ingot;			// インゴット数
		public long gold;				// ゴールド数
		public string priceString;		// 表示価格
		public int price;				// 価格
		public int imgId;				// 画像ID
		public int canPurchase;			// 購入可否
	}
}
