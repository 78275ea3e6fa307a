/*
 * Builds the car pager on the ranking screen. createCarSelectView creates the window, one
 * RankingCarCell per entry of GarageData.CarDataList drawn from that car's level-1 data, and left
 * and right arrow buttons that step one page. PageNum equals the number of cars, and after each
 * drag or page animation the current page index is turned into a car id stored in
 * RankingManage.scrollCarId. _createFlg makes every call after the first return at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UI;

/// <summary>
/// ランキング表示車両ページスクロールシステムのコントローラー
/// </summary>
public class RankingCarPagingScrollViewController : PagingScrollViewController
{
	[SerializeField]
	private RankingManage _rankingMgr;
	[SerializeField]
	private GameObject _WindowParentObj;
	[SerializeField]
	private GameObject _scrollContentParentObj;
	[SerializeField]
	private GameObject _arrowParentObj;
	[SerializeField]
	private GameObject _arrowLeftObj;
	[SerializeField]
	private GameObject _arrowRightObj;
	private Dictionary<int, GameObject> _carCellList;
	bool _createFlg;
	
	// 現在選択中の車両情報を取得
	public void setSelectCarId(int index)
	{
		// 現在選択されている車両
		GarageData.CarInfo info = _rankingMgr.GarageData.getCarDataFromIndex(index, 1);

		// getCarDataFromIndex is asked for level 1, the same car_lv used when the cells are built.
		_rankingMgr.scrollCarId = (int)info.carData.car_id;
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		base.OnEndDrag (eventData);

		// The selection is read only after base.OnEndDrag has handled the drag. The animation-end
		// action registered below sets it again.
		setSelectCarId(PageControl.CurrentPageIndex);
	}

	// 車両セレクト画面の作成
	public void createCarSelectView()
	{
		// 既に作成していたら処理を抜ける
		if (_createFlg)
		{
			return;
		}
		// 車両情報
		Dictionary<int, Dictionary<int, GarageData.CarInfo>> carDataList = _rankingMgr.GarageData.CarDataList;
		
		// 車両パーツ選択部の作成
		// ウィンドウの作成
		UISliceWindowFactory.create(_rankingMgr.WindowBack, "UI", (int) Layer.UI ,new Vector2(180, 95), string.Empty, 24, TextAnchor.UpperCenter, Color.white, new Color(0.8117647f, 0.23529412f, 0.23529412f), new Vector3(0f, 0f, 0f), new Vector2(0.5f, 1f), new Vector2(0.5f, 1f), new Vector2(0.5f, 1f), Vector3.one, _WindowParentObj.transform);
		
		// 車両数をページ数に設定する
		PageNum = carDataList.Count;
		
		// 車両セルの作成
		_carCellList = new Dictionary<int, GameObject> ();
		// Cells are created in the dictionary's key order. Each key maps to that car's per-level
		// dictionary, and indexing it with car_lv throws if a car has no level-1 entry.
		foreach (int key in carDataList.Keys)
		{
			const int car_lv = 1;
			// createFromPrefab is asked for one instance, so only element 0 is used.
			GameObject[] carCell = GameObjectFactory.createFromPrefab("RankingCarCell", "ObjRankingCarCell", 1, "UI", (int) Layer.UI , _scrollContentParentObj.transform);
			_carCellList.Add(key, carCell[0]);
			
			RankingCarCell cellMng = _carCellList[key].GetComponent<RankingCarCell>();
			cellMng.drawCarCell(carDataList[key][car_lv], _rankingMgr, _carCellList[key]);
		}
		
		// 戻るボタン類の作成
		UIImageFactory.setImageUI(_arrowLeftObj, _rankingMgr.LoadSpriteList["ranking_ui_button_yaji_hr"] as Sprite, true);
		Button arrowLeftButton = _arrowLeftObj.AddComponent<Button>();
		arrowLeftButton.onClick.AddListener(() => {
			// The arrows stay in range: left does nothing on page 0, right does nothing on page
			// PageNum - 1, and each moves one page, passing 0.3f to MovePage.
			if (PageControl.CurrentPageIndex > 0) { MovePage(PageControl.CurrentPageIndex - 1,0.3f); }
		});
		// iTween moves each arrow 0.05 along x and back in a ping-pong loop, 0.5 per leg; the
		// right arrow moves the opposite way.
		iTween.MoveBy(_arrowLeftObj, iTween.Hash("x", -0.05f, "time", 0.5f, "loopType", iTween.LoopType.pingPong));
		
		UIImageFactory.setImageUI(_arrowRightObj, _rankingMgr.LoadSpriteList["ranking_ui_button_yaji_hr"] as Sprite, true);
		Button arrowRightButton = _arrowRightObj.AddComponent<Button>();
		arrowRightButton.onClick.AddListener(() => {
			if (PageControl.CurrentPageIndex < PageNum - 1) { MovePage(PageControl.CurrentPageIndex + 1,0.3f); }
		});
		iTween.MoveBy(_arrowRightObj, iTween.Hash("x", 0.05f, "time", 0.5f, "loopType", iTween.LoopType.pingPong));
		
		// 矢印オブジェクトの表示設定
		setActiveArrowObj();

		// 既に作成済みにする
		_createFlg = true;

		// スクロールアニメーション終了時に行う処理を登録する
		SetAnimationEndAction(() => {
			// 独自の車両情報を更新
			setSelectCarId(PageControl.CurrentPageIndex);

			// 矢印オブジェクトの表示設定
			setActiveArrowObj();
		});
	}

	/// <summary>
	/// 矢印オブジェクトの表示設定
	/// </summary>
	public void setActiveArrowObj()
	{
		// An edge arrow is hidden by moving it 500 below its current y, not by deactivating it,
		// and any other arrow is placed at y 0. For example, on page 0 with the left arrow at y 0,
		// it moves to -500 and the right arrow goes to 0. With only one page, only the left arrow
		// moves, because the first branch wins.
		_arrowLeftObj.SetActive(true);
		_arrowRightObj.SetActive(true);

		Vector3 arrowLeftPos = _arrowLeftObj.transform.localPosition;
		Vector3 arrowRightPos = _arrowRightObj.transform.localPosition;

		float leftY = 0.0f;
		float rightY = 0.0f;
		
		if( PageControl.CurrentPageIndex == 0 ) {
			// 左端
			leftY = arrowLeftPos.y - 500.0f;
		} else if( PageControl.CurrentPageIndex == PageNum - 1) {
			// 右端
			rightY = arrowRightPos.y - 500.0f;
		}
		
		_arrowLeftObj.transform.localPosition = new Vector3(arrowLeftPos.x, leftY, arrowLeftPos.z);
		_arrowRightObj.transform.localPosition = new Vector3(arrowRightPos.x, rightY, arrowRightPos.z);
	}
}
