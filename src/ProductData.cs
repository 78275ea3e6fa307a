using UnityEngine.Purchasing;

/// <summary>
/// Immutable description of one product, handed to PurchaserListener.AddProduct.
/// </summary>
public class ProductData
{
    private string _productId;
    private ProductType _productType;
    /// <summary>
    /// Holds the per-store product IDs for stores whose identifiers differ from ProductId.
    /// </summary>
    private IDs _storeProductIds;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ProductData(string productId, ProductType productType, IDs storeProductIds)
    {
        _productId = productId;
        _productType = productType;
        _storeProductIds = storeProductIds;
    }

    /// <summary>
    /// 商品ID
    /// </summary>
    public string ProductId
    {
        get { return _productId; }
    }

    /// <summary>
    /// 商品のタイプ.
    /// Consumable : 消費型アイテム
    /// Non_Consumable : 非消費型アイテム
    /// Subscription : サブスクリプション（月額払い）
    /// </summary>
    public ProductType ProductType
    {
        get { return _productType; }
    }

    /// <summary>
    /// ストアから設定されている、商品情報の情報を渡す
    /// </summary>
    public IDs StoreProductIds
    {
        get { return _storeProductIds; }
    }
}
