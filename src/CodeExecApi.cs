/*
 * Posts a codeId and a code string to "code/exec" and keeps the integer status from the reply's
 * "ret" object. Startup installs ParseResponseData as the success action, so it must be called
 * before the RequestStart coroutine.
 */
using System.Collections;
using UnityEngine;
using System;

public class CodeExecApi : RequestApi
{
    [Serializable]
    public class CodeExecRequest
    {
        public int codeId;
        public string code = String.Empty;
    }

    [Serializable]
    public class CodeExecResponse
    {
        public int status;
    }

    public CodeExecRequest Request { get; set; }
    public CodeExecResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("code/exec", Request);
    }

    /// <summary>
    /// The throw on a missing "ret" key happens before any assignment, so Response keeps its
    /// previous value.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new CodeExecResponse();
        Response = JsonUtility.FromJson<CodeExecResponse>(http.JsonData["ret"].ToJson());
    }
};
