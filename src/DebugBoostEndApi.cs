/*
 * Calls "debug/boostend" with a request type that declares no fields and reads an integer success
 * value from the reply. As in the sibling wrappers, Startup wires ParseResponseData as the success
 * callback before RequestStart is yielded on.
 */
using System.Collections;
using System;

public class DebugBoostEndApi : RequestApi
{
    [Serializable]
    public class DebugBoostEndRequest
    {
		public DebugBoostEndRequest()
		{
		}
    }

    [Serializable]
    public class DebugBoostEndResponse
    {
        public int success;
    }

    public DebugBoostEndRequest Request { get; set; }
    public DebugBoostEndResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("debug/boostend", Request);
    }

    /// <summary>
    /// Throws ApplicationException when "ret" is missing; otherwise success is read from the "ret"
    /// object.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new DebugBoostEndResponse();
        Response = UnityEngine.JsonUtility.FromJson<DebugBoostEndResponse>(http.JsonData["ret"].ToJson());
    }
};
