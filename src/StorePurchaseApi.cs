/*
 * Sends a store receipt with its product ids and an ageType to "store/purchase". It reads back
 * freeIngot and ingot totals, a purchaseNum, a limit message and a canPurchaseFlags string.
 * Startup must run before the RequestStart coroutine so that ParseResponseData stores the reply.
 */
using System.Collections;
using System;

public class StorePurchaseApi : RequestApi
{
    [Serializable]
    public class StorePurchaseRequest
    {
        public string receipt = string.Empty;
        public string productId = string.Empty;
        public string storeProductId = string.Empty;
        /// <summary>
        /// Defaults to 3 unless the caller assigns another value.
        /// </summary>
        public int ageType = 3;
    }

    [Serializable]
    public class StorePurchaseResponse
    {
        public long freeIngot;

        public long ingot;

        public int purchaseNum;

        public string purchaseLimitMessage = string.Empty;

        /// <summary>
        /// Returned as one string; splitting it into per-item values is left to the caller.
        /// </summary>
        public string canPurchaseFlags = string.Empty;
    }

    public StorePurchaseRequest Request { get; set; }
    public StorePurchaseResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("store/purchase", Request);
    }

    /// <summary>
    /// Throws ApplicationException when "ret" is missing; otherwise Response is filled from the
    /// "ret" object.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new StorePurchaseResponse();
        Response = UnityEngine.JsonUtility.FromJson<StorePurchaseResponse>(http.JsonData["ret"].ToJson());
    }
};
