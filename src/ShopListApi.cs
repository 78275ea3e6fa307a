/*
 * Loads the shop from "shop/list" for an ageType and reads back a list of items with a
 * displayTapjoy value, an isBoost value and a purchaseLimitMessage. Each item carries product and
 * store ids, ingot and gold amounts, price, image id, title and a canPurchase value. Startup must
 * run before the RequestStart coroutine so that ParseResponseData fills Response.
 */
using System.Collections;
using System;
using System.Collections.Generic;

public class ShopListApi : RequestApi
{
    [Serializable]
    public class ShopListRequest
    {
        public int ageType;
    }

    [Serializable]
    public class ShopListResponse
    {
        [Serializable]
        public class ItemInfo
        {
            public int productManId;

            public string productId = string.Empty;

            public string storeProductId = string.Empty;

            public long ingot;

            public long gold;

            public int price;

            public int imgId;

            public string title = string.Empty;

            /// <summary>
            /// Starts at 1 in a newly constructed item.
            /// </summary>
            public int canPurchase = 1;
        }

        /// <summary>
        /// Names the value 1 of displayTapjoy; that field is stored as a plain int, so comparing it
        /// with this enum needs a cast.
        /// </summary>
        public enum DisplayTapjoyValue { FreeDisplay = 1 }

        public int displayTapjoy;
        public int isBoost;
        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        public List<ItemInfo> items = new List<ItemInfo>();
        public string purchaseLimitMessage = string.Empty;
    }

    public ShopListRequest Request { get; set; }
    public ShopListResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("shop/list", Request);
    }

    /// <summary>
    /// A reply without "ret" throws ApplicationException; otherwise the item list and flags are
    /// read from the "ret" object.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new ShopListResponse();
        Response = UnityEngine.JsonUtility.FromJson<ShopListResponse>(http.JsonData["ret"].ToJson());
    }
};
