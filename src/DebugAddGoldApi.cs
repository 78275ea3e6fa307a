/*
 * Sends a gold amount to "debug/addgold" and stores the gold value that the server returns.
 * Startup must run first so that the success callback parses the reply into Response.
 */
using System.Collections;
using System;

public class DebugAddGoldApi : RequestApi
{
    [Serializable]
    public class DebugAddGoldRequest
    {
        public long gold;
    }

    [Serializable]
    public class DebugAddGoldResponse
    {
        public long gold;
    }

    public DebugAddGoldRequest Request { get; set; }
    public DebugAddGoldResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("debug/addgold", Request);
    }

    /// <summary>
    /// A reply without a "ret" key throws ApplicationException; otherwise Response is rebuilt from
    /// that object.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new DebugAddGoldResponse();
        Response = UnityEngine.JsonUtility.FromJson<DebugAddGoldResponse>(http.JsonData["ret"].ToJson());
    }
};
