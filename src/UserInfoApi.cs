/*
 * Wraps the user/info call. systemLanguage goes out, and the ret object comes back as id, name,
 * currencies, selected level and car, age type, and lists of levels, cars and banners. Startup
 * must run before RequestStart to set ParseResponseData as the success handler, which throws
 * ApplicationException when ret is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UserInfoApi : RequestApi
{
	[Serializable()]
	public class UserInfoRequest
	{
		public System.Int32 systemLanguage;
	}

	[Serializable()]
	public class UserInfoResponse
	{
		public System.Int64 userId;
		public System.String userName;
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

		//!! UserInfoApi.UserInfoResponse !!
		public UserInfoResponse()
		{
			// Ids default to -1 and lists to empty, so code can iterate a freshly constructed
			// object without a null check.
			this.userId = -1;
			this.gameLvId = -1;
			this.gold = 0;
			this.freeIngot = 0;
			this.ingot = 0;
			this.gameLvs = new List<GameLvResponse>();
			this.cars = new List<CarResponse>();
			this.banners = new List<BannerResponse>();
		}

	}

	private UserInfoRequest _request;
	private UserInfoResponse _response;

	public UserInfoRequest Request
	{
		set { _request = value; }
		get { return _request; }
	}

	public UserInfoResponse Response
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
		yield return this.RequestStart<UserInfoRequest>("user/info", Request);
	}

	public void ParseResponseData(HttpRequest http) 
	{
		if (!http.JsonData.Keys.Contains("ret")) 
		{
			throw new System.ApplicationException("http response body not found ret key!!");
		}
		this.Response = new UserInfoResponse();
		this.Response = JsonUtility.FromJson<UserInfoResponse>(http.JsonData["ret"].ToJson());
	}
}
