/*
 * Holds the latest ranking results from the ranking list API as a singleton.
 * setRankingDataFromRankingListResponse replaces both the player's own entry and the list, while
 * setRankingDataAddFromRankingListResponse appends further entries to the list. Entries are keyed
 * by rank. The public fields gameLvId, carId, countryType, viewType and offset are not read or
 * written by these methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
//=============================================================================
//=============================================================================
public class RankingData : Singleton<RankingData>
{
	/// <summary>
	/// This stays null until one of the set methods runs, so RankingDataList returns null before
	/// the first response.
	/// </summary>
	private Dictionary<int, TableInfo> _rankingDataList;
	public int gameLvId = GameLib.Def.DEFAULT_GAME_LV_ID;
	public int carId = GameLib.Def.DEFAULT_CAR_ID;
	public int countryType;
	public int viewType;
	public int offset;

	public RankingData()
	{
	}

	TableInfo _userRankingData = new TableInfo();
	public TableInfo UserRankingData
	{
		get{ return _userRankingData; }
	}

	public Dictionary<int, TableInfo> RankingDataList
	{
		get{ return _rankingDataList; }
	}

	/// <summary>
	/// RankingList取得API対応
	/// 取得レスポンスからデータを設定
	/// </summary>
	/// <param name="rankingListResponse">Ranking list response.</param>
	public void setRankingDataFromRankingListResponse( RankingListApi.RankingListResponse rankingListResponse )
	{
		// Both containers are replaced rather than cleared, so a dictionary obtained earlier from
		// RankingDataList keeps its old entries. When the response has no userRanking,
		// UserRankingData is the default struct: rank 0, score 0, and null name and country.
		_userRankingData = new TableInfo();
		_rankingDataList = new Dictionary<int, TableInfo>();

		if( rankingListResponse.userRanking != null )
		{
			_userRankingData.rank = rankingListResponse.userRanking.rank;
			_userRankingData.name = rankingListResponse.userRanking.name;
			_userRankingData.country = rankingListResponse.userRanking.country;
			_userRankingData.score = rankingListResponse.userRanking.score;
		}

		foreach ( RankingListApi.RankingListResponse.RankingInfo rankingInfo in rankingListResponse.rankingList)
		{
			TableInfo info = new TableInfo();

			info.rank = rankingInfo.rank;
			info.name = rankingInfo.name;
			info.country = rankingInfo.country;
			info.score = rankingInfo.score;

			// Dictionary.Add throws ArgumentException when two entries share a rank.
			_rankingDataList.Add( info.rank, info );
		}
	}

	/// <summary>
	/// RankingList取得API対応
	/// 取得レスポンスからデータをランキングリストに追加、_userRankingDataはダミー
	/// </summary>
	/// <param name="rankingListResponse">Ranking list response.</param>
	public void setRankingDataAddFromRankingListResponse( RankingListApi.RankingListResponse rankingListResponse )
	{
        // This method leaves UserRankingData untouched and keeps existing entries. An appended
        // page whose ranks overlap ranks already stored throws at Add.
        if( _rankingDataList == null )
        {
            _rankingDataList = new Dictionary<int, TableInfo>();
        }

		foreach ( RankingListApi.RankingListResponse.RankingInfo rankingInfo in rankingListResponse.rankingList)
		{
			TableInfo info = new TableInfo();

			info.rank = rankingInfo.rank;
			info.name = rankingInfo.name;
			info.country = rankingInfo.country;
			info.score = rankingInfo.score;

			_rankingDataList.Add( info.rank, info );
		}
	}
		
	/// <summary>
	/// TableInfo is a value type, so reading an entry from RankingDataList or UserRankingData
	/// yields a copy, and changing its fields leaves the stored data unchanged.
	/// </summary>
	public struct TableInfo
	{
		public int rank;
		public string name;
		public string country;
		public int score;
	}
}
