/*
 * Tracks a battle's gold, score, kills and item drops, and shows them on the "Reward" UI panel.
 * setting() must run first: it finds the panel's texts, creates the counters, and reads the
 * selected car's capacity and the gold-boost preference. During play, addGold, addScore and
 * addDrop update the tallies. Gold and score are shown through the nested TextValue, which rolls
 * the displayed number toward its total over about FRAME_TIME frames, using a coroutine on this
 * component. setSuspensionData restores a saved state, and the two save-info methods turn the
 * kill/score and drop dictionaries into comma-separated strings.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;

//==============================
// リワード管理
//==============================
public class RewardManage : SingletonMonoBehaviour<RewardManage>
{
	//カウントの変動を固定フレームで終わるように計算
	private const float FRAME_TIME = 15.0f;

	//====ゴールドカウント
	private TextValue _goldNumObj;
	//====スコアカウント
	private TextValue _scoreNumObj;
	//====ドロップ関係
	private GameObject _dropObj;
	private Text _dropNumText;
	private Text _dropCapacityText;
	private Text _dropCapacityDummy;
	/// <summary>
	/// Counts every drop, gold treasure included, unlike _dropCapacity, which only grows for drops
	/// that use car capacity.
	/// </summary>
	private int _tortalDropNum;
	/// <summary>
	/// Maps each drop id to how many were picked up; getDropSaveInfo turns it into a string.
	/// </summary>
	private Dictionary<int, int> _dropNumDic;
	//====撃破関係
	private Dictionary<uint, int> _killNumDic;
	/// <summary>
	/// Holds the score for each enemy id; only the first score added for an id is kept.
	/// </summary>
	private Dictionary<uint, long> _killScoreDic;
	//====得点エフェクトマネージャー
	private AddScoreManage _addScoreManage;
	//====容量
	private CarData _carData;
	/// <summary>
	/// Capacity of the selected car, read once in setting(); a load at or above it turns the count
	/// red.
	/// </summary>
	private ushort _dropCapacityMax;
	/// <summary>
	/// Current load, taken from what CarData.stow returns; gold treasure drops never add to it.
	/// </summary>
	private ushort _dropCapacity;
	private byte _drawCnt;
	//====ゴールドブースト
	private bool _isGoldBoost;

	/// <summary>
	/// 初期設定
	/// </summary>
	public void setting()
	{
		// Also clears the drop tally and kill dictionaries, so setSuspensionData() must run after it.
		_tortalDropNum = 0;
		_dropNumDic = new Dictionary<int, int>();
		_killNumDic = new Dictionary<uint, int>();
		_killScoreDic = new Dictionary<uint, long>();

		GameObject score_obj = GameObject.Find("Reward");
		GameObject gold_panel = Common.getChildGameObject(score_obj, "Gold");
		Text gold_num = Common.getChildComponent<Text>(gold_panel, "Num");
		// Both counters start at 0; TextValue needs this component so it can run its count-up
		// coroutine.
		_goldNumObj = new TextValue(gold_num, this);
		_goldNumObj.setValue(0);

		GameObject score_panel = Common.getChildGameObject(score_obj, "Score");
		Text score_num = Common.getChildComponent<Text>(score_panel, "Num");
		_scoreNumObj = new TextValue(score_num, this);
		_scoreNumObj.setValue(0);

		Text score_dig = Common.getChildComponent<Text>(score_panel, "Dig");
		score_dig.text = Singleton<TextData>.GetInstance().data["ScoreCountName"];

		_carData = Singleton<CarData>.GetInstance();
		CarData.Data car_data = _carData.getSelectCarData();
		_dropCapacityMax = car_data.capacity;
		_dropCapacity = 0;

		_dropObj = Common.getChildGameObject(score_obj, "Drop");
		Image drop_icon = Common.getChildComponent<Image>(_dropObj, "Icon");

		drop_icon.sprite = (Sprite)Singleton<StockImageData>.GetInstance().getLoadSpriteData("icon_treasure");
		drop_icon.SetNativeSize();
		_dropNumText = Common.getChildComponent<Text>(_dropObj, "Num");
		_dropCapacityText = Common.getChildComponent<Text>(_dropObj, "Capacity");
		_dropCapacityDummy = Common.getChildComponent<Text>(_dropObj, "CapacityDummy");
		_dropNumText.text = string.Empty + _dropCapacity;
		_dropCapacityText.text = string.Empty + _dropCapacityMax;
		_dropCapacityDummy.text = string.Empty;
		_dropCapacityText.font = Common.DEFAULT_FONT;

		_addScoreManage = Common.getGameObjectComponent<AddScoreManage>("AddScoreCanvas");

		// Any nonzero stored GOLD_BOOST value turns the boost on for the whole battle, because it
		// is read only here.
		_isGoldBoost = PlayerPrefs.GetInt("GOLD_BOOST") == 0 ? false : true; 
	}

	/// <summary>
	/// ゴールド加算
	/// </summary>
	/// <param name="value">Value.</param>
	public void addGold(long value)
	{
		// The doubling happens before the counter sees the value, so a pickup of 150 adds 300 to
		// both the total and the display.
		if (_isGoldBoost) {
			value *= 2;
		}
		_goldNumObj.addValue(value);
	}

	/// <summary>
	/// スコア加算
	/// </summary>
	/// <param name="object_id"> object_id(id)→enemyParam.No</param> 
	/// <param name="value"> value</param>
	/// <param name="pos"> pos</param>
	public void addScore(uint object_id, long value, Vector2 pos)
	{
		// Every call counts as a kill, but the score map keeps only the first value per id: two
		// calls for id 4 with 100 and then 120 give 2 kills and a stored score of 100, while both
		// values add to the running score.
		addKill(object_id);
		if (!_killScoreDic.ContainsKey(object_id)) {
			_killScoreDic.Add(object_id, value);
		}
		_scoreNumObj.addValue(value);
		// Starts the floating score effect at the given position.
		_addScoreManage.entry(value, pos);
	}
	
	/// <summary>
	/// ドロップ加算
	/// </summary>
	/// <param name="drop_id"> Drop identifier.</param>
	public void addDrop(int drop_id)
	{
		// -1はドロップしないので除外
		if (drop_id != -1) {
			// The first drop of id 3 stores 1, and a second one makes it 2.
			if (_dropNumDic.ContainsKey(drop_id)) {
				_dropNumDic[drop_id]++;
			} else {
				_dropNumDic.Add(drop_id, 1);
			}
			_tortalDropNum++;

			// ゴールド以外なら容量追加
			if (IsDropCapacityAdd(drop_id)) {
				// Each non-gold drop adds one unit; the shown load is whatever CarData.stow
				// returns, so the car data holds the real load.
				_dropCapacity = _carData.stow(1);
			}

			// 上限突破時の色変更
			if (_dropCapacity >= _dropCapacityMax) {
				_dropNumText.color = Color.red;
			} else {
				_dropNumText.color = Color.white;
			}
		
			drawDropInfo();
		}
	}

	/// <summary>
	/// ドロップ情報の表示
	/// </summary>
	public void drawDropInfo()
	{
		// The load count is refreshed on every call; the max value goes into either the real or
		// the dummy capacity text, depending on _drawCnt.
		_dropNumText.text = string.Empty + _dropCapacity;

		if (_drawCnt == 0) {
			_dropCapacityText.text = string.Empty;
			_dropCapacityDummy.text = string.Empty + _dropCapacityMax;
		} else {
			_dropCapacityText.text = string.Empty + _dropCapacityMax;
			_dropCapacityDummy.text = string.Empty;
		}
		_drawCnt++;
		if (_drawCnt >= 1) {
			_drawCnt = 0;
		}
	} 

	/// <summary>
	/// 撃破数加算
	/// </summary>
	/// <param name="object_id"> object_id(id)→enemyParam.No</param>
	public void addKill(uint object_id)
	{
		if (_killNumDic.ContainsKey(object_id)) {
			_killNumDic[object_id]++;
		} else {
			_killNumDic.Add(object_id, 1);
		}
	}

	/// <summary>
	/// バックアップデータをもとにリワード情報を設定する
	/// </summary>
	/// <param name="score">Score.</param>
	/// <param name="gold">Gold.</param>
	/// <param name="kill_dic">Kill dic.</param>
	/// <param name="score_dic">Score dic.</param>
	/// <param name="drop_dic">Drop dic.</param>
	/// <param name="fever_end">Fever end.</param>
	public void setSuspensionData(long score, long gold, Dictionary<uint, int> kill_dic, Dictionary<uint, long> score_dic, 
		Dictionary<int, int> drop_dic, bool fever_end)
	{
		// Fetched before the loop because the loop restores fever icons for saved gold treasure
		// drops.
		FeverIconManage fever_icon_manage = Singleton<BattleData>.GetInstance().getFeverIconManage();

		// スコア・ゴールドの設定
		_scoreNumObj.setValue(score);
		_goldNumObj.setValue(gold);

		// 撃破数辞書は上書き
		_killNumDic = kill_dic;

		// 得点数辞書は上書き
		_killScoreDic = score_dic;

		// ドロップ辞書は上書き
		_dropNumDic = drop_dic;

		// ドロップの総数を再計算
		_tortalDropNum = 0;

		// 容量を再計算する前に一度クリアしておく
		_dropCapacity = 0;

		// The restored dictionaries above are the caller's own objects, not copies, so later tally
		// changes modify them. For example, {gold id: 2, 5: 3} rebuilds a total of 5 and stows 3.
		foreach (KeyValuePair<int,int> pair in _dropNumDic) {
			_tortalDropNum += pair.Value;

			// ゴールド以外なら容量追加
			if (IsDropCapacityAdd(pair.Key)) {
				// Each non-gold entry stows its whole count in one call, and _dropCapacity ends as
				// the value returned by the last stow call.
				_dropCapacity = _carData.stow((ushort)pair.Value);
			}

			// ゴールドトレジャーならアイコンを表示
			if (TreasureChestUtil.IsGoldTreasureChestId(pair.Key)) {
				// Each saved gold treasure id gets its icon back; fever_end is passed along
				// unchanged.
				fever_icon_manage.getIconInSuspension(pair.Key, fever_end);
			}
		}

		// ドロップ上限突破時の色変更
		if (_dropCapacity >= _dropCapacityMax) {
			_dropNumText.color = Color.red;
		} else {
			_dropNumText.color = Color.white;
		}

		// ドロップ情報の設定と表示
		_dropNumText.text = string.Empty + _dropCapacity;
	}

	public void setGold(long value)
	{
		_goldNumObj.setValue(value);
	}

	public void setScore(long value)
	{
		_scoreNumObj.setValue(value);
	}

	/// <summary>
	/// Returns the same clamped value that getValue gives as a uint, widened back to long.
	/// </summary>
	public long getGold()
	{
		return _goldNumObj.getValue();
	}

	/// <summary>
	/// TextValue keeps the total between 0 and 999,999,999, so the uint it returns holds the score
	/// without loss.
	/// </summary>
	public uint getScore()
	{
		return _scoreNumObj.getValue();
	}

	public string getGoldStr()
	{
		return _goldNumObj.getValueStr();
	}

	public string getScoreStr()
	{
		return _scoreNumObj.getValueStr();
	}

	/// <summary>
	/// Returns the live dictionary, so a caller's edits change the tallies held here.
	/// </summary>
	public Dictionary<int, int> getDropDic()
	{
		return _dropNumDic;
	}

	public int getDropNum()
	{
		return _tortalDropNum;
	}

	public Dictionary<uint, int> getKillDic()
	{
		return _killNumDic;
	}

	public Dictionary<uint, long> getKillScoreDic() {
		return _killScoreDic;
	}

	public bool isCapacityOver()
	{
		// The check is strictly greater: a load equal to the max does not count as over capacity.
		if (_dropCapacity > _dropCapacityMax) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// スコアとキルの情報を保存用へ変換
	/// </summary>
	/// <returns></returns>
	public string getKillAndScoreSaveInfo()
	{
		// Writes object_id,kill_num,score triples back to back in dictionary order: id 7 with 3
		// kills and score 500, then id 9 with 1 kill and 80, gives "7,3,500,9,1,80".
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<uint,long> pair in _killScoreDic) {
			sb.Append(pair.Key + ","); //object_id,
			// addScore calls addKill before filling _killScoreDic, so ids added that way exist in
			// both maps; the indexer throws if a restored kill map is missing an id.
			sb.Append(_killNumDic[pair.Key] + ","); //kill_num,
			sb.Append(pair.Value + ",");//score
		}
		string str = sb.ToString();
		// Removes the trailing comma; an empty map gives an empty string.
		if (str.Length > 0) {
			str = str.Remove(str.Length - 1);
		}

		return str;
	}
	/// <summary>
	/// ドロップ情報を保存用へ変換
	/// </summary>
	/// <returns></returns>
	public string getDropSaveInfo()
	{
		StringBuilder sb = new StringBuilder();
		// Writes drop_id,count pairs: {2: 4, 7: 1} gives "2,4,7,1" once the trailing comma is
		// removed.
		foreach (KeyValuePair<int,int> pair in _dropNumDic) {
			sb.Append(pair.Key + ","); //drop_id,
			sb.Append(pair.Value + ",");  //drop_num
		}
		string str = sb.ToString();
		if (str.Length > 0) {
			str = str.Remove(str.Length - 1);
		}

		return str;
	}

	/// <summary>
	/// ドロップポイント加算タイミング判定
	/// </summary>
	/// <returns><c>true</c>, if capacity add was dropd, <c>false</c> otherwise.</returns>
	/// <param name="dropId">Drop identifier.</param>
	public bool IsDropCapacityAdd (int dropId) {
		// ゴールドトレジャーならfalse
		if (TreasureChestUtil.IsGoldTreasureChestId(dropId)) {
			// Gold treasure drops never take car capacity; every other id does, including ids not
			// seen before.
			return false;
		}

		return true;
	}

	/// <summary>
	/// A number counter for a Text: _getTotal is the real value, _draw is the number on screen, and
	/// _add is the per-frame step toward the total.
	/// </summary>
	private class TextValue
	{
		private MonoBehaviour _blong;
		private Text _valueObj;
		private long _getTotal;
		private long _draw;
		private long _add;

		internal TextValue(Text obj, MonoBehaviour mono)
		{
			_valueObj = obj;
			_getTotal = 0;
			_draw = 0;
			_add = 0;
			_blong = mono;
		}

		internal void addValue(long value)
		{
			// Example: with 0 shown and a new total of 100, the difference is 100 and the step is
			// ceil(100/15) = 7. The loop adds 7 per frame, reaches 98 after 14 frames, and the
			// 15th frame is clamped to 100.
			_getTotal += value;
			Common.Clamp(ref _getTotal, 0, 999999999);
			if (_getTotal != _draw) {
				float sa = _getTotal - _draw;
				_add = Mathf.CeilToInt(sa / FRAME_TIME);
				// A new loop starts on the owning component only when the total differs from the
				// display.
				_blong.StartCoroutine(addLoop());
			}
		}

		internal void setValue(long value)
		{
			_getTotal = value;
			// Jumps straight to the value with no animation and syncs _draw, so a later addValue
			// counts up from here.
			changeValue(value);
		}

		internal void changeValue(long value)
		{
			Common.Clamp(ref _getTotal, 0, 999999999);
			_draw = _getTotal;
			// Formats with group separators, so 1234567 shows as "1,234,567" in a culture that
			// groups with commas.
			string value_str = string.Format("{0:#,0}", value);
			_valueObj.text = value_str;
		}

		internal uint getValue()
		{
			return (uint)_getTotal;
		}

		internal string getValueStr()
		{
			// Formatted from the real total, not from the number shown partway through a count.
			return string.Format("{0:#,0}", _getTotal);
		}

		private IEnumerator addLoop()
		{
			// Writes at least one frame, then stops once _draw equals _getTotal; the clamp lets
			// the last step land exactly on the total.
			do {
				_draw += _add;
				Common.Clamp(ref _draw, 0, _getTotal);
				string value_str = string.Format("{0:#,0}", _draw);
				_valueObj.text = value_str;
				yield return null;
			} while (_getTotal != _draw);
		}
	}
}
