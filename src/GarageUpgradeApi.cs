/*
 * Sends a cars string to "garage/upgrade" and reads the resulting gold value. Startup installs
 * ParseResponseData as the success action, so it must run before the RequestStart coroutine.
 */
using System.Collections;
using System;

public class GarageUpgradeApi : RequestApi
{
    [Serializable]
    public class GarageUpgradeRequest
    {
        /// <summary>
        /// Sent as a single string field; its inner format is built by the caller.
        /// </summary>
        public string cars = string.Empty;
    }

    [Serializable]
    public class GarageUpgradeResponse
    {
        public long gold;
    }

    public GarageUpgradeRequest Request { get; set; }
    public GarageUpgradeResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("garage/upgrade", Request);
    }

    /// <summary>
    /// A missing "ret" key throws ApplicationException; otherwise gold is read from the "ret"
    /// object.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new GarageUpgradeResponse();
        Response = UnityEngine.JsonUtility.FromJson<GarageUpgradeResponse>(http.JsonData["ret"].ToJson());
    }
};
