/*
 * Sends an empty request to "battle/cancel" and reads back a status. Startup must run before
 * RequestStart so ParseResponseData is registered as the success action; it requires a "ret" key
 * in the response JSON, throwing ApplicationException when absent, and deserializes that object
 * into Response.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトルの確認画面でやめるを押したとき使用
/// </summary>
public class BattleCancelApi : RequestApi
{

    /// <summary>
    /// リクエストデータ
    /// </summary>
    /// 
    [Serializable]
    public class BattleCancelRequest
    {
    }
    public BattleCancelRequest Request { get; set; }

	/// <summary>
	/// レスポンスデータ
	/// </summary>
    [Serializable]
    public class BattleCancelResponse
    {
		//ステータス
        public int status;
    }
    public BattleCancelResponse Response { get; set; }
    
    
    /// <summary>
    /// スタートアップ
    /// </summary>
    public void Startup()
    {
		// Null registers no failure handler of this class's own; Response is only set on the
		// success path.
		SetFailAction(null);
		SetSuccessAction(ParseResponseData);
    }

    /// <summary>
    /// リクエスト開始
    /// </summary>
    /// <returns>The start.</returns>
    public IEnumerator RequestStart()
    {
        yield return RequestStart<BattleCancelRequest>("battle/cancel", Request);
    }

    /// <summary>
    /// レスポンスデータをパースする
    /// </summary>
    public void ParseResponseData(HttpRequest http)
    {
        if (!http.JsonData.Keys.Contains("ret"))
        {
            throw new ApplicationException("http response body not found ret key!!");
        }
        Response = new BattleCancelResponse();
        Response = UnityEngine.JsonUtility.FromJson<BattleCancelResponse>(http.JsonData["ret"].ToJson());
    }
}
