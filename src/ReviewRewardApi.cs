/*
 * Claims a reward through "review/reward" with a request type that has no fields and reads back a
 * gold value. The caller calls Startup so that ParseResponseData handles success, then yields on
 * RequestStart.
 */
using System.Collections;
using System;

public class ReviewRewardApi : RequestApi
{
    [Serializable]
    public class ReviewRewardRequest
    {
    }

    [Serializable]
    public class ReviewRewardResponse
    {
        public long gold;
    }

    public ReviewRewardRequest Request { get; set; }
    public ReviewRewardResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("review/reward", Request);
    }

    /// <summary>
    /// Throws ApplicationException if "ret" is missing; otherwise gold is read from the "ret"
    /// object.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new ReviewRewardResponse();
        Response = UnityEngine.JsonUtility.FromJson<ReviewRewardResponse>(http.JsonData["ret"].ToJson());
    }
};
