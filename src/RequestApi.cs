/*
 * Base for every endpoint wrapper here. Each instance owns one HttpRequest, created and started in
 * its constructor, plus fail and success callbacks. RequestStart adds the default headers and
 * joins Common.RequestWebDomain with the endpoint path. It then sends the post data and yields
 * once per frame until the success handler sets IsHttpCmp. Subclasses set their parser with
 * SetSuccessAction in Startup before the coroutine starts.
 */
using LitJson;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class RequestApi
{
    /// <summary>
    /// Both callbacks start null; the handlers in RequestStart check for null, so a null action
    /// simply does nothing.
    /// </summary>
    public Action<HttpRequest> FailAction;
    public Action<HttpRequest> SuccessAction;

    private HttpRequest _http;
    public HttpRequest Http { get { return this._http; } set { this._http = value; } }

    private bool _isHttpCmp;
    public bool IsHttpCmp { get { return this._isHttpCmp; } set { this._isHttpCmp = value; } }

    public RequestApi()
    {
        this.IsHttpCmp = false;
        this.FailAction = null;
        this.SuccessAction = null;
        this.Http = new HttpRequest();
        this.Http.Startup();
    }

    public void SetFailAction(Action<HttpRequest> fail_action)
    {
        this.FailAction = fail_action;
    }

    public void SetSuccessAction(Action<HttpRequest> success_action)
    {
        this.SuccessAction = success_action;
    }

    /// <summary>
    /// Null or empty keys are ignored, and the first value stored for a key is kept, so a later
    /// call cannot overwrite it.
    /// </summary>
    public void SetHeader(string key, object value)
    {
        // 既に追加済みの場合は追加しない
        if (string.IsNullOrEmpty(key) == true || this.Http.Header.ContainsKey(key) == true)
        {
            return;
        }

        this.Http.Header[key] = value;
    }

    public void SetField(string key, object value)
    {
        // 既に追加済みの場合は追加しない
        if (string.IsNullOrEmpty(key) == true || this.Http.Field.ContainsKey(key) == true)
        {
            return;
        }

        this.Http.Field[key] = value;
    }

    /// <summary>
    /// Because SetDefaultHeader keeps the first value per key, headers added through SetHeader
    /// before this call take priority over the defaults.
    /// </summary>
    public virtual IEnumerator RequestStart<T>(string url, T postData)
    {
        SetDefaultHeader();

        Http.Url = Common.RequestWebDomain + url;
        Http.ConnectionWithRequest<T>(postData);
        // The first handler given to SetCallBack forwards to FailAction and the second to
        // SuccessAction.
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
            // Set only after SuccessAction returns, so an exception thrown by the parser skips
            // this assignment.
            IsHttpCmp = true;
            return;
        });

        // Yields null to resume on the next frame until IsHttpCmp turns true.
        while (IsHttpCmp == false)
        {
            yield return null;
        }

        yield break;
    }

    /// <summary>
    /// Reads the user id from UserData and the OS type and binary version from Common. Since
    /// SetHeader keeps the first value, repeat calls on the same instance add nothing new.
    /// </summary>
    public void SetDefaultHeader()
    {
        var user_data = Singleton<UserData>.GetInstance();

        this.SetHeader("X-AMZ1504-USER-ID", Convert.ToString(user_data.UserId));
        // The OS type is sent as its integer value written as text.
        this.SetHeader("X-AMZ1504-OS-TYPE", ((int)Common.GetOSType()).ToString());
        this.SetHeader("X-AMZ1504-BIN-VER", Common.GetBinVersion().ToString());
    }
}
