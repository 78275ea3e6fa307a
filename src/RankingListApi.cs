/*
 * Requests one page of rankings from "ranking/list" for a game level, car, viewType and offset. It
 * reads back the user's own entry plus a list of entries, each with a rank, score, name and
 * country. Startup must run before the RequestStart coroutine so that ParseResponseData stores the
 * reply.
 */
using System.Collections;
using System;
using System.Collections.Generic;

public class RankingListApi : RequestApi
{
    [Serializable]
    public class RankingListRequest
    {
        public int gameLvId;
        public int carId;
        public int viewType;
        public int offset;
    }

    [Serializable]
    public class RankingListResponse
    {
        [Serializable]
        public class RankingInfo
        {
            public int rank;

            public int score;

            public string name = string.Empty;

            public string country = string.Empty;
        }

        /// <summary>
        /// The user's own entry is held apart from the page of entries in rankingList.
        /// </summary>
        public RankingInfo userRanking;

        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        public List<RankingInfo> rankingList = new List<RankingInfo>();
    }

    public RankingListRequest Request { get; set; }
    public RankingListResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("ranking/list", Request);
    }

    /// <summary>
    /// Throws ApplicationException when "ret" is absent; otherwise the user entry and the list are
    /// read from the "ret" object.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new RankingListResponse();
        Response = UnityEngine.JsonUtility.FromJson<RankingListResponse>(http.JsonData["ret"].ToJson());
    }
};
