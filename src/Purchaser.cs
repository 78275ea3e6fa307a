/*
 * Exposes in-app purchase operations to Unity scene code by forwarding each call to one
 * PurchaserListener held in a static field, so every Purchaser component shares the same listener.
 * Awake creates that listener the first time any instance wakes. Until then each forwarding method
 * except InitIAP returns without acting, and GetProduct returns null.
 */
using UnityEngine;
using System;

using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour
{
    /// <summary>
    /// 本番ライブラリラッパー使用
    /// </summary>
    private static PurchaserListener m_Singleton;



    public void Awake()
    {
        // The null check keeps a second Purchaser in a scene from replacing the shared listener
        // and anything already registered on it.
        if (m_Singleton == null)
        {
            m_Singleton = new PurchaserListener();
        }
    }

    public void InitIAP()
    {
        // Has no null check, so it relies on Awake having run on some Purchaser before it is
        // called.
        m_Singleton.InitializeIAP();
    }

    /// <summary>
    /// 商品を追加
    /// </summary>
    public void AddProduct(ProductData productData)
    {
        if (m_Singleton == null)
        {
            return;
        }

        //追加
        m_Singleton.AddProduct(productData);
    }

    /// <summary>
    /// GooglePlay用公開鍵を登録
    /// </summary>
    public void SetGooglePublicKey(string key)
    {
        if (m_Singleton == null)
        {
            return;
        }

        m_Singleton.SetGooglePublicKey(key);
    }

    /// <summary>
    /// 購入成功時に受け取ることが出来るペイロードを登録
    /// </summary>
    public void SetPayload(string payload)
    {
        if (m_Singleton == null)
        {
            return;
        }

        m_Singleton.SetPayload(payload);
    }

    /// <summary>
    /// 初期化完了時に呼ばれるコールバックを登録
    /// </summary>
    public void SetCallbackOnInitialized(Action<IStoreController, IExtensionProvider> callback)
    {
        if (m_Singleton == null)
        {
            return;
        }

        m_Singleton.SetCallbackOnInitialized(callback);
    }

    /// <summary>
    /// 購入成功時に呼ばれるコールバックを登録
    /// </summary>
    public void SetCallbackProcessPurchase(PurchaserListener.CallbackProcessPurchase callback)
    {
        if (m_Singleton == null)
        {
            return;
        }

        m_Singleton.SetCallbackProcessPurchase(callback);
    }

    /// <summary>
    /// 商品情報を取得
    /// </summary>
    public Product GetProduct(string productId)
    {
        if (m_Singleton == null)
        {
            return null;
        }

        return m_Singleton.GetProduct(productId);
    }

    /// <summary>
    /// 商品IDを元に購入
    /// </summary>
    public void BuyProductID(string productId)
    {
        if (m_Singleton == null)
        {
            return;
        }

        m_Singleton.BuyProductID(productId);
    }

    /// <summary>
    /// 購入が完了したアイテムを削除
    /// Product.PendingPurchaseStateになっていないと処理が完了しないので
    /// 引き渡しを外部にさせる
    /// </summary>
    public void ConfirmPendingPurchase(Product product)
    {
        if (m_Singleton == null)
        {
            return;
        }

        m_Singleton.ConfirmPendingPurchase(product);
    }

    /// <summary>
    /// ショップマネージャーをセット
    /// </summary>
    public void SetShopManage(ShopManage shopManage)
    {
        if (m_Singleton == null)
        {
            return;
        }
        // Assigns the field directly on the shared listener, so the latest ShopManage passed by
        // any Purchaser replaces the previous one.
        m_Singleton.shopMgr = shopManage;

    }
}
