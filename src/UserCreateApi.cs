/*
 * Wraps the user/create call. The request carries systemLanguage, and the ret object of the reply
 * fills a UserCreateResponse with the new user's id, key, iv, currencies and selections, plus
 * lists of game levels, cars and banners. Startup must run before RequestStart so that
 * ParseResponseData is the success handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UserCreateApi : RequestApi
{
	[Serializable()]
	public class UserCreateRequest
	{
		public System.Int32 systemLanguage;
	}

	[Serializable()]
	public class UserCreateResponse
	{
		public System.Int64 userId;
		public System.String userName;
		public System.String key;
		public System.String iv;
		public System.Int32 gameLvId;
		public System.Int64 gold;
		public System.Int64 freeIngot;
		public System.Int64 ingot;
		public System.Int32 selectGameLv;
		public System.Int32 selectCarId;
		public List<GameLvResponse> gameLvs;
		public List<CarResponse> cars;
		public System.Int32 ageType;
		public List<BannerResponse> banners;

		//!! UserCreateResponse.UserCreateResponse !!
		public UserCreateResponse()
		{
			// The defaults mark unset data: ids are -1, currencies are zero, key and iv are empty,
			// and lists are empty rather than null.
			this.userId = -1;
			this.key = System.String.Empty;
			this.iv = System.String.Empty;
			this.gameLvId = -1;
			this.gold = 0;
			this.freeIngot = 0;
			this.ingot = 0;
			this.gameLvs = new List<GameLvResponse>();
			this.cars = new List<CarResponse>();
			this.banners = new List<BannerResponse>();
		}

	}

	private UserCreateRequest _request;
	private UserCreateResponse _response;

	public UserCreateRequest Request
	{
		set { _request = value; }
		get { return _request; }
	}

	public UserCreateResponse Response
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
		yield return this.RequestStart<UserCreateRequest>("user/create", Request);
	}

	public void ParseResponseData(HttpRequest http) 
	{
		if (!http.JsonData.Keys.Contains("ret")) 
		{
			throw new System.ApplicationException("http response body not found ret key!!");
		}
		this.Response = new UserCreateResponse();
		// A reply without a ret key throws ApplicationException before Response is touched;
		// otherwise Response is replaced by the parsed object.
		this.Response = JsonUtility.FromJson<UserCreateResponse>(http.JsonData["ret"].ToJson());
	}
}
