/*
 * Buys a game level through "gamelv/buy" by gameLvId and reads back the level id with gold and
 * freeGold values. Startup must run before the RequestStart coroutine so that ParseResponseData
 * fills Response on success.
 */
using System.Collections;
using System;
public class GameLvBuyApi : RequestApi
{
    [Serializable]
    public class GameLvBuyRequest
    {
        public int gameLvId;
    }

    [Serializable]
    public class GameLvBuyResponse
    {
        public int gameLvId;
        public long gold;
        public long freeGold;
    }

    public GameLvBuyRequest Request { get; set; }
    public GameLvBuyResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("gamelv/buy", Request);
    }

    /// <summary>
    /// A reply lacking "ret" throws ApplicationException; otherwise Response is filled from the
    /// "ret" object.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new GameLvBuyResponse();
        Response = UnityEngine.JsonUtility.FromJson<GameLvBuyResponse>(http.JsonData["ret"].ToJson());
    }
};
