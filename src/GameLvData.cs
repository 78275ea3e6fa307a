/*
 * Caches the game-level rows from the lm_game_lv_data table in a dictionary keyed by level ID.
 * loadGameLvData has to run before any lookup, because the getters index _gameLvDataList directly.
 * The selected-level helpers go through UserData.SelectGameLv to give the return wave, whether the
 * current wave allows returning, and the score change rate. isBuy combines UserData progress and
 * gold with the level's cost.
 */
using System;
using System.Collections.Generic;
using System.Data;

public class GameLvData : Singleton<GameLvData>
{	
	/// <summary>
	/// ゲームレベルの状態
	/// </summary>
	public enum STATE
	{
		UNPURCHASED,	/// 未購入
		PURCHASED,		/// 購入済み
		CLEARED			/// クリア済み
	}

	/// <summary>
	/// ゲームレベル情報構造体
	/// </summary>
	public struct TableInfo
	{
		public byte game_lv_id;			/// ゲームレベルID
		public string name;				/// 名称
		public string table_name;		/// 静的テーブル名
		public UInt16 wave;				/// 帰投ウェーブ
		public float score_change_rate;	/// スコア変化量
		public byte cost_type;			/// 購入物のタイプ（1=ゴールド、2=クリスタル）
		public uint cost;				/// コスト
	}

	/// <summary>
	/// ゲームレベル情報リスト
	/// </summary>
	private Dictionary<int, TableInfo> _gameLvDataList;
	public Dictionary<int, TableInfo> GameLvDataList
	{
		get { return _gameLvDataList; }
	}
	
	/// <summary>
	/// ゲームレベル情報読み込み
	/// </summary>
	public void loadGameLvData()
	{
		// Loads only once; later calls keep the first result even if the table changes.
		if( _gameLvDataList != null )
		{
			return;
		}

		// 情報作成
		_gameLvDataList = new Dictionary<int, TableInfo>();
		DataTable data_table = Singleton<lm_game_lv_data>.GetInstance().getGameLvDataAll();
		int data_table_num = data_table.Rows.Count;
		for(int i=0; i<data_table_num; ++i)
		{
			DataRow row = data_table.Rows[i];
			TableInfo info;
			info.game_lv_id = Convert.ToByte(row["game_lv_id"]);
			info.name = Convert.ToString(row["name"]);
			info.table_name = Convert.ToString(row["table_name"]);
			info.wave = Convert.ToUInt16(row["wave"]);
			// The table stores the rate in ten-thousandths as an integer: 15000 becomes 1.5.
			info.score_change_rate = Convert.ToUInt16(row["score_change_rate"])/10000f;
			info.cost_type = Convert.ToByte(row["cost_type"]);
			info.cost = Convert.ToUInt32(row["cost"]);
			// Dictionary.Add throws if two rows share a game_lv_id.
			_gameLvDataList.Add(info.game_lv_id, info);
		}
	}

	/// <summary>
	/// 選択中のゲームレベル情報取得
	/// </summary>
	/// <returns>情報</returns>
	public TableInfo getSelectGameLvData()
	{
		return getGameLvData(Singleton<UserData>.GetInstance().SelectGameLv);
	}

	/// <summary>
	/// ゲームレベル情報取得
	/// </summary>
	/// <param name="gameLv">ゲームレベル</param>
	/// <returns>情報</returns>
	public TableInfo getGameLvData(int gameLv)
	{
		if( ! _gameLvDataList.ContainsKey(gameLv) )
		{
			// An unknown level yields a default struct with ID 0, null strings and wave 0, so
			// checkReturnWave then compares the wave against 0.
			return new TableInfo();
		}
		return _gameLvDataList[gameLv];
	}

	/// <summary>
	/// ゲームレベル情報取得（Indexから）
	/// </summary>
	/// <param name="index">インデックス</param>
	/// <returns>情報</returns>
	public TableInfo getGameLvDataFromIndex(int index)
	{
		int tmpIndex = 0;
		// The index counts along the dictionary's enumeration order; an index past the end returns
		// the default struct.
		foreach(TableInfo info in GameLvDataList.Values)
		{
			if(tmpIndex == index)
			{
				return info;
			}
			tmpIndex += 1;
		}
		return new TableInfo();
	}

	/// <summary>
	/// ゲームレベルの名称を取得
	/// </summary>
	/// <param name="game_lv">ゲームレベル</param>
	/// <returns>名称</returns>
	public string getName(byte game_lv)
	{
		// Unlike getGameLvData, this getter and getTableName index directly and throw
		// KeyNotFoundException for an unknown level.
		return _gameLvDataList[game_lv].name;
	}

	/// <summary>
	/// ゲームレベルの静的テーブル名を取得
	/// </summary>
	/// <param name="game_lv">ゲームレベル</param>
	/// <returns>テーブル名</returns>
	public string getTableName(byte game_lv)
	{
		return _gameLvDataList[game_lv].table_name;
	}

	/// <summary>
	/// 帰投ウェーブ取得
	/// </summary>
	/// <returns>ウェーブ数</returns>
	public UInt16 getReturnWave()
	{
		return getSelectGameLvData().wave;
	}

	/// <summary>
	/// 帰投可能か
	/// </summary>
	/// <returns>可能の場合はtrue</returns>
	public bool checkReturnWave()
	{
		TableInfo info = getSelectGameLvData();
		if( Singleton<UserData>.GetInstance().Wave >= info.wave )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 選択中のゲームレベルのスコア変化率情報を取得
	/// </summary>
	/// <returns>スコア変化率</returns>
	public float getChangeRate()
	{
		return getSelectGameLvData().score_change_rate;
	}

	/// <summary>
	/// 購入可能かを判定
	/// </summary>
	/// <param name="gameLvId">ゲームレベルID</param>
	/// <returns>不可能の場合はfalse</returns>
	public bool isBuy(int gameLvId)
	{
		UserData userData = Singleton<UserData>.GetInstance();
		if( userData.isProgressGameLv(gameLvId) )
		{
			DebugLogger.Log("isBuy already bought");
			return false;
		}
		if( ! GameLvDataList.ContainsKey(gameLvId) )
		{
			DebugLogger.Log("isBuy no data");
			return false;
		}

		long gold = userData.getGoldSum();
		// The purchase is allowed when gold equals the cost exactly.
		if( gold < GameLvDataList[gameLvId].cost )
		{
			DebugLogger.Log("isBuy enough gold");
			return false;
		}
		return true;
	}
}
