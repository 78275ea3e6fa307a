/*
 * Holds the results of one finished battle and the treasure chests earned in it, shared through a
 * singleton. setData copies the server's battle-end response, adds the earned gold to the player's
 * data and records the level result, and setViewAdsGold adds the extra gold granted after an ad.
 * loadTreasureChestData builds the chest table from master data, doubling gold when the booster
 * flag is set, so it must run after setData. calcTakeTreasureChest then turns drop counts into
 * chest entries and gold totals.
 */
using System.Collections.Generic;
using System.Data;
using System;
using UnityEngine;

public class ClearBonusData : Singleton<ClearBonusData>
{
	public struct TreasureChestInfo
	{
		public int treasureChestId;
		public int gold;
		public short weight;
	}

	public long battleLogId;				// バトルログID
	private int _battleNum;                 // バトル実施回数
	private int _adsPlayNum;				// 広告視聴回数
	private long _score;					// スコア（参考）
	private long _gold;						// 獲得ゴールド
	public long reviewRewardFreeGold;       // レビュー報酬額
	private int _clearGameLv;				// ゲームレベルクリアフラグ
	private int _displayAds;				// 広告表示フラグ
	private int _adsType;					// 動画広告種別
	public int viewAdsTreasureNumRate;		// 視聴広告での宝箱ドロップ倍率
	private int _displayReview;				// レビュー表示フラグ
	public int unlockGameLvId;              // 次のゲームレベル解放の有無 0:解放しない / 1以上:解放対象ゲームレベル
	public int canUnlockNextGameLvAds;      // 次のゲームレベル解放の有無（アンロック文言見せるタイプの広告は無い時もあります 0:なし / 1:あり）
	public int isBoost;						// ゲームブースターの有無

	private Dictionary<int, TreasureChestInfo> _treasureChestMasterData;		// 宝箱マスタデータ

	public List<TreasureChestInfo> treasureChestList;
	public int treasureChestNum;
	public int treasureChestGold;			// 宝箱から獲得したゴールド

	/// <summary>
	/// Resets the chest results; calcTakeTreasureChest only starts a fresh list after this has set
	/// the list to null.
	/// </summary>
	public void Init()
	{
		_treasureChestMasterData = new Dictionary<int, TreasureChestInfo>();

		treasureChestList = null;
		treasureChestNum = 0;
		treasureChestGold = 0;
	}

	/**
	 * バトル終了情報を受けて更新します
	 */
	public void setData( BattleEndApi.BattleEndResponse battleEndResponse )
	{
		battleLogId = battleEndResponse.battleLogId;
		_battleNum = battleEndResponse.battleNum;
		_adsPlayNum = battleEndResponse.adsPlayNum;
		_gold = battleEndResponse.gold;
		_score = battleEndResponse.score;
		reviewRewardFreeGold = battleEndResponse.reviewRewardFreeGold;
		_clearGameLv = battleEndResponse.clearGameLv;
		_displayAds = battleEndResponse.displayAds;
		_adsType = battleEndResponse.adsType;
		viewAdsTreasureNumRate = battleEndResponse.viewAdsTreasureNumRate;
		_displayReview = battleEndResponse.displayReview;
		unlockGameLvId = battleEndResponse.unlockGameLvId;
		canUnlockNextGameLvAds = battleEndResponse.canUnlockNextGameLvAds;
		isBoost = battleEndResponse.isBoost;

		UserData user_data = Singleton<UserData>.GetInstance();

		int game_lv = user_data.getSelectGameLv();
		int car_id = user_data.getSelectCarID();
		// Gold is added to the player's total here and again in setViewAdsGold, each time with
		// only the newly granted amount.
		user_data.Gold += this._gold;
		// Passes this battle's running gold total, which setViewAdsGold later sends again with the
		// ad bonus included.
		user_data.updateGameLvData(
			game_lv,
			this._clearGameLv,
			this._score,
			this._gold,
			car_id
			);

		if( _clearGameLv == 1 )
		{
			// ゲームレベルクリアを記録
			TapjoyTrackEvent.gameLvCleared( game_lv );
		}
		TapjoyTrackEvent.battleStartNum( _battleNum );
	}

	/**
	 *デバッグ用の更新
	 */
	public void setDebugData()
	{
		// Only fills the fields with fixed sample values; unlike setData, it leaves the player's
		// data and tracking untouched.
		battleLogId = 0;
		_battleNum = 1;         // バトル実施回数
		_adsPlayNum = 1;		// 広告視聴回数
		_gold = 10000;			// 獲得ゴールド
		_score = 10000;			// スコア
		reviewRewardFreeGold = 100;
		_clearGameLv = 1;		// ゲームレベルクリアフラグ
		_displayAds = 1;		// 広告表示フラグ
		_adsType = 1;			// 動画広告種別
		viewAdsTreasureNumRate = 3;		// 視聴広告での宝箱ドロップ倍率
		_displayReview = 1;		// レビュー表示フラグ
		unlockGameLvId = 0;
		canUnlockNextGameLvAds = 0;
		isBoost = 0;
	}

