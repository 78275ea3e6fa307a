/*
 * Turns a battle's results into strings of "id,count" pairs joined by "|" and keeps the drop
 * counts in dictionaries. create reads kill and drop counts from RewardManage. The ad-response
 * method replaces dropInfo and parses it into dropAdsDic. The debug methods fill both from fixed
 * strings. isClear stores the flag passed to create or set by the debug methods.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 戦闘終了データ　シングルトン
/// </summary>
public class BattleEndData : SingletonMonoBehaviour<BattleEndData> {
	public string objectInfo;
	public string dropInfo;
	public Dictionary<int, int> dropDic;  // key = objectId, value = dropNum
	public Dictionary<int, int> dropAdsDic;  // key = objectId, value = dropNum
	public bool isClear;

	/// <summary>
	/// Each string lists entries in the dictionary's enumeration order, so kills {5:2, 7:1} give
	/// "5,2|7,1". A null dictionary leaves its string empty, and dropDic keeps the dictionary that
	/// RewardManage returns.
	/// </summary>
	public void create(bool clear_flg) {
		objectInfo = string.Empty;
		StringBuilder sb = new StringBuilder();
		Dictionary<uint, int> kill_dic = SingletonMonoBehaviour<RewardManage>.GetInstance().getKillDic();
		if(kill_dic != null) {
			int index = 0;
			foreach(var value in kill_dic) {
				sb.Append(value.Key + ",");
				sb.Append(value.Value);
				if(index < kill_dic.Count - 1) {
					sb.Append("|");
				}
				index++;
			}
			objectInfo = sb.ToString();
		}

		// The builder is shared, so emptying it here keeps the kill entries out of dropInfo.
		sb.Length = 0;
		dropInfo = string.Empty;
		dropDic = SingletonMonoBehaviour<RewardManage>.GetInstance().getDropDic();
		if(dropDic != null) {
			int index = 0;
			foreach(var value in dropDic) {
				sb.Append(value.Key + ",");
				sb.Append(value.Value);
				if(index < dropDic.Count - 1) {
					sb.Append("|");
				}
				index++;
			}
			dropInfo = sb.ToString();
		}
		sb.Length = 0;

		this.isClear = clear_flg;
	}

	/// <summary>
	/// バトル終了時の広告視聴レスポンスでdropObjectStrを設定してあげる
	/// </summary>
	public void setDropDataFromBattleViewAdsResponse(BattleViewAdsApi.BattleViewAdsResponse response) {
		// After this call dropInfo describes the ad drops, and dropDic is left as create set it.
		dropInfo = response.dropObjectStr;
		dropAdsDic = new Dictionary<int, int>();
		// Expects every entry to be "id,count"; empty entries are skipped, a duplicate id throws.
		var splitData = dropInfo.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
		for (int index = 0; index < splitData.Length; index++) {
			var obj = splitData[index].Split(',');
			int objChipId = int.Parse(obj[0]);
			int dropNum = int.Parse(obj[1]);
			dropAdsDic.Add(objChipId, dropNum);
		}
	}

	public void createDebugData() {
		objectInfo = "1001200,12";
		// This parses to dropDic {1:80, 200:1}. createDebugAdsData uses the same ids with counts
		// 160 and 2 and fills dropAdsDic instead.
		dropInfo = "1,80|200,1";
		dropDic = new Dictionary<int, int>();
		var splitData = dropInfo.Split('|');
		for(int i = 0; i < splitData.Length; i++) {
			var obj = splitData[i].Split(',');
			int objChipId = int.Parse(obj[0]);
			int dropNum = int.Parse(obj[1]);
			dropDic.Add(objChipId, dropNum);
		}

		isClear = true;
	}

	public void createDebugAdsData() {
		objectInfo = "1001200,12";
		dropInfo = "1,160|200,2";
		dropAdsDic = new Dictionary<int, int>();
		var splitData = dropInfo.Split('|');
		for(int i = 0; i < splitData.Length; i++) {
			var obj = splitData[i].Split(',');
			int objChipId = int.Parse(obj[0]);
			int dropNum = int.Parse(obj[1]);
			dropAdsDic.Add(objChipId, dropNum);
		}

		isClear = true;
	}
}
