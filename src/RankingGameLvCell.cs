/*
 * Cell for one difficulty entry in the ranking difficulty pager. drawGameLvCell writes the entry's
 * name into _labelGameLv and ignores its other two arguments.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ランキング表示対象難易度セルクラス
/// </summary>
public class RankingGameLvCell : MonoBehaviour
{
    [SerializeField]
    private Text _labelGameLv;

    // ゲーム難易度セルを描画(アセットから作成)
    public void drawGameLvCell(GameLvData.TableInfo gameLvData, RankingManage rankingMgr, GameObject parentObj)
    {
        UITextFactory.setTextUI(_labelGameLv.gameObject, gameLvData.name);
    }
}
