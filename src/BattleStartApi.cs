/*
 * Announces the start of a battle to "battle/start" and receives an isBoost value.
 * BattleStartRequest fills itself at construction from the UserData and RecordingData singletons,
 * so those must hold the current selection before it is built. Startup must run before the
 * RequestStart coroutine so that ParseResponseData stores the reply in Response.
 */
using System.Collections;
using System;
using UnityEngine;

public class BattleStartApi : RequestApi
{
    [Serializable]
    public class BattleStartRequest
    {
        public int gameLv;
        public int carId;
        public int recordingType;

        public BattleStartRequest()
        {
            var user_data = Singleton<UserData>.GetInstance();
            var recoding_data = Singleton<RecordingData>.GetInstance();

            this.gameLv = user_data.SelectGameLv;
            this.carId = user_data.getSelectCarID();
            // The RecordingType enum is sent as its underlying integer.
            this.recordingType = (int)recoding_data.RecordingType;
        }
    }

    [Serializable]
    public class BattleStartResponse
    {
        public int isBoost;
    }

    public BattleStartRequest Request { get; set; }
    public BattleStartResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("battle/start", Request);
    }

    /// <summary>
    /// Missing "ret" raises ApplicationException before Response is touched; otherwise the "ret"
    /// object is deserialized into Response.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new BattleStartResponse();
        Response = JsonUtility.FromJson<BattleStartResponse>(http.JsonData["ret"].ToJson());
    }
};
