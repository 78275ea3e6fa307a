/*
 * Spends ingots on a boost via "ingot/useboost", identified by ingotUseId. It reads back the
 * freeIngot and ingot totals and a boostEndTime. Startup must run before the RequestStart
 * coroutine so that ParseResponseData fills Response.
 */
using System.Collections;
using System;

public class IngotUseBoostApi : RequestApi
{
    [Serializable]
    public class IngotUseBoostRequest
    {
        public int ingotUseId;
    }

    [Serializable]
    public class IngotUseBoostResponse
    {
        public long freeIngot;
        public long ingot;
        public long boostEndTime;
    }

    public IngotUseBoostRequest Request { get; set; }
    public IngotUseBoostResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("ingot/useboost", Request);
    }

    /// <summary>
    /// Throws ApplicationException without "ret"; otherwise all three longs come from the "ret"
    /// object.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new IngotUseBoostResponse();
        Response = UnityEngine.JsonUtility.FromJson<IngotUseBoostResponse>(http.JsonData["ret"].ToJson());
    }
};
