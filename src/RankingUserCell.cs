/*
 * Shows the player's own ranking row from RankingData.UserRankingData: the rank (0 or below shows
 * "-"), the comma-formatted score, the score unit and "name | country". RankingManage calls
 * UpdateContent after every ranking fetch, so only the first call builds the window frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankingUserCell : MonoBehaviour 
{
    //=============================================================================
    /*!
     * メンバ変数
     */
    //=============================================================================
    
    [SerializeField]
    private RankingManage   _rankingMgr;

    [SerializeField]
    private GameObject  _windowParentObj;
    [SerializeField]
    private Text        _rankLabel;
    [SerializeField]
    private Text        _valueLabel;
    [SerializeField]
    private Text        _unitLabel;
    [SerializeField]
    private Text        _userInfoLabel;

    //非アクティブでもUnity上で読み込みされてしまう事が判明したので、非アクティブ　→　UI生成　→　アクティブとする
    private bool        _createFlg = false;


    public void UpdateContent()
    {
        RankingData.TableInfo userData = _rankingMgr.RankingData.UserRankingData;

        // _createFlg keeps repeated updates from stacking another frame under _windowParentObj.
        // The frame uses RankingManage.WindowBack, which must already be sliced.
        if(!_createFlg)
        {
            UISliceWindowFactory.create(
                _rankingMgr.WindowBack,
                "UI",
                (int)Layer.UI,
                new Vector2(85, 48),
                string.Empty,
                14,
                TextAnchor.MiddleCenter,
                Color.black,
                new Color(1f, 0.7607843f, 0f),
                Vector3.zero,
                new Vector2(0.5f, 0.5f),
                new Vector2(0.5f, 0.5f),
                new Vector2(0.5f, 0.5f),
                Vector3.one,
                _windowParentObj.transform
            );
            _createFlg = true;
        }

        //順位の表示
        _rankLabel.text = userData.rank <= 0 ? "-" : userData.rank.ToString();

        //スコアの表示
        _valueLabel.text = Common.getValueCommaStr(userData.score);

        //スコア単位
        _unitLabel.text = _rankingMgr.TextData.getTextData("RANKING_LABEL_SCORE_UNIT");

        //ユーザー情報の表示
        string name = _rankingMgr.RankingData.UserRankingData.name;
        // A null or empty ranking name falls back to the local UserName. For example, name "" and
        // country JP gives "UserName | JP".
        _userInfoLabel.text = string.Format("{0} | {1}", (string.IsNullOrEmpty(name) == true ? Singleton<UserData>.GetInstance().UserName : name) ,_rankingMgr.RankingData.UserRankingData.country);
    }
}
