/*
 * Asks "domain/get" for web and data domains and folders. It overrides RequestStart so that the
 * URL is built from Common.RequestBeginDomain(Request.env) instead of Common.RequestWebDomain. The
 * header, callback and wait steps follow the base version in the same order.
 */
using System.Collections;
using System;

public class DomainGetApi : RequestApi
{
    [Serializable]
    public class DomainGetApiRequest
    {
        /// <summary>
        /// Starts at -1 and is passed to Common.RequestBeginDomain to choose the base URL.
        /// </summary>
        public int env = -1;
    }

    [Serializable]
    public class DomainGetApiResponse
    {
        public string webDomain = String.Empty;

        public string webFolder = String.Empty;

        public string dataDomain = String.Empty;

        public string dataFolder = String.Empty;
    }

    public DomainGetApiRequest Request { get; set; }
    public DomainGetApiResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    /// <summary>
    /// Request must be set before this runs because its env is read here; a null Request throws
    /// NullReferenceException before any connection is made.
    /// </summary>
    public override IEnumerator RequestStart<T>(string url, T postData)
    {
        SetDefaultHeader();

        // The endpoint path is appended directly, so the domain returned for "domain/get" must
        // already end with whatever separator the path needs.
        Http.Url = Common.RequestBeginDomain(Request.env) + url;
        Http.ConnectionWithRequest<T>(postData);
        Http.SetCallBack((h) =>
        {
            if (FailAction != null)
            {
                FailAction(h);
            }
            return;
        }, (h) =>
        {
            if (SuccessAction != null)
            {
                SuccessAction(h);
            }
            IsHttpCmp = true;
            return;
        });

        // Waits one frame at a time; only the success handler sets IsHttpCmp, and it does so after
        // SuccessAction returns.
        while (IsHttpCmp == false)
        {
            yield return null;
        }

        yield break;
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("domain/get", Request);
    }

    /// <summary>
    /// Throws ApplicationException without "ret"; otherwise the four strings are read from the
    /// "ret" object.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new DomainGetApiResponse();
        Response = UnityEngine.JsonUtility.FromJson<DomainGetApiResponse>(http.JsonData["ret"].ToJson());
    }
};
