/*
 * Fetches the car list and a boostEndTime from "garage/list" using a request type with no fields.
 * Startup must be called before RequestStart so that the reply is parsed into Response.
 */
using System;
using System.Collections.Generic;
using System.Collections;

public class GarageListApi : RequestApi
{
    [Serializable]
    public class GarageListRequest
    {
    }

    [Serializable]
    public class GarageListResponse
    {
        /// <summary>
        /// A struct stored in a List is copied when read, so a changed CarInfo must be written back
        /// to cars by index.
        /// </summary>
        [Serializable]
        public struct CarInfo
        {
            public int carId;
            public int carLv;
        }

        public long boostEndTime;

        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        public List<CarInfo> cars = new List<CarInfo>();
    }

    public GarageListRequest Request { get; set; }
    public GarageListResponse Response { get; set; }

    public void Startup()
    {
        SetFailAction(null);
        SetSuccessAction(ParseResponseData);
    }

    public IEnumerator RequestStart()
    {
        yield return RequestStart("garage/list", Request);
    }

    /// <summary>
    /// Throws ApplicationException when "ret" is missing; otherwise cars and boostEndTime come from
    /// the "ret" object.
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (http.JsonData.Keys.Contains("ret") == false)
        {
            throw new System.ApplicationException("http response body not found ret key!!");
        }

        Response = new GarageListResponse();
        Response = UnityEngine.JsonUtility.FromJson<GarageListResponse>(http.JsonData["ret"].ToJson());
    }
};
