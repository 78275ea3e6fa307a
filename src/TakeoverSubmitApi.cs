/*
 * Wraps the takeover/submit call: it sends the code in Request and reads the ret object of the
 * reply into Response with userId, key, iv and status. Startup must run before RequestStart so
 * that ParseResponseData is the success handler. ParseResponseData throws ApplicationException
 * when the reply has no ret key.
 */
using System;
using System.Collections;
using UnityEngine;

public class TakeoverSubmitApi : RequestApi
{
	[Serializable()]
	public class TakeoverSubmitRequest
	{
		public System.String code;
	}

	[Serializable()]
	public class TakeoverSubmitResponse
	{
		public System.Int32 userId;
		public System.String key;
		public System.String iv;
		public System.Int32 status;
	}

	//!! TakeoverSubmitResponse.Status !!
	public const System.Int32 TAKEOVER_SUBMIT_API_RESPONSE_SUCCESS = 0;
	/// <summary>
	/// Callers compare Response.status with these values; a status of zero means success.
	/// </summary>
	public const System.Int32 TAKEOVER_SUBMIT_API_RESPONSE_FAILED_CODE = 1;
	public const System.Int32 TAKEOVER_SUBMIT_API_RESPONSE_FAILED_VALID_TIME = 2;

	private TakeoverSubmitRequest _request;
	private TakeoverSubmitResponse _response;

	public TakeoverSubmitRequest Request
	{
		set { _request = value; }
		get { return _request; }
	}

	public TakeoverSubmitResponse Response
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
		yield return this.RequestStart<TakeoverSubmitRequest>("takeover/submit", Request);
	}

	public void ParseResponseData(HttpRequest http) 
	{
		if (!http.JsonData.Keys.Contains("ret")) 
		{
			throw new System.ApplicationException("http response body not found ret key!!");
		}
		this.Response = new TakeoverSubmitResponse();
		this.Response = JsonUtility.FromJson<TakeoverSubmitResponse>(http.JsonData["ret"].ToJson());
	}
}
