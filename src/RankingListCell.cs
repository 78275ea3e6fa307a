/*
 * Holds and draws one ranking row. RankingCellData carries the window sprites and four display
 * strings, and RankingListCell copies those strings into its labels each time the table assigns it
 * a row. The background window is built once per cell, from the data given on its first
 * UpdateContent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;

public class RankingCellData
{
	/// <summary>
	/// Sprites passed to UISliceWindowFactory.create. RankingListController gives every row the
	/// same RankingManage.WindowBack list.
	/// </summary>
	public List<Sprite> windowRank;
	public string rank = string.Empty;
	public string value = string.Empty;
	public string unit = string.Empty;
	public string userInfo = string.Empty;
}

/// <summary>
/// ランキングリストビューのセル
/// </summary>
public class RankingListCell : TableViewCell<RankingCellData>
{
	[SerializeField]
	private RankingManage _rankingMgr;
	[SerializeField]
	private GameObject _windowParentObj;
	[SerializeField]
	private Text _rankLabel;
	[SerializeField]
	private Text _valueLabel;
	[SerializeField]
	private Text _unitLabel;
	[SerializeField]
	private Text _userInfoLabel;
	
	// セルが作成済みかどうかのフラグ
	private bool _createFlg;
	
	/// <summary>
	/// セルに内容を割り当てる
	/// </summary>
	public override void UpdateContent(RankingCellData itemData)
	{

		// The flag keeps a reused cell from creating a second window, so later rows change only
		// the label texts.
		if (!_createFlg)
		{
			// ウィンドウの作成
			UISliceWindowFactory.create(itemData.windowRank, "UI", (int) Layer.UI ,new Vector2(85, 48), string.Empty, 14, TextAnchor.MiddleCenter, Color.black, new Color(1f, 0.7607843f, 0f), Vector3.zero, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), Vector3.one, _windowParentObj.transform);
		
			// 生成済みにする
			_createFlg = true;
		}

		_rankLabel.text = itemData.rank;

		_valueLabel.text = itemData.value;

		_unitLabel.text = itemData.unit;

		_userInfoLabel.text = itemData.userInfo;
	}
}