	/// <summary>
	/// ボーナスを２倍にするときにゴールドを設定
	/// </summary>
	/// <param name="battleViewAdsResponse"></param>
	public void setViewAdsGold( BattleViewAdsApi.BattleViewAdsResponse battleViewAdsResponse )
	{
		// The bonus raises both this battle's total and the player's gold; for example, 500 earned
		// plus 500 added makes 1000 here.
		_gold += battleViewAdsResponse.addGold;

		UserData user_data = Singleton<UserData>.GetInstance();

		int game_lv = user_data.getSelectGameLv();
		int car_id = user_data.getSelectCarID();
		user_data.Gold += battleViewAdsResponse.addGold;
		user_data.updateGameLvData(
			game_lv,
			this._clearGameLv,
			this._score,
			this._gold,
			car_id
			);

		unlockGameLvId = battleViewAdsResponse.unlockGameLvId;

		// The count sent is the one from the battle-end response plus this view, and since
		// _adsPlayNum is not updated, repeated calls send the same number.
		int view_ads_num = _adsPlayNum + 1;
		TapjoyTrackEvent.viewAdsNum( view_ads_num );
	}

	/// <summary>
	/// 宝箱のマスタデータを読み込む
	/// </summary>
	public void loadTreasureChestData()
	{
		_treasureChestMasterData = new Dictionary<int, TreasureChestInfo>();

		// 宝箱のドロップを確定させる
		DataTable dt = Singleton<lm_treasure_chest>.GetInstance().getTreasureChestData();
		foreach( DataRow row in dt.Rows )
		{
			int treasureChestId = Convert.ToInt32( row["treasure_chest_id"] );
			int gold = Convert.ToInt32( row["gold"] );
			short weight = Convert.ToInt16( row["weight"] );
			// isBoost is set by setData, so loading before setData uses an earlier or default
			// value for the doubling.
			if( isBoost != 0 )
			{
				gold *= 2;		// ゲームブースター効果分
			}
			// When rows repeat an ID, the first row is kept and later ones are ignored.
			if( !_treasureChestMasterData.ContainsKey(treasureChestId) )
			{
				TreasureChestInfo treasureChestInfo;
				treasureChestInfo = new TreasureChestInfo();

				treasureChestInfo.treasureChestId = treasureChestId;
				treasureChestInfo.gold = gold;
				treasureChestInfo.weight = weight;

				_treasureChestMasterData.Add(treasureChestId, treasureChestInfo);
			}
		}
	}

	/// <summary>
	/// 宝箱ID指定でマスタデータ取得
	/// </summary>
	/// <param name="treasureChestId"></param>
	public TreasureChestInfo getTreasureChestInfo( int treasureChestId )
	{
		// An unknown ID returns a zeroed struct (ID 0, gold 0, weight 0) rather than failing.
		TreasureChestInfo treasureChestInfo = new TreasureChestInfo();

		if( _treasureChestMasterData.ContainsKey( treasureChestId ) )
		{
			treasureChestInfo = _treasureChestMasterData[treasureChestId];
		}

		return treasureChestInfo;
	}

	/// <summary>
	/// 獲得した宝箱を計算する
	/// </summary>
	/// <param name="dropDic"></param>
	public void calcTakeTreasureChest( Dictionary<int, int> dropDic )
	{
		// Results accumulate across calls until Init sets the list back to null.
		if(treasureChestList == null)
		{
			treasureChestList = new List<TreasureChestInfo>();
			treasureChestNum = 0;
			treasureChestGold = 0;
		}

		foreach(int treasureChestId in dropDic.Keys)
		{
			if( _treasureChestMasterData.ContainsKey( treasureChestId ) )
			{
				int gold = _treasureChestMasterData[treasureChestId].gold;
				short weight = _treasureChestMasterData[treasureChestId].weight;

				// Chests worth less than 1 gold, and IDs missing from the master table, are left
				// out of the list, the count and the gold.
				if(gold >= 1)
				{
					for(int i = 0; i < dropDic[treasureChestId]; i++)
					{
						TreasureChestInfo treasureChestInfo;
						treasureChestInfo = new TreasureChestInfo();
						treasureChestInfo.treasureChestId = treasureChestId;
						treasureChestInfo.gold = gold;
						treasureChestInfo.weight = weight;
						treasureChestList.Add(treasureChestInfo);
					}

					treasureChestNum += dropDic[treasureChestId];
					// For example, a drop of 2 for a chest worth 50 adds two entries, 2 to the
					// count and 100 gold.
					treasureChestGold += gold * dropDic[treasureChestId];
				}
			}
		}

		// Only the count is capped at 250; the list and the gold total keep every chest.
		treasureChestNum = Mathf.Min(treasureChestNum, 250);
	}

	/// <summary>
	/// 動画広告種別
	/// </summary>
	public int AdsType
	{
		get { return _adsType; }
	}

	/// <summary>
	/// 広告発生条件
	/// </summary>
	/// <returns></returns>
	public bool isOccurrenceAds()
	{
		// Only the exact value 1 turns the ad on; any other value means no ad.
		if(_displayAds == 1)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// レビュー発生条件
	/// </summary>
	/// <returns></returns>
	public bool isOccurrenceReview()
	{
		return _displayReview == 1 ? true : false;
	}
}
