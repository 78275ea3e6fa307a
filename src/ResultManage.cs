/*
 * Drives the end-of-battle result screen: endGame freezes the result code, builds a grid of
 * defeated-enemy tiles plus one treasure-chest tile, and sets the end flag. Update then fades the
 * panel in and hands off to a callback chain. The chain fades the title, staggers the tiles in,
 * shows the score, optionally a boost icon, then the gold, and finally a button that loads the
 * ClearBonus scene. Each step is started by the previous one's coroutine callback, so the order is
 * fixed. nextScene tears down the battle singletons once loading begins.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
public class ResultManage : MonoBehaviour
{
    /// <summary>
    /// Outcome passed to endGame; the implicit values are NONE 0, GOAL 1 and ENEMY_WIN 2, and only
    /// GOAL earns the coin particle and a true flag for BattleEndData.
    /// </summary>
    public enum ResultCode
    {
        NONE = 0,
        GOAL,
        ENEMY_WIN,
    }

    [SerializeField] private Image _boostIcon;

    private CanvasGroup _group;

    /// <summary>
    /// _endFlg gates the fade-in and touch tracking and makes endGame run once; _resultDisplayFlg
    /// is true only while the tile grid is animating.
    /// </summary>
    private bool _endFlg;
    private bool _playerDeadFlg;
    private bool _resultDisplayFlg;

    private Text _resultTitle;

    private Transform _resultTreeParent;
    private ResultTree _resultTree;
    private GameObject _treeItemPrefab;
    private GameObject _sliceWindowPrefab;

    private Text _rewardGoldText;

    public ResultCode endCode { get; private set; }

    /// <summary>
    /// Touch marker created in endGame; Update shows it under the pointer while any touch is down
    /// and hides it on release.
    /// </summary>
    private GameObject _touchGo = null;
    private Transform _touchTr = null;
    private int _touchCount = 0;
    private bool isTouch = false;
    /// <summary>
    /// Needs a CanvasGroup on this object, a "ResultTitle" child, a scene object named "ResultTree"
    /// and both prefabs under Resources; the panel starts fully transparent until endGame is
    /// called.
    /// </summary>
    void Start ()
    {
        _group = gameObject.GetComponent<CanvasGroup>();
        _group.alpha = 0.0f;

        _resultTitle = Common.getChildComponent<Text>(this.gameObject, "ResultTitle");

        endCode = ResultCode.NONE;

        Singleton<BattleData>.GetInstance().setBattleResultManage(this);

        _resultTreeParent = GameObject.Find("ResultTree").transform;
        _resultTree = new ResultTree();

        _treeItemPrefab = (GameObject)Resources.Load("Prefabs/ResultTreeWindowItem");
        _sliceWindowPrefab = (GameObject)Resources.Load("Prefabs/SliceWindow");
    }

    /// <summary>
    /// Runs three independent stages each frame: the panel fade, the tile animation, and pointer
    /// tracking; all are idle until endGame sets _endFlg.
    /// </summary>
    void Update ()
    {
        // Alpha rises 0.15 per frame, so it reaches 1.05 on the seventh frame, is clamped to 1,
        // and displayResultTitle fires exactly once because the alpha check then stays false.
        if(_endFlg && _group.alpha < 1.0f)
        {
            _group.alpha += 0.15f;

            if(_group.alpha >= 1.0f)
            {
                _group.alpha = 1.0f;
                displayResultTitle();
            }
        }

        // Set by onDisplayTree; once every tile reports done, the flag drops so this block runs no
        // more, and the score appears after a 10-frame pause.
        if(_resultDisplayFlg)
        {
            _resultTree.update();

            if(_resultTree.isDisplayEnd())
            {
                _resultDisplayFlg = false;
                StartCoroutine(waitCor(10, displayScoreTitle));
            }
        }

        // Uses Input.touchCount to decide visibility but Input.mousePosition for placement.
        if (_endFlg)
        {
            _touchCount = Input.touchCount;
            if (_touchCount == 0 && isTouch)
            {
                _touchGo.SetActive(false);
                isTouch = false;
            }
            else if (_touchCount > 0)
            {
                isTouch = true;
                if (!_touchGo.activeSelf)
                {
                    _touchGo.SetActive(true);
                }
                // The world point is scaled by 100 into the parent's local units and cast to
                // Vector2, which zeroes z.
                _touchTr.localPosition = (Vector2)(Camera.main.ScreenToWorldPoint(Input.mousePosition) * 100);
            }
        }
    }

    /// <summary>
    /// Adds the game level name and a 380-by-1 line under the title, then fades the title and waits
    /// 5 frames before starting the tile grid.
    /// </summary>
    private void displayResultTitle()
    {
        // ゲームランク表示
        GameObjectFactory.createGameObjectUIText("GameLvName", "UI", (int)Layer.UI, Singleton<GameLvData>.GetInstance().getName(Singleton<UserData>.GetInstance().SelectGameLv), new Vector2(400.0f, 40.0f), 21, TextAnchor.LowerRight, Color.white, Vector3.zero, new Vector2(0.5f, 0.5f), Vector3.one, _resultTitle.transform);

        // 線追加
        GameObject line_go = GameObjectFactory.create("Line", "UI", (int)Layer.UI, _resultTitle.transform);
        RectTransform line_r = line_go.addComponent<RectTransform>();
        line_go.addComponent<Image>();

        line_r.localPosition = new Vector3(0.0f, -20.0f, 0.0f);
        line_r.pivot = new Vector2(0.5f, 0.0f);
        line_r.sizeDelta = new Vector2(380.0f, 1.0f);

        // まずはタイトル表示
        StartCoroutine(fadeInText(_resultTitle.GetComponent<CanvasGroup>(), 5, onDisplayTree));
    }

    /// <summary>
    /// Builds the score label at y -165 with a right-aligned value child, then runs the scale-down
    /// pop; the next step depends on whether a gold boost is active.
    /// </summary>
    private void displayScoreTitle()
    {
        // スコア表示
        GameObject score_go = GameObjectFactory.create("ScoreTitle", "UI", (int)Layer.UI, this.transform);
        RectTransform score_r = score_go.addComponent<RectTransform>();
        UITextFactory.addText(score_go, Singleton<TextData>.GetInstance().data["ResultScore"], 30, new Color(1.0f, 0.76f, 0.0f), Color.clear, TextAnchor.MiddleLeft);
        CanvasGroup score_group = score_go.addComponent<CanvasGroup>();
        score_group.alpha = 0.0f;
        score_r.localPosition = new Vector3(0.0f, -165.0f, 0.0f);
        score_r.sizeDelta = new Vector2(390.0f, 50.0f);

        string text = SingletonMonoBehaviour<RewardManage>.GetInstance().getScoreStr() + " <size=20px>" + Singleton<TextData>.GetInstance().data["ScoreCountName"] + "</size>";
        GameObject score_value_go = GameObjectFactory.create("ScoreValue", "UI", (int)Layer.UI, score_r);
        RectTransform score_value_r = score_value_go.addComponent<RectTransform>();
        UITextFactory.addText(score_value_go, text, 30, Color.white, Color.clear, TextAnchor.MiddleRight);

        score_value_r.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        score_value_r.sizeDelta = new Vector2(390.0f, 50.0f);

        // PlayerPrefs.GetInt returns 0 for a missing key, so an unset boost skips straight to the
        // gold line.
        int now_gold_boost = PlayerPrefs.GetInt("GOLD_BOOST");

        if (now_gold_boost == 0)
        {
            StartCoroutine(displayScoreCor(score_group, 0, displayGoldTitle));
        }
        else
        {
            StartCoroutine(displayScoreCor(score_group, 0, displayBoost));
        }
    }

    /// <summary>
    /// Reuses the serialized _boostIcon, swaps in the boost sprite, and fades it from zero before
    /// showing gold; no extra pause follows the fade.
    /// </summary>
    private void displayBoost()
    {
        GameObject root                 = _boostIcon.gameObject;
        RectTransform boost_r           = root.GetComponent<RectTransform>();
        _boostIcon.sprite = (Sprite)Singleton<StockImageData>.GetInstance().getLoadSpriteData("icon_boost");

        CanvasGroup boost_group         = root.addComponent<CanvasGroup>();
        boost_group.alpha               = 0.0f;

        root.SetActive(true);

        StartCoroutine(fadeInText(boost_group, 0, displayGoldTitle));
    }
    /// <summary>
    /// Places the gold line at y -215, keeps its value Text in _rewardGoldText, and waits 10 frames
    /// after the fade before the button; the coin particle starts at once, not after the fade.
    /// </summary>
    private void displayGoldTitle()
    {
        // ゴールド表示
        GameObject gold_go = GameObjectFactory.create("GoldTitle", "UI", (int)Layer.UI, this.transform);
        RectTransform gold_r = gold_go.addComponent<RectTransform>();
        UITextFactory.addText(gold_go, Singleton<TextData>.GetInstance().data["ResultGold"], 30, new Color(1.0f, 0.76f, 0.0f), Color.clear, TextAnchor.MiddleLeft);
        CanvasGroup gold_group = gold_go.addComponent<CanvasGroup>();
        gold_group.alpha = 0.0f;
        gold_r.localPosition = new Vector3(0.0f, -215.0f, 0.0f);
        gold_r.sizeDelta = new Vector2(380.0f, 50.0f);

        string text = SingletonMonoBehaviour<RewardManage>.GetInstance().getGoldStr() + " <size=23px>" + Singleton<TextData>.GetInstance().data["GoldCountName"] + "</size>";
        GameObject gold_value_go = GameObjectFactory.create("GoldValue", "UI", (int)Layer.UI, gold_r);
        RectTransform gold_value_r = gold_value_go.addComponent<RectTransform>();
        _rewardGoldText = UITextFactory.addText(gold_value_go, text, 30, Color.white, Color.clear, TextAnchor.MiddleRight);

        gold_value_r.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        gold_value_r.sizeDelta = new Vector2(340.0f, 50.0f);

        StartCoroutine(fadeInText(gold_group, 10, displayButton));

        // コインエフェクト
        displayCoinParticle();
    }

    /// <summary>
    /// The button's click handler is nextClearBonus, so this is the screen's only exit.
    /// </summary>
    private void displayButton()
    {
        UIButtonFactory.create("ResultButton", "UI", (int)Layer.UI, Resources.Load<Sprite>(Common.GetResourcesUiButtonPath("common_button001")), Singleton<TextData>.GetInstance().data["Next"], 20, Color.black, Color.clear, new Vector3(0.0f, -348.0f, 0.0f), this.transform, nextClearBonus);
    }

    /// <summary>
    /// Only a GOAL result gets the falling-coin particle, parented to this panel at local (0, 410,
    /// 500).
    /// </summary>
    private void displayCoinParticle()
    {
        if(endCode == ResultCode.GOAL)
        {
            GameObject model = PjCommon.loadParticle("resultcoins", "UI", "UI", 5);
            GameObject coin_obj = GameObject.Instantiate(model);
            coin_obj.transform.SetParent(this.transform);
            coin_obj.transform.localPosition = new Vector3(0.0f, 410.0f, 500.0f);
            coin_obj.transform.localScale = Vector3.one;
            coin_obj.name = "ParticleResultCoin";
            ParticleSystem coin_par = coin_obj.GetComponent<ParticleSystem>();
            coin_par.Play();
        }
    }

    /// <summary>
    /// Fills in the result state, saves battle info, sets the background, creates the touch marker,
    /// and builds the tiles; the visible sequence is then driven by Update.
    /// </summary>
    public void endGame(ResultCode code)
    {
        DebugLogger.Log("endGame");
        // After the first call, later calls return here and cannot change endCode.
        if(_endFlg) return;

        _resultTitle.text = Singleton<TextData>.GetInstance().data["ResultTitle"];

        endCode = code;

        Singleton<BattleData>.GetInstance().saveDefaultInfo();
        SingletonMonoBehaviour<BattleEndData>.GetInstance().create(endCode == ResultCode.GOAL ? true : false);

        Image result_bg = Common.getChildComponent<Image>(this.transform, "ResultBG");
        result_bg.sprite = (Sprite)Singleton<StockImageData>.GetInstance().getLoadSpriteData("result_bg");

        _touchGo = GameObjectFactory.create("Touch", "UI", (int)Layer.UI, this.transform);
        _touchTr = _touchGo.transform;
        CircleCollider2D collider = _touchGo.addComponent<CircleCollider2D>();
        collider.radius = 50.0f;
        _touchGo.SetActive(false);

        // The object must be active for Update and the coroutines to run.
        gameObject.SetActive(true);

        _endFlg = true;

        creatResultWindowTree();
    }

    /// <summary>
    /// The button sound plays even when the call is ignored.
    /// </summary>
    public void nextScene(string scene_name)
    {
        SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(AudioSeType.UI, AudioSeType.BUTTON_NO);

        // A press while a scene is already loading is dropped, so repeated taps do not start a
        // second load or free the singletons twice.
        if (SingletonMonoBehaviour<LoadScene>.GetInstance().isLoading()) return;
        StopAllCoroutines();

        Singleton<BattleData>.GetInstance().getEnemyManage().hideAll();

        // Loading is requested before the battle singletons are freed and a full garbage
        // collection is forced.
        SingletonMonoBehaviour<LoadScene>.GetInstance().nextScene(scene_name);
        Singleton<WaveData>.GetInstance().Free();
        SingletonMonoBehaviour<RewardManage>.GetInstance().Free();
        Singleton<BattleData>.GetInstance().Free();
        Singleton<StockImageData>.GetInstance().free();
        Singleton<WeaponParamManage>.GetInstance().Free();
        Singleton<CarData>.GetInstance().Free();
        Singleton<LocalDataBase>.GetInstance().Free();
        Singleton<DeadObjectManage>.GetInstance().Free();
        Singleton<ObjectImageSliceManage>.GetInstance().Free();
        System.GC.Collect();
    }

    public void nextClearBonus()
    {
        nextScene("ClearBonus");
    }

    public bool isEnd()
    {
        return _endFlg;
    }

    /// <summary>
    /// True only while the tile grid is fading in, from onDisplayTree until every tile finishes.
    /// </summary>
    public bool isRewardConfirm()
    {
        return _resultDisplayFlg;
    }

    public void playerDead()    { _playerDeadFlg = true;    }
    public bool isPlayerDead()  { return _playerDeadFlg;    }

    /// <summary>
    /// Waits the given number of frames and then invokes the callback; with 10, the action runs on
    /// the eleventh resumption.
    /// </summary>
    private IEnumerator waitCor(int next_wait = 0, UnityAction action = null)
    {
        while (next_wait > 0)
        {
            --next_wait;
            yield return null;
        }

        if(action != null) action();
    }

    /// <summary>
    /// Raises alpha by 0.1 per frame from its current value, so a group starting at 0 takes about
    /// ten frames; it then waits next_wait frames and invokes the callback.
    /// </summary>
    private IEnumerator fadeInText(CanvasGroup group, int next_wait = 0, UnityAction action = null)
    {
        float alpha = group.alpha;

        while (group.alpha < 1)
        {
            alpha += 0.1f;
            group.alpha = alpha;

            yield return true;
        }

        while (next_wait > 0)
        {
            --next_wait;
            yield return null;
        }

        if (action != null) action();
    }

    /// <summary>
    /// Pops the group in from triple size. Trace: scale 3.0 goes to 2.295, 1.59, then 0.885, which
    /// is below 1, so it is set to 0.98, a one-frame hold is armed and the parent shakes. After the
    /// hold, scale snaps to 1 and the loop ends. Alpha adds 0.34 per step and passes 1 on the third
    /// step.
    /// </summary>
    private IEnumerator displayScoreCor(CanvasGroup group, int next_wait = 0, UnityAction action = null)
    {
        byte wait = 0;
        float scale_rate = 3.0f;
        float scale_sub_rate = 0.705f;

        group.transform.localScale = Vector3.one * scale_rate;

        while (true)
        {
            if (wait > 0)
            {
                --wait;
                yield return null;
                continue;
            }

            if (group.alpha < 1)
            {
                group.alpha += 0.34f;
            }

            if (scale_rate > 1.0f)
            {
                scale_rate -= scale_sub_rate;
                // The 0.98 undershoot plus the one-frame wait gives a brief squash before settling
                // at full size.
                if(scale_rate < 1.0f)
                {
                    scale_rate = 0.98f;
                    wait = 1;

                    StartCoroutine(shake(group.transform.parent));
                }
                group.transform.localScale = Vector3.one * scale_rate;
            }
            else
            {
                scale_rate = 1.0f;
                group.transform.localScale = Vector3.one;
                break;
            }

            yield return null;
        }

        while (next_wait > 0)
        {
            --next_wait;
            yield return null;
        }

        if (action != null) action();
    }

    /// <summary>
    /// Counts a Text up from value to change_value in steps of a thirtieth of the gap, clamping the
    /// final step. For example, 0 to 3000 steps by 100 and takes 30 frames, each frame formatted
    /// with thousands separators.
    /// </summary>
    private IEnumerator displayGoldRateCor(Text TextComp, long value, long change_value, string cnt_name, UnityAction action = null)
    {
        int add_value = Mathf.FloorToInt((change_value - value) / 30.0f);

        while (value < change_value)
        {
            value += (uint)add_value;

            if(value > change_value)
            {
                value = change_value;
            }

            string value_str = string.Format("{0:#,0}", value);

            TextComp.text = value_str + cnt_name;

            yield return null;
        }

        if (action != null) action();
    }

    /// <summary>
    /// Jitters tr for five frames and then restores its starting position.
    /// </summary>
    private IEnumerator shake(Transform tr)
    {
        Vector3 pos = tr.localPosition;
        Vector3 base_pos = pos;

        int sgake_cnt = 0;
        float shake_rate = 0.0f;
        int shake_time = 4;
        float shake_power = 1.0f;

        // With power 1 and a positive start, x offsets from base are +1, -1, +1, -1, 0. The first
        // and last moves are single steps and the middle ones double, so the path returns to base.
        // y moves half as far in the opposite direction. An even random roll flips the starting
        // direction.
        do
        {
            if(sgake_cnt == 0)
            {
                shake_rate = (float)(shake_time - sgake_cnt) / (float)shake_time;

                int par = UnityEngine.Random.Range(0, 100);
                if(par % 2 == 0) shake_rate *= -1.0f;

                pos.x += shake_rate * shake_power;
                pos.y -= shake_rate * shake_power * 0.5f;
            }
            else if (sgake_cnt == shake_time)
            {
                pos.x += shake_rate * shake_power;
                pos.y -= shake_rate * shake_power * 0.5f;
            }
            else
            {
                pos.x += shake_rate * shake_power * 2.0f;
                pos.y -= shake_rate * shake_power * 2.0f * 0.5f;
            }
            shake_rate *= -1.0f;

            tr.localPosition = pos;

            ++sgake_cnt;

            yield return null;
        } while (sgake_cnt <= shake_time);

        tr.localPosition = base_pos;
    }

    /// <summary>
    /// Called after the title fade; starting the items and setting the flag lets Update drive their
    /// animation.
    /// </summary>
    private void onDisplayTree()
    {
        _resultTree.onDisplay();
        _resultDisplayFlg = true;
    }

    // ここから結果の表示内容
    public void creatResultWindowTree()
    {
        // Tiles are ordered by ascending kill score and laid out six per row from (-168, 145), 68
        // apart horizontally and 89 between rows, so the seventh tile lands at (-168, 56).
        DebugLogger.Log("creatResultWindowTree");
        Dictionary<uint, int> kill_dic = SingletonMonoBehaviour<RewardManage>.GetInstance().getKillDic();
        Dictionary<uint, long> kill_score_dic = SingletonMonoBehaviour<RewardManage>.GetInstance().getKillScoreDic();

        // スコア（Value）を元にソートする
        List<KeyValuePair<uint, long>> list = new List<KeyValuePair<uint, long>>(kill_score_dic);    // まずKeyValuePairのリストに変換
        //小さい順
        list.Sort(  // sortメソッドで並べ替える
            delegate (KeyValuePair<uint, long> kvp1, KeyValuePair<uint, long> kvp2)
            {
                return kvp1.Value.CompareTo(kvp2.Value);    // CompareTo：同じ == 0　　　先に指定した数字の方が大きい == 1　　　後に指定した数字の方が大きい == -1
            }
        );

        GameObject tree_go;
        int cnt = 0;
        Vector3 pos = new Vector3(-168.0f, 145.0f, 0.0f);
        // Each score key must also be present in the kill-count dictionary, or the kill_dic
        // indexer throws KeyNotFoundException.
        foreach (KeyValuePair<uint, long> item in list)
        {
            tree_go = (GameObject)GameObject.Instantiate(_treeItemPrefab, Vector3.zero, Quaternion.identity);
            tree_go.transform.SetParent(_resultTreeParent);
            tree_go.transform.localPosition = pos;
            tree_go.transform.localScale = Vector3.one;
            tree_go.name = "TreeItem";

            // The sprite name uses the key's last four decimal digits; key 20015 loads
            // "object_15_1".
            uint index = (uint)Mathf.FloorToInt(item.Key % 10000.0f);
            Sprite item_sprite = Singleton<StockImageData>.GetInstance().getSliceSprite("object_" + index + "_1")[0];

            // The tile's title shows the kill score and its value shows the kill count, such as
            // "x3".
            _resultTree.addItem(tree_go, item.Key, string.Empty + item.Value, "x" + kill_dic[item.Key], item_sprite, _sliceWindowPrefab);

            pos.x += 68.0f;
            ++cnt;
            // After the sixth tile, x resets and y drops a row, so pos always holds the next free
            // slot, which the chest tile then uses.
            if(cnt >= 6)
            {
                pos.x = -168.0f;
                pos.y -= 89.0f;
                cnt = 0;
            }
        }

        // Sums drop counts for normal and big treasure chest ids only; other drop ids are ignored.
        int treasure_chest_total_num = 0;
        Dictionary<int, int> drop_dic = SingletonMonoBehaviour<RewardManage>.GetInstance().getDropDic();
        foreach (KeyValuePair<int, int> drop in drop_dic)
        {
            if (IsResultTreeAddTreasureChestId(drop.Key))
            {
                treasure_chest_total_num += drop.Value;
            }
        }
        tree_go = (GameObject)GameObject.Instantiate(_treeItemPrefab, Vector3.zero, Quaternion.identity);
        tree_go.transform.SetParent(_resultTreeParent);
        tree_go.transform.localPosition = pos;
        tree_go.transform.localScale = Vector3.one;
        tree_go.name = "TreeItem";

        Sprite item_img = (Sprite)Singleton<StockImageData>.GetInstance().getLoadSpriteData("drop_0");

        // Id -1 marks the chest tile, which addItem colours red; it cannot collide with the enemy
        // keys, which are unsigned.
        _resultTree.addItem(tree_go, -1, string.Empty, "x" + treasure_chest_total_num, item_img, _sliceWindowPrefab);
    }

    /// <summary>
    /// True for either normal or big chest ids as judged by TreasureChestUtil.
    /// </summary>
    public bool IsResultTreeAddTreasureChestId(int treasureChestId)
    {
        if (TreasureChestUtil.IsNormalTreasureChestId(treasureChestId))
        {
            return true;
        }
        else if (TreasureChestUtil.IsBigTreasureChestId(treasureChestId))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Owns the tiles keyed by id and reports when all have finished appearing.
    /// </summary>
    private class ResultTree
    {
        public ResultTree()  {
            _treeItemList = new Dictionary<long, ResultTreeItem>();
            _displayFlg = false;
            _displayEndFlg = false;
        }

        private Dictionary<long, ResultTreeItem> _treeItemList;

        private bool _displayFlg;
        private bool _displayEndFlg;

        public int Count { get { return _treeItemList.Count; } }

        /// <summary>
        /// Dictionary.Add throws on a repeated id, so every tile id must be unique.
        /// </summary>
        public void addItem(GameObject item_go, long id, string item_title, string item_value, Sprite item_img, GameObject prefab)
        {
            Color result_tree_color;

            if(id == -1) result_tree_color = new Color(0.81f, 0.25f, 0.23f);
            else result_tree_color = new Color(0.47f, 0.46f, 0.41f);

            ResultTreeItem new_item = new ResultTreeItem(item_go, prefab, result_tree_color);
            new_item.setting(item_title, item_value, item_img);
            _treeItemList.Add(id, new_item);
        }

        /// <summary>
        /// The first call schedules every tile with an increasing delay and returns false; later
        /// calls only return true.
        /// </summary>
        public bool onDisplay()
        {
            if(_displayFlg) return true;

            int wait = 0;
            foreach (var pair in _treeItemList)
            {
                // Delays follow the dictionary's enumeration order, three frames per position.
                pair.Value.onDisplay(wait++);
            }

            _displayFlg = true;

            return false;
        }

        public bool isDisplayEnd()
        {
            return _displayEndFlg;
        }

        public void changeItemValue(uint id, string item_value)
        {
            _treeItemList[id].changeItemValue(item_value);
        }

        /// <summary>
        /// Advances every tile each frame; once all are done the grid latches as finished and stops
        /// updating.
        /// </summary>
        public void update()
        {
            if(_displayEndFlg) return;

            int display_end_cnt = 0;
            foreach (var pair in _treeItemList)
            {
                pair.Value.update();

                if(pair.Value.isDisplayEnd())
                {
                    ++display_end_cnt;
                }
            }

            // With no tiles, 0 >= 0 marks the grid done on the first update.
            if (display_end_cnt >= _treeItemList.Count)
            {
                _displayEndFlg = true;
            }
        }
    }

    /// <summary>
    /// One result tile: its construction wires up the child widgets, and the parent ResultTree
    /// decides when its fade-in starts.
    /// </summary>
    private class ResultTreeItem
    {
        private GameObject  _mainObj;
        private Vector3     _mainPos;

        private float       _addPos;

        private CanvasGroup _itemGroup;
        private GameObject  _window;

        private Text        _titleText;
        private Text        _valueText;
        private Image       _itemImage;

        private bool        _displayFlg;
        private bool        _displayEndFlg;
        private int         _displayWait;
        private float       _groupAlpha;

        // 設定だけしておいて、どのタイミングで表示するかは
        // 親のクラスに任せる
        public ResultTreeItem(GameObject item_go, GameObject prefab, Color window_color)
        {
            // The constructor keeps the starting position as the base for the upward slide,
            // requires a CanvasGroup and Window, Title, Value and Image children, and starts the
            // tile transparent.
            _mainObj        = item_go;
            _mainPos        = _mainObj.transform.localPosition;

            _addPos         = 20.0f;

            _itemGroup      = _mainObj.GetComponent<CanvasGroup>();

            _window = Common.getChildGameObject(_mainObj, "Window");
            UISliceWindowFactory.create(Singleton<StockImageData>.GetInstance().getSliceSprite("common_window"), "UI", (int)Layer.UI, new Vector2(64.0f, 64.0f), window_color, Vector3.zero, Vector2.zero, Vector3.one, new Vector2(0.5f, 0.5f), Vector3.one, _window.transform, prefab);

            _titleText      = Common.getChildComponent<Text>(_mainObj, "Title");

            GameObject value_go = Common.getChildGameObject(_mainObj, "Value");
            _valueText      = value_go.GetComponent<Text>();
            _itemImage      = Common.getChildComponent<Image>(_mainObj, "Image");

            _displayFlg     = false;
            _displayEndFlg  = false;
            _displayWait    = 0;

            _groupAlpha     = 0.0f;

            _itemGroup.alpha = _groupAlpha;
        }

        /// <summary>
        /// Fills in the text and icon, then scales the icon so that its average side is about 50
        /// units.
        /// </summary>
        public void setting(string item_name, string item_value, Sprite img)
        {
            _titleText.text     = item_name;
            _valueText.text     = item_value;
            _itemImage.sprite   = img;

            _itemImage.SetNativeSize();

            // For a 100 by 50 native sprite, rate_x is 0.5 and rate_y is 1.0, so the uniform scale
            // is 0.75.
            float rate_x = 50.0f / _itemImage.rectTransform.rect.width;
            float rate_y = 50.0f / _itemImage.rectTransform.rect.height;
            _itemImage.rectTransform.localScale = Vector3.one * ((rate_x + rate_y) * 0.5f);
        }

        /// <summary>
        /// Index 0 appears immediately and index 2 waits 6 frames.
        /// </summary>
        public void onDisplay(int index)
        {
            _displayFlg = true;
            _displayWait = index * 3;
        }

        public bool isDisplayEnd()
        {
            return _displayEndFlg;
        }

        public void changeItemValue(string item_value)
        {
            _valueText.text = item_value;
        }

        /// <summary>
        /// Does nothing until onDisplay is called, and nothing after the fade completes.
        /// </summary>
        public void update()
        {
            if(!_displayFlg)    return;
            if(_displayEndFlg)  return;

            if(_displayWait > 0)
            {
                --_displayWait;
                return;
            }

            // Alpha climbs 0.12 per frame, reaching 0.96 after eight frames and 1.08 on the ninth,
            // which clamps to 1 and ends the tile.
            if (_groupAlpha < 1.0f)
            {
                _groupAlpha += 0.12f;
                if(_groupAlpha > 1.0f)
                {
                    _groupAlpha = 1.0f;
                }

                _itemGroup.alpha = _groupAlpha;

                // The rise shrinks by 0.45 each frame (20, 9, 4.05 and so on), easing the tile
                // about 36 units upward over its fade.
                _mainPos.y += _addPos;
                _mainObj.transform.localPosition = _mainPos;

                _addPos *= 0.45f;

                if(_groupAlpha >= 1.0f)
                {
                    _displayEndFlg = true;
                }
            }
        }
    }
}
