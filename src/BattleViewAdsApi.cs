/*
 * Sends a battleLogId to "battle/viewads" and reads back addGold, unlockGameLvId and
 * dropObjectStr. The caller fills Request, calls Startup, then yields on RequestStart; Response is
 * set only when the success handler runs.
 */
using System.Collections;
using System;

public class BattleViewAdsApi : RequestApi
{
    [Serializable]
    public class BattleViewAdsRequest
    {
        public long battleLogId;

        public BattleViewAdsRequest()
        {
        }
    }

    [Serializable]
    public class BattleViewAdsResponse
    {
        public long addGold;

        public int unlockGameLvId;

        public string dropObjectStr = String.Empty;

        public BattleViewAdsResponse()
        {
        }
    }

    public BattleViewAdsRequest Request { get; set; }
    public BattleViewAdsResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("battle/viewads", Request);
    }

    /// <summary>
    /// Throws ApplicationException if "ret" is absent, leaving Response as it was; otherwise
    /// JsonUtility fills Response from the "ret" object.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new BattleViewAdsResponse();
        Response = UnityEngine.JsonUtility.FromJson<BattleViewAdsResponse>(http.JsonData["ret"].ToJson());
    }
};
