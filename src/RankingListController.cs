/*
 * Feeds the ranking table. LoadData rebuilds the rows from RankingData.RankingDataList,
 * LoadDataAdd appends rows from a further page, and Update asks RankingManage for more rows when
 * the last row is reached. Every row is 60 high.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;

/// <summary>
/// ランキングリストビューのビューコントローラー
/// </summary>
[RequireComponent (typeof(ScrollRect))]
public class RankingListController : TableViewController<RankingCellData>
{
	[SerializeField]
	private RankingManage _rankingMgr;
	[SerializeField]
	private RankingNavigationViewController _navigationView;
	/// <summary>
	/// Update sets this flag and never clears it, so it asks for another page only after the flag
	/// has been reset elsewhere.
	/// </summary>
	public bool isListAdd = false;
	
	/// <summary>
	/// スクロールビューのタイトルテキスト
	/// </summary>
	public override string Title {
		get { return "Ranking"; }
	}

	/// <summary>
	/// リストに表示するデータを入力
	/// </summary>
	public void LoadData()
	{
		_tableData = new List<RankingCellData>();
		int rankingDataCount = _rankingMgr.RankingData.RankingDataList.Count;

		// The loop reads indexes 1 to Count, so entries must be stored at exactly those indexes.
		for ( int i = 1; i <= rankingDataCount; i++ )
		{
			var data = new RankingCellData();
			data.windowRank = _rankingMgr.WindowBack;
			data.rank = _rankingMgr.RankingData.RankingDataList[i].rank.ToString();
			data.value = Common.getValueCommaStr(_rankingMgr.RankingData.RankingDataList[i].score);
			data.unit = _rankingMgr.TextData.getTextData("RANKING_LABEL_SCORE_UNIT");
			data.userInfo = string.Format("{0} | {1}", _rankingMgr.RankingData.RankingDataList[i].name, _rankingMgr.RankingData.RankingDataList[i].country);
			_tableData.Add(data);
		}
		UpdateContentSize();
	}

	/// <summary>
	/// リストに表示するデータを追加
	/// </summary>
	public void LoadDataAdd()
	{
		if( (_tableData == null ) )
		{
			_tableData = new List<RankingCellData>();
		}

		int rankingDataCount = _rankingMgr.RankingData.RankingDataList.Count;
		
		for ( int i = 1; i <= rankingDataCount; i++ )
		{
			var data = new RankingCellData();
			data.windowRank = _rankingMgr.WindowBack;
			// When the entry's rank is not above offset, offset is added to give an absolute rank.
			// For example, offset 100 and rank 3 give 103, while rank 150 with offset 100 stays
			// 150.
			int rank = _rankingMgr.RankingData.offset >= _rankingMgr.RankingData.RankingDataList[i].rank ? _rankingMgr.RankingData.offset + _rankingMgr.RankingData.RankingDataList[i].rank : _rankingMgr.RankingData.RankingDataList[i].rank;
			data.rank = rank.ToString();
			data.value = Common.getValueCommaStr(_rankingMgr.RankingData.RankingDataList[i].score);
			data.unit = _rankingMgr.TextData.getTextData("RANKING_LABEL_SCORE_UNIT");
			data.userInfo = string.Format("{0} | {1}", _rankingMgr.RankingData.RankingDataList[i].name, _rankingMgr.RankingData.RankingDataList[i].country);
			_tableData.Add(data);
		}
		UpdateContentSize();
	}
	
	/// <summary>
	/// リストの表示
	/// </summary>
	protected override float CellHeightAtIndex(int index)
	{
		const float TABLE_CELL_HEIGHST = 60f;
		return TABLE_CELL_HEIGHST;
	}

	/// <summary>
	/// Each frame refreshes the cells. More rows are requested only when cells exist, the last cell
	/// shows the last row, the list is shorter than MAX_RANKING_LIST_NUM and no request is pending;
	/// the current row count is passed as the start position.
	/// </summary>
	private void Update(){
		// セル更新
		UpdateContents();

		// リストマックスに達しているかどうかの判定
		if (Cells.Count > 0 && Cells.Last.Value.DataIndex == _tableData.Count - 1 && _tableData.Count < GameLib.Def.MAX_RANKING_LIST_NUM && !isListAdd)
		{
			DebugLogger.Log("Ranking Cell Bottom!!! " + (_tableData.Count - 1));
			isListAdd = true;
			_rankingMgr.exeRankingListAdd (_tableData.Count);
		}
	}
	/// <summary>
	/// ランキングリストのセルをタップ
	/// </summary>
	public void OnPressCell(RankingListCell cell){
	}
}
