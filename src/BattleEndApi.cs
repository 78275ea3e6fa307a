/*
 * Reports the end of a battle to the "battle/end" endpoint and reads back the server's result. The
 * caller builds a BattleEndRequest from BattleEndData, sets its gameLvId, assigns it to Request
 * and calls Startup so that ParseResponseData becomes the success handler. It then yields on
 * RequestStart. When the coroutine ends, Response holds the fields read from the reply's "ret"
 * object.
 */
using System.Collections;
using UnityEngine;
using System;

public class BattleEndApi : RequestApi
{
    /// <summary>
    /// Pairs an object id with a count; ToJson renders it as indented JSON through JsonUtility.
    /// </summary>
    [Serializable]
    public class ObjectInfo
    {
        public int objectId;

        public int num;

        public string ToJson()
        {
            return JsonUtility.ToJson(this, true);
        }
    }

    [Serializable]
    public class BattleEndRequest
    {
        public int clear;
        public int gameLvId;
        public int waveLv;
        public int mileage;
        public string killObjectStr = String.Empty;
        public string dropObjectStr = String.Empty;
        public string ignoreAdsType = String.Empty;

        /// <summary>
        /// Fills every field except gameLvId, which the caller sets after construction.
        /// </summary>
        public BattleEndRequest(BattleEndData battleEndData, string ignoreAdsType)
        {
            // The flag is sent as an integer: 1 for a cleared battle and 0 otherwise.
            this.clear = battleEndData.isClear ? 1 : 0;
            // The wave comes from the UserData singleton rather than from battleEndData, so
            // UserData must already hold the finished wave.
            waveLv = Singleton<UserData>.GetInstance().Wave;
            // Derived from the wave alone; for example, wave 5 gives 5 * 137 = 685.
            mileage = waveLv * 137;
            // Kill and drop details arrive already formatted as strings and are passed through
            // unchanged.
            this.killObjectStr = battleEndData.objectInfo;
            this.dropObjectStr = battleEndData.dropInfo;
            this.ignoreAdsType = ignoreAdsType;
        }
    }

    [Serializable]
    public class BattleEndResponse
    {
        public long battleLogId;

        public long gold;

        public long score;

        public int battleNum;

        public int adsPlayNum;

        public long reviewRewardFreeGold;

        public int clearGameLv;

        public int displayAds;

        public int adsType;

        public int viewAdsTreasureNumRate;

        public int displayReview;

        public int unlockGameLvId;

        public int canUnlockNextGameLvAds;

        public int isBoost;
    }

    public BattleEndRequest Request { get; set; }
    public BattleEndResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("battle/end", Request);
    }

    /// <summary>
    /// Throws ApplicationException when the reply has no "ret" key. Otherwise the "ret" subtree is
    /// written back out as JSON text, and JsonUtility fills a BattleEndResponse from it.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new BattleEndResponse();
        Response = JsonUtility.FromJson<BattleEndResponse>(http.JsonData["ret"].ToJson());
    }
};
