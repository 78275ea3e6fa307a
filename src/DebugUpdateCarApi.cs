/*
 * Posts a carId and carLv to "debug/updatecar", and the reply echoes the same two fields back. The
 * caller sets Request, calls Startup so that ParseResponseData handles success, then yields on
 * RequestStart.
 */
using System.Collections;
using System;

public class DebugUpdateCarApi : RequestApi
{
    [Serializable]
    public class DebugUpdateCarRequest
    {
        public int carId;
        public int carLv;
    }

    [Serializable]
    public class DebugUpdateCarResponse
    {
        public int carId;
        public int carLv;
    }

    public DebugUpdateCarRequest Request { get; set; }
    public DebugUpdateCarResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("debug/updatecar", Request);
    }

    /// <summary>
    /// A missing "ret" key throws ApplicationException; otherwise carId and carLv are read from the
    /// "ret" object into Response.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new DebugUpdateCarResponse();
        Response = UnityEngine.JsonUtility.FromJson<DebugUpdateCarResponse>(http.JsonData["ret"].ToJson());
    }
};
