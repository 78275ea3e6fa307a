/*
 * Wraps the user/rename call: Request carries the new name, and the ret object of the reply is
 * parsed into Response. Its success field is compared with the NG and OK constants. Startup must
 * run before RequestStart so that ParseResponseData is the success handler.
 */
using System;
using System.Collections;
using UnityEngine;

public class UserRenameApi : RequestApi
{
	[Serializable()]
	public class UserRenameRequest
	{
		public System.String name;

		public UserRenameRequest()
		{
			// The name starts empty rather than null, so an unset request holds an empty string.
			this.name = System.String.Empty;
		}

	}

	[Serializable()]
	public class UserRenameResponse
	{
		//!! UserRenameResponse.Success !!
		public System.Int32 success;
	}

	//!! UserRenameResponse.Success !!
	public const System.Int32 USER_RENAME_API_RESPONSE_NG = 0;
	public const System.Int32 USER_RENAME_API_RESPONSE_OK = 1;

	private UserRenameRequest _request;
	private UserRenameResponse _response;

	public UserRenameRequest Request
	{
		set { _request = value; }
		get { return _request; }
	}

	public UserRenameResponse Response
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
		yield return this.RequestStart<UserRenameRequest>("user/rename", Request);
	}

	public void ParseResponseData(HttpRequest http) 
	{
		if (!http.JsonData.Keys.Contains("ret")) 
		{
			throw new System.ApplicationException("http response body not found ret key!!");
		}
		this.Response = new UserRenameResponse();
		this.Response = JsonUtility.FromJson<UserRenameResponse>(http.JsonData["ret"].ToJson());
	}
}
