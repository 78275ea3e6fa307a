/*
 * Sends a freeIngot amount to "debug/addfreeingot" and reads back freeIngot and ingot values.
 * Request must be assigned and Startup called before yielding on RequestStart, because Startup
 * wires ParseResponseData to the success callback.
 */
using System.Collections;
using System;

public class DebugAddFreeIngotApi : RequestApi
{
    [Serializable]
    public class DebugAddFreeIngotRequest
    {
        public long freeIngot;
    }

    [Serializable]
    public class DebugAddFreeIngotResponse
    {
        public long freeIngot;
        public long ingot;
    }

    public DebugAddFreeIngotRequest Request { get; set; }
    public DebugAddFreeIngotResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("debug/addfreeingot", Request);
    }

    /// <summary>
    /// Rejects a reply without "ret" with ApplicationException; otherwise both long fields are read
    /// from the "ret" object.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new DebugAddFreeIngotResponse();
        Response = UnityEngine.JsonUtility.FromJson<DebugAddFreeIngotResponse>(http.JsonData["ret"].ToJson());
    }
};
