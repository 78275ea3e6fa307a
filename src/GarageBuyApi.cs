/*
 * Buys a car through "garage/buy" by carId and reads back carId, carLv and gold. The caller sets
 * Request, calls Startup so that ParseResponseData handles success, then yields on RequestStart.
 */
using System.Collections;
using System;
public class GarageBuyApi : RequestApi
{
    [Serializable]
    public class GarageBuyRequest
    {
        public int carId;
    }

    [Serializable]
    public class GarageBuyResponse
    {
        public int carId;
        public int carLv;
        public long gold;
    }

    public GarageBuyRequest Request { get; set; }
    public GarageBuyResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("garage/buy", Request);
    }

    /// <summary>
    /// Throws ApplicationException if "ret" is missing; otherwise the three fields are read from
    /// it.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new GarageBuyResponse();
        Response = UnityEngine.JsonUtility.FromJson<GarageBuyResponse>(http.JsonData["ret"].ToJson());
    }
};
