using System;
using UnityEngine;

/// <summary>
/// banner MasterResponseJson
/// </summary>
[Serializable]
public class BannerResponse
{
	public int bannerId;
	public int bannerType;
	public int bannerImageId;
	public string url;
	/// <summary>
	/// All fields default to zero or an empty url when missing from the master JSON.
	/// </summary>
	public int rate;


    /// <summary>
    /// コンストラクタ
    /// </summary>
	public BannerResponse()
	{
		bannerId = 0;
		bannerType = 0;
		bannerImageId = 0;
		url = string.Empty;
		rate = 0;
	}

	/// <summary>
	/// Jsonデータへのパーサー
	/// </summary>
	/// <returns>The json parser.</returns>
	public string ToJson()
	{
		// Passing true makes the JSON pretty-printed.
		return JsonUtility.ToJson(this, true);
	}
}
