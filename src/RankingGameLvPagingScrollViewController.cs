/*
 * Builds the difficulty pager on the ranking screen, with one RankingGameLvCell per entry of
 * GameLvData.GameLvDataList and arrow buttons that step one page. PageNum equals the number of
 * entries. When a page animation ends, the page index is mapped through getGameLvDataFromIndex to
 * RankingManage.scrollGameLvId. Unlike the car pager, it has no created flag, so each call to
 * createGameLvSelectView runs the whole build again. It also has no OnEndDrag override, so only
 * the animation-end action updates the selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;

/// <summary>
/// ランキングゲーム難易度ページスクロールシステムのコントローラー
/// </summary>
public class RankingGameLvPagingScrollViewController : PagingScrollViewController
{
    private delegate void RecButtonDelegate();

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
    private Dictionary<int, GameObject> _gameLvCellList;

    // 現在選択中のゲームレベル情報を取得
    public void setSelectGameLv(int index)
    {
        // 現在選択されているゲームレベル
        GameLvData.TableInfo gameLvInfo = _rankingMgr.GameLvData.getGameLvDataFromIndex(index);

        // The id is stored as returned, while the cell dictionary below keys the same id cast to
        // int.
        _rankingMgr.scrollGameLvId = gameLvInfo.game_lv_id;
    }

    // ゲームレベル選択画面の作成
    public void createGameLvSelectView()
    {
        // ゲームレベルパーツ選択部の作成
        // ウィンドウの作成
        UISliceWindowFactory.create(_rankingMgr.WindowBack, "UI", (int)Layer.UI, new Vector2(180, 95), string.Empty, 24, TextAnchor.MiddleCenter, Color.white, new Color(0.8117647f, 0.23529412f, 0.23529412f), new Vector3(0f, 0f, 0f), new Vector2(0.5f, 1f), new Vector2(0.5f, 1f), new Vector2(0.5f, 1f), Vector3.one, _WindowParentObj.transform);

        // ゲーム難易度数をページ数に設定する
        PageNum = _rankingMgr.GameLvData.GameLvDataList.Count;

        // ゲーム難易度セルの作成
        _gameLvCellList = new Dictionary<int, GameObject>();
        // Cells follow the Values order of GameLvDataList and are keyed by game_lv_id cast to int.
        // Two entries with the same id make Add throw ArgumentException.
        foreach (GameLvData.TableInfo value in _rankingMgr.GameLvData.GameLvDataList.Values)
        {
            // Only element 0 is used, because exactly one instance is requested.
            GameObject[] gameLvCell = GameObjectFactory.createFromPrefab("RankingGameLvCell", "ObjRankingGameLvCell", 1, "UI", (int)Layer.UI, _scrollContentParentObj.transform);
            _gameLvCellList.Add((int)value.game_lv_id, gameLvCell[0]);

            RankingGameLvCell cellMng = _gameLvCellList[(int)value.game_lv_id].GetComponent<RankingGameLvCell>();
            cellMng.drawGameLvCell(value, _rankingMgr, _gameLvCellList[(int)value.game_lv_id]);
        }

        // 戻るボタン類の作成
        UIImageFactory.setImageUI(_arrowLeftObj, _rankingMgr.LoadSpriteList["ranking_ui_button_yaji_hr"] as Sprite, true);
        Button arrowLeftButton = _arrowLeftObj.AddComponent<Button>();
        arrowLeftButton.onClick.AddListener(() =>
        {
            // Left does nothing on page 0 and right does nothing on page PageNum - 1, so paging
            // never leaves the range of entries.
            if (PageControl.CurrentPageIndex > 0) { MovePage(PageControl.CurrentPageIndex - 1, 0.3f); }
        });
        // iTween swings each arrow 0.05 along x and back in a ping-pong loop, 0.5 per leg, in
        // opposite directions for left and right.
        iTween.MoveBy(_arrowLeftObj, iTween.Hash("x", -0.05f, "time", 0.5f, "loopType", iTween.LoopType.pingPong));

        UIImageFactory.setImageUI(_arrowRightObj, _rankingMgr.LoadSpriteList["ranking_ui_button_yaji_hr"] as Sprite, true);
        Button arrowRightButton = _arrowRightObj.AddComponent<Button>();
        arrowRightButton.onClick.AddListener(() =>
        {
            if (PageControl.CurrentPageIndex < PageNum - 1) { MovePage(PageControl.CurrentPageIndex + 1, 0.3f); }
        });
        iTween.MoveBy(_arrowRightObj, iTween.Hash("x", 0.05f, "time", 0.5f, "loopType", iTween.LoopType.pingPong));

        // 矢印オブジェクトの表示設定
        setActiveArrowObj();

        // スクロールアニメーション終了時に行う処理を登録する
        SetAnimationEndAction(() => {
            // ゲームレベル情報を更新
            setSelectGameLv(PageControl.CurrentPageIndex);

            // 矢印オブジェクトの表示設定
            setActiveArrowObj();
        });
    }

    /// <summary>
    /// 矢印オブジェクトの表示設定
    /// </summary>
    public void setActiveArrowObj()
    {
        // This uses the same edge rule as the car pager. On the first or last page, that side's
        // arrow is pushed 500 below its current y and the other arrow goes to y 0. On a middle
        // page both arrows go to y 0.
        _arrowLeftObj.SetActive(true);
        _arrowRightObj.SetActive(true);

        Vector3 arrowLeftPos = _arrowLeftObj.transform.localPosition;
        Vector3 arrowRightPos = _arrowRightObj.transform.localPosition;

        float leftY = 0.0f;
        float rightY = 0.0f;

        if (PageControl.CurrentPageIndex == 0)
        {
            // 左端
            leftY = arrowLeftPos.y - 500.0f;
        }
        else if (PageControl.CurrentPageIndex == PageNum - 1)
        {
            // 右端
            rightY = arrowRightPos.y - 500.0f;
        }

        _arrowLeftObj.transform.localPosition = new Vector3(arrowLeftPos.x, leftY, arrowLeftPos.z);
        _arrowRightObj.transform.localPosition = new Vector3(arrowRightPos.x, rightY, arrowRightPos.z);
    }
}
