/*
 * Spends ingots for gold via "ingot/usegold", identified by ingotUseId, and reads back freeIngot,
 * ingot and gold. Startup wires ParseResponseData to the success callback and must precede
 * RequestStart.
 */
using System.Collections;
using System;

public class IngotUseGoldApi : RequestApi
{
    [Serializable]
    public class IngotUseGoldRequest
    {
        public int ingotUseId;
    }

    [Serializable]
    public class IngotUseGoldResponse
    {
        public long freeIngot;
        public long ingot;
        public long gold;
    }

    public IngotUseGoldRequest Request { get; set; }
    public IngotUseGoldResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("ingot/usegold", Request);
    }

    /// <summary>
    /// A reply missing "ret" throws ApplicationException; otherwise Response is filled from that
    /// object.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new IngotUseGoldResponse();
        Response = UnityEngine.JsonUtility.FromJson<IngotUseGoldResponse>(http.JsonData["ret"].ToJson());
    }
};
