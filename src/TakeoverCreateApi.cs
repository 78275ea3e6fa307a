/*
 * Wraps the takeover/create call. Startup registers ParseResponseData as the success handler and
 * clears the failure handler. RequestStart yields the base request with an empty body, and on
 * success the ret object of the reply is read into Response as validTime and code. Startup has to
 * run first for Response to be filled.
 */
using System;
using System.Collections;
using UnityEngine;

public class TakeoverCreateApi : RequestApi
{
	[Serializable()]
	public class TakeoverCreateRequest
	{
	}

	[Serializable()]
	public class TakeoverCreateResponse
	{
		public System.Int64 validTime;
		public System.String code;

		public TakeoverCreateResponse()
		{
			this.code = System.String.Empty;
		}

	}

	private TakeoverCreateRequest _request;
	private TakeoverCreateResponse _response;

	public TakeoverCreateRequest Request
	{
		set { _request = value; }
		get { return _request; }
	}

	public TakeoverCreateResponse Response
	{
		set { _response = value; }
		get { return _response; }
	}

	public void Startup()
	{
		this.SetFailAction(null);
		this.SetSuccessAction(ParseResponseData);
	}

	public IEnumerator RequestStart()
	{
		yield return this.RequestStart<TakeoverCreateRequest>("takeover/create", Request);
	}

	public void ParseResponseData(HttpRequest http) 
	{
		if (!http.JsonData.Keys.Contains("ret")) 
		{
			throw new System.ApplicationException("http response body not found ret key!!");
		}
		this.Response = new TakeoverCreateResponse();
		// The object built on the line above is replaced by the one JsonUtility returns.
		this.Response = JsonUtility.FromJson<TakeoverCreateResponse>(http.JsonData["ret"].ToJson());
	}
}
