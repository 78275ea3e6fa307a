/*
 * Draws one tile of the shop grid and keeps its look and click handler in step with whether the
 * item can be bought. For paid and ingot items, createCellPay builds the background and price
 * windows and the gold image once, guarded by _createFlg, and refreshes the labels and tint on
 * every call; setActiveCellPay tears those windows down, rebuilds them with the new canPurchase
 * value and rewires the cell's Button to ShopItemView.OnPressBuyButton. createCellFree is a
 * separate, untinted build used for the free tile. ShopItemData carries the sprites and master
 * values for one tile and is shared by reference with the view's list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShopItemCell : MonoBehaviour
{
	[SerializeField]
	private GameObject _windowParentObj;
	
    [SerializeField]
    private Image _goldImage;
	
    [SerializeField]
	private Text _titleLabel;
	
	[SerializeField]
	private Text _priceLabel;
	
	[SerializeField]
	private Image _ingotIcon;
	
	private ShopItemView _shopItemView;
	
	private ShopItemData _itemData;
	
	private GameObject _windowCellObj;
	
	private GameObject _windowPriceObj;
	
	/// <summary>
	/// Stops the windows and gold image from being built twice; only setActiveCellPay clears it,
	/// right before a rebuild.
	/// </summary>
	private bool _createFlg = false;

	public ShopItemData ItemData{
		get{ return _itemData;}
	}

	public void createCellPay(ShopItemView shopItemView, ShopItemData itemData){
        _shopItemView = shopItemView;
        _itemData = itemData;

		// Unpurchasable items are drawn at half alpha here and in the labels below; later calls
		// skip this block and keep the old window tint unless setActiveCellPay has reset the flag.
		if(!_createFlg)
		{
			// Cell.
			_windowCellObj =
					UISliceWindowFactory.create(
						_itemData.windowCell,
						"UI",(int)Layer.UI,
						new Vector2(200f, 188f),
						string.Empty,14,TextAnchor.MiddleCenter,Color.black,_itemData.canPurchase ? Color.white : new Color(1f, 1f, 1f, 0.5f),
						Vector3.zero, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), Vector3.one,
						_windowParentObj.transform);

			// Price.
			_windowPriceObj =
						UISliceWindowFactory.create(
						_itemData.windowPrice,
					                            	"UI",(int)Layer.UI,
						new Vector2(200f, 42f),
						string.Empty,18,TextAnchor.MiddleCenter,Color.white, _itemData.canPurchase ? Color.black : new Color(0f, 0f, 0f, 0.5f),
						new Vector3(0,-60,0), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector3(0.98f,-1,1),
						_windowCellObj.transform);

            // Image.
			Image goldImagev = UIImageFactory.setImageUI(
							_goldImage.gameObject, _itemData.goldImage,
					_itemData.canPurchase ? Color.white : new Color(1f, 1f, 1f, 0.5f),
                            new Vector3(1f, 1f, 1f), true);
			Vector3 imageLocalPosition = goldImagev.transform.localPosition;
			imageLocalPosition.y = 13;
			goldImagev.transform.localPosition = imageLocalPosition;
			_createFlg = true;
		}

		// Title.
		// special サーバから受けとるタイトルに、所持金が入っているので、ここではタイトルは表示しない
		_titleLabel.text = string.Empty;
		
		_titleLabel.color = _itemData.canPurchase ? Color.black : new Color(0f, 0f, 0f, 0.5f);
		
        // 円表記の￥マークは機種依存文字であるためここで変更しています。
		string price = _itemData.priceString;
		// Example: a priceString of ￥120 becomes 120円; strings without the mark pass through
		// unchanged.
		if(price.IndexOf("￥") >= 0)
		{
			price = price.Replace("￥", string.Empty);
			price += "円";
		}
		// Ingot-use items are those with an empty storeProductId; nothing in this class switches
		// the icon off again.
		if(_itemData.IsIngotUseProduct())
		{
        	// インゴット消費アイテムにはインゴットアイコンを表示する。
			_ingotIcon.gameObject.SetActive(true);
			UIImageFactory.setImageUI(
				_ingotIcon.gameObject,
				_itemData.ingotIcon,
				_itemData.canPurchase ? Color.white : new Color(1f, 1f, 1f, 0.5f),
		                            Vector3.one, true);
		}
		_priceLabel.text = price;
		_priceLabel.color = _itemData.canPurchase ? Color.white : new Color(1f, 1f, 1f, 0.5f);
	}
	
	/// <summary>
	/// Sets the cell active.
	/// </summary>
	/// <param name="activeFlg">If set to <c>true</c> active flg.</param>
	public void setActiveCellPay(bool activeFlg)
	{
		// Requires createCellPay to have run, since it reuses the stored view and item data.
		// Writing canPurchase changes the same ShopItemData object the view holds, and
		// RemoveAllListeners drops any earlier click handler, including the one
		// ShopItemView.setData attaches, before one is rebound.
		Destroy(_windowPriceObj);
		Destroy(_windowCellObj);
		_createFlg = false;
		_itemData.canPurchase = activeFlg;
		createCellPay(_shopItemView, _itemData);

		Button shopItemButton = gameObject.GetComponent<Button>();
		shopItemButton.onClick.RemoveAllListeners();

		if(_itemData.canPurchase)
		{
			shopItemButton.interactable = true;
			shopItemButton.onClick.AddListener(
			() =>{
				_shopItemView.OnPressBuyButton(_itemData, shopItemButton);
			});
		}
		else
		{
			shopItemButton.interactable = false;
		}
	}

	/// <summary>
	/// Unlike createCellPay, this never stores itemData or the window objects, so ItemData stays
	/// null on a free tile and setActiveCellPay cannot rebuild it.
	/// </summary>
	public void createCellFree(ShopItemData itemData){

		if(!_createFlg)
		{
			// Cell.
			GameObject cellObj =
					UISliceWindowFactory.create(
					itemData.windowCell,
						"UI",(int)Layer.UI,
						new Vector2(200f, 188f),
						string.Empty,14,TextAnchor.MiddleCenter,Color.black,Color.white,
						Vector3.zero, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), Vector3.one,
						_windowParentObj.transform);
			
			// Price.
			UISliceWindowFactory.create(
					itemData.windowPrice,
					"UI",(int)Layer.UI,
						new Vector2(200f, 42f),
						string.Empty,18,TextAnchor.MiddleCenter,Color.white, Color.black,
						new Vector3(0,-60,0), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector3(0.98f,-1,1),
						cellObj.transform);
			
			// Image.
			UIImageFactory.setImageUI(
				_goldImage.gameObject, itemData.goldImage,
					Color.white,
					new Vector3(0.75f, 0.75f, 1f), true);
			_createFlg = true;
		}

		UITextFactory.setTextUI(_titleLabel.gameObject, itemData.title,new Vector2(200f, 70f),new Vector3(0, 58, 0));
		_priceLabel.text = itemData.priceString;
	}
}

/// <summary>
/// One shop entry as the view builds it from ShopManage's shop data or for the free tile;
/// canPurchase starts true and is later overwritten by setActiveCellPay.
/// </summary>
public class ShopItemData
{
	public List<Sprite> windowCell;
	public List<Sprite> windowPrice;
	public Sprite goldImage;
	public Sprite goldIcon;
	public Sprite ingotIcon;
	
	// ProductManageにおけるマスタデータ
	public int productManId;
	public int imgId;
    public string title = string.Empty;
    public string priceString = string.Empty;
	public int price;
	public long ingot;
    public string gold = string.Empty;
    public string productId = string.Empty;
    public string storeProductId = string.Empty;
	public bool canPurchase = true;

	/// <summary>
	/// For ingot-use products the price field is read as the id UseIngot switches on, not as an
	/// amount.
	/// </summary>
	public int GetIngotUseId()
	{
		return this.price;
	}

	/// <summary>
	/// IsStoreProduct and IsIngotUseProduct are exact complements, both decided by whether
	/// storeProductId is empty.
	/// </summary>
	public bool IsStoreProduct()
	{
		return storeProductId != string.Empty;
	}

	public bool IsIngotUseProduct()
	{
		return storeProductId == string.Empty;
	}
}
