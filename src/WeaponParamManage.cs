/*
 * Keeps two lists of weapon parameters built from data-table rows: the weapons equipped on the
 * selected car, and the weapons shown in the shop. setParam rebuilds the equipped list,
 * setShopParam appends shop rows, and updateShopParam swaps a weapon between the two lists by
 * weapon_id. The lookup methods read those lists, and the makeString helpers turn raw stat values
 * into display text. Each WeaponParam converts one row into scaled stats and a bullet cap, and can
 * be upgraded in place through statusUp.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Data;
using System.Text;

/// <summary>
/// Reached through Singleton&lt;WeaponParamManage&gt;, so both lists are shared by every caller
/// that uses the singleton.
/// </summary>
public class WeaponParamManage : Singleton<WeaponParamManage>
{
    List<WeaponParam> _weaponList;       //ユーザーの装備武器
    List<WeaponParam> _weaponShopList;   //プレイヤーがレベルアップによりショップで見れる武器データ

    /// <summary>
    /// 初期化
    /// </summary>
    //　メモリの割り当てのみ
    public WeaponParamManage()
    {
        // Both lists start empty, so index lookups fail until setParam or setShopParam has filled
        // them.
        _weaponList = new List<WeaponParam>();
        _weaponShopList = new List<WeaponParam>();
    }

    /// <summary>
    /// 武器データ取得
    /// </summary>
    public void setParam(){

        // The equipped list is rebuilt from scratch on each call, so earlier upgrades made through
        // upgradeWeaponStatus are replaced by fresh rows.
        _weaponList.Clear();
        CarData.Data data = Singleton<CarData>.GetInstance().getSelectCarData();
        DataTable table = Singleton<lm_weapon>.GetInstance().getUserEquipWeaponData(data);

        // The counter becomes each param's no in row order, so getParamIndex(n) returns the param
        // whose no is n.
        int i = 0;
        foreach(DataRow row in table.Rows){
            WeaponParam param = new WeaponParam(i, row);
            _weaponList.Add(param);
            i++;
        }
    }

    /// <summary>
    /// セット用
    /// </summary>
    /// <param name="table">Table.</param>
    public void setShopParam(DataTable table){

        // The shop list is not cleared here, so a second call appends more entries and restarts
        // numbering at 0.
        int i = 0;
        foreach(DataRow row in table.Rows){
            WeaponParam param = new WeaponParam(i, row);
            _weaponShopList.Add(param);
            i++;
        }
    }

    /// <summary>
    /// 決定する
    /// </summary>
    /// <param name="table">Table.</param>
    public void updateShopParam(DataTable table){

        // For each row, the first equipped entry and the first shop entry with the row's weapon_id
        // are found. The equipped slot then receives the shop's existing object, and the shop slot
        // receives the freshly built param. For example, if weapon 7 sits at equipped slot 1 and
        // shop slot 4, equipped[1] becomes the old shop[4] object and shop[4] becomes the new
        // param.
        foreach(DataRow row in table.Rows){
            // The new param always gets no 0, whatever slot it lands in.
            WeaponParam new_param = new WeaponParam(0, row);
            int i = 0;
            int j = 0;
            foreach(WeaponParam param in _weaponList){
                if(param.weapon_id == new_param.weapon_id){
                    break;
                }
                i++;
            }
            //全体の武器から武器データを探す
            foreach(WeaponParam param in _weaponShopList){
                if(param.weapon_id == new_param.weapon_id){
                    break;
                }
                j++;
            }
            //ユーザーの装備している武器データと交換する
            //　レベルアップの場合　初期データに武器データを更新する
            _weaponList[i] = _weaponShopList[j];
            _weaponShopList[j] = new_param;
        }
    }

    /// <summary>
    /// Paramの取得
    /// </summary>
    public WeaponParam getParamIndex(int index){
        // Indexes the equipped list directly, so index must be in range after setParam.
        return _weaponList[index];
    }

    /// <summary>
    /// リスト取得
    /// </summary>
    /// <returns>The param.</returns>
    public List<WeaponParam> getParam(){
        return _weaponList;
    }

    /// <summary>
    /// Paramのタイプ取得
    /// </summary>
    public byte getParamTypeIndex(int index){
        return _weaponList[index].type;
    }

    /// <summary>
    /// WeaponParamの武器アイドから該当するデータを返す
    /// </summary>
    public WeaponParam getParamId(uint id)
    {
        // Returns the first equipped weapon with a matching id, or null when none matches.
        WeaponParam param = null;
        foreach (WeaponParam _param in _weaponList)
        {
            if (_param.weapon_id == id){
                param = _param;
            break;}
        }
        return param;
    }

    /// <summary>
    /// ShopParamの武器アイドから該当するデータを返す
    /// </summary>
    public WeaponParam getShopParamId(uint id)
    {
        // Same search as getParamId, but over the shop list.
        WeaponParam param = null;
        foreach (WeaponParam _param in _weaponShopList)
        {
            if (_param.weapon_id == id){
                param = _param;
            break;}
        }
        return param;
    }

    /// <summary>
    /// アップグレード
    /// </summary>
    public void upgradeWeaponStatus(int no, byte status_no, float rate)
    {
        // Changes the equipped param object itself, so the shop list is affected too if it holds
        // the same object after updateShopParam.
        _weaponList[no].statusUp(status_no, rate);
    }

    /// <summary>
    /// 攻撃力文字列
    /// </summary>
    /// <returns>The string power.</returns>
    /// <param name="value">Value.</param>
    public string makeStringPower(ushort value){
        return ""+value+"";
    }

    /// <summary>
    /// リロード文字列
    /// </summary>
    /// <returns>The string reload.</returns>
    /// <param name="value">Value.</param>
    public string makeStringReload(float value){
        float time = getSecond(value);
        return time+"秒";
    }

    /// <summary>
    /// スピード文字列
    /// </summary>
    /// <returns>The string speed.</returns>
    /// <param name="value">Value.</param>
    public string makeStringSpeed(float value){
        float speed = getSpeedTime(value);
        return speed+"Km/h";
    }

    /// <summary>
    ///　文字列化
    /// </summary>
    /// <returns>The string type.</returns>
    /// <param name="value">Value.</param>
    public string makeStringType(byte value){
        // Only 1 reads as "Material"; every other value falls to "Energy".
        return value == 1 ? "Material" : "Energy";
    }

    /// <summary>
    /// ターゲット文字列
    /// </summary>
    /// <returns>The string target.</returns>
    /// <param name="value">Value.</param>
    public string makeStringTarget(byte value){
        // Only 3 reads as "Multiple"; any other value reads as "Single".
        return value == 3 ? "Multiple" : "Single";
    }

    /// <summary>
    /// ロックオン文字列　
    /// </summary>
    /// <returns>The string lock on.</returns>
    /// <param name="value">Value.</param>
    public string makeStringLockOn(ushort value){
        return value + "体";
    }

    /// <summary>
    /// リザーバー文字列
    /// </summary>
    /// <returns>The string reservoir.</returns>
    /// <param name="value">Value.</param>
    public string makeStringReservoir(ushort value){
        // The ushort is widened to float and goes through the same frame-to-seconds conversion as
        // reload times.
        float time = getSecond(value);
        return time+"秒";
    }

    /// <summary>
    /// Fpsベースの秒数
    /// </summary>
    /// <returns>The second.</returns>
    /// <param name="value">Value.</param>
    public float getSecond(float value){
        // value is a frame count; dividing by GameLib.Def.FRAME_RATE gives seconds, and
        // Common.ToRoundDown is then applied with 2 as its second argument.
        float time = value / GameLib.Def.FRAME_RATE;
        time = Common.ToRoundDown(time, 2);
        return time;
    }

    /// <summary>
    /// スピード計算
    /// </summary>
    /// <returns>The second.</returns>
    /// <param name="value">Value.</param>
    public float getSpeedTime(float value)
    {
        // Multiplies by 10000 and rounds up, which is the reverse of the 0.0001 scaling the
        // WeaponParam constructor applies to speed_base.
        return Mathf.Ceil(value*10000);
    }
    
    /// <summary>
    /// ターゲットの比較
    /// </summary>
    /// <returns>The same target.</returns>
    /// <param name="value0">Value0.</param>
    /// <param name="value1">Value1.</param>
    public byte isSameTarget(byte value0, byte value1){

        // Returns 0 when both values fall in the same category, both 3 or both not 3, and 1
        // otherwise. For example, (3,3) and (1,2) give 0, while (3,1) gives 1.
        byte flg = 1;
        if(value0 == 3 && value1 == 3){
            flg = 0;
        }else if(value0 != 3 && value1 != 3){
            flg = 0;
        }
        return flg;
    }
}

/// <summary>
/// Holds one weapon's stats, read from a DataRow and then rescaled; Serializable lets Unity
/// serialize its public fields.
/// </summary>
[System.Serializable]
public class WeaponParam{

    /// <summary>
    /// Set from the list index with a byte cast, so the index wraps above 255.
    /// </summary>
    public byte no;
    public float bomb_range;        //現在の爆発範囲
    public float bomb_range_rate;   //爆発範囲の倍率
    public float speed;             //現在の速度
    public float decayRate;

    /*　武器データ　*/
    public ushort bulletMaxNum{ get; private set;}//弾の最大数
    public uint weapon_id{ get; private set;}   //武器番号
    public ushort lv{ get; private set; }                //武器レベル

    public string name{ get; private set; }             //武器名
    public string info{ get; private set; }              //詳細情報

    public byte type{ get; private set; }                 //打撃タイプ
    public byte attribute{ get; private set; }          //種別

    public ushort power{ get; private set; }             //威力
    public float size{ get; private set; }                   //弾のサイズ
    public float bomb_image_rate { get; private set; }       //爆発時の弾の大きさ
    public float bomb_range_base{ get; private set; }        //爆発範囲
    public float shake{ get; private set; }                  //振動
    public float knock_back{ get; private set; }             //ノックバック

    public byte hit_num{ get; private set; }              //エフェクトに影響を与える

    public byte lock_on_type{ get; private set; }         //ロックオンのタイプ
    public byte lock_on_num{ get; private set; }          //ロックオンする目標
    public byte once_attack_num{ get; private set; }      //一度に出す弾の数
    public byte once_attack_delay{get; private set;}    //一度に出す弾のディレイ
    public byte attack_interval{ get; private set; }      //弾の生成間隔
    public ushort reload_attack_num { get; private set; } //ストックから補充できる数
    public ushort reload { get; private set; }            //リロード
    public float speed_base{ get; private set; }           //速度
    public float width_shake{ get; private set; }       　//射撃時の方向のブレ幅

    /*　出現条件/値段　*/
    public byte unlock_game_lv { get; private set; }                //ゲームレベル n以上
    public byte cost_type{ get; private set; }            //コストタイプ 0:移動コスト 1:資源
    public uint cost{ get; private set; }                 //資源値段

    public float distance { get; private set; }
    public float target { get; private set; }
    //表記される攻撃力
    public ushort showPower
    {
        // power times once_attack_num, rounded. For example, power 120 with 3 shots shows 360.
        get
        {
            ushort result = 0;
            if (lock_on_num <= 0)
            {
                result = (ushort)Mathf.RoundToInt(power * once_attack_num);
            }
            else
            {
                result = (ushort)Mathf.RoundToInt(power * once_attack_num);
            }
            return result;
        }
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="dr">Data row.</param>
    public WeaponParam(int index, DataRow dr){

        //　0から開始
        no = (byte)index;

        //　データセット
        weapon_id = System.Convert.ToUInt32(dr["weapon_id"]);
        // Each column is converted with System.Convert, so a missing column or a non-numeric value
        // throws here.
        lv = System.Convert.ToUInt16(dr["lv"]);
        name = System.Convert.ToString(dr["name"]);
        info = System.Convert.ToString(dr["info"]);
        type = System.Convert.ToByte(dr["type"]);
        attribute = System.Convert.ToByte(dr["attribute"]);
        power = System.Convert.ToUInt16(dr["power"]);
        // Several float stats are read through ToUInt16, so their table values are whole numbers
        // before the scaling below.
        size = System.Convert.ToUInt16(dr["size"]);
        bomb_image_rate = System.Convert.ToUInt16(dr["bomb_image_rate"]);
        bomb_range_base = System.Convert.ToUInt16(dr["bomb_range"]);
        shake = System.Convert.ToUInt16(dr["shake"]);
        knock_back = System.Convert.ToUInt16(dr["knock_back"]);
        hit_num = System.Convert.ToByte(dr["hit_num"]);
        lock_on_type = System.Convert.ToByte(dr["lock_on_type"]);
        lock_on_num = System.Convert.ToByte(dr["lock_on_num"]);
        once_attack_num = System.Convert.ToByte(dr["once_attack_num"]);
        once_attack_delay = System.Convert.ToByte(dr["once_attack_delay"]);
        attack_interval = System.Convert.ToByte(dr["attack_interval"]);
        reload_attack_num = System.Convert.ToUInt16(dr["reload_attack_num"]);
        reload = System.Convert.ToUInt16(dr["reload"]);
        speed_base = System.Convert.ToUInt16(dr["speed"]);
        width_shake = System.Convert.ToUInt16(dr["width_shake"]);
        unlock_game_lv = System.Convert.ToByte(dr["unlock_game_lv"]);
        cost_type = System.Convert.ToByte(dr["cost_type"]);
        cost = System.Convert.ToUInt32(dr["cost"]);

        //　変動式
        distance = speed_base;
        target = bomb_range_base;
        bomb_range_rate = 1.0f;

        //　データの補正
        size = size * 0.01f;
        // Table values are stored as hundredths (×0.01), or as ten-thousandths for the bomb values
        // and speed, so a raw bomb_range of 5000 becomes 0.5.
        bomb_image_rate = bomb_image_rate * 0.01f * 0.01f;
        bomb_range_base = bomb_range_base * 0.01f * 0.01f;
        bomb_range = bomb_range_base;
        speed_base = speed_base * 0.0001f;
        speed = speed_base;
        width_shake = width_shake * 0.01f;

        knock_back = knock_back * 0.01f;
        shake = shake * 0.01f;

        //　弾の最大数
        float interval = (attack_interval == 0) ? 1f : attack_interval;
        // Example: raw speed 500 becomes speed_base 0.05, and 1000/(0.05·100)+30 = 230. With an
        // interval of 10 this gives 23; with reload 0, once_attack_num 2 and lock_on_num 0 the
        // final cap is 23·(2·1+5) = 161.
        bulletMaxNum = (ushort)Mathf.CeilToInt((1000f / (speed_base * 100f) + 30f) / interval);
        if (reload > 0)
        {
            // This is integer division, so a reload larger than the cap drops it to 0, which the
            // next check raises to 1.
            bulletMaxNum = (ushort)(bulletMaxNum / reload);
        }
        if (bulletMaxNum <= 0){
            bulletMaxNum = 1;
        }
        // Each locked target beyond the first triples the per-volley factor, and 5 is always added
        // as headroom.
        bulletMaxNum = (ushort)(bulletMaxNum * Mathf.CeilToInt(once_attack_num * (lock_on_num <= 1 ? 1 : lock_on_num * 3) + 5));

        StringBuilder sb = new StringBuilder(info);
        // The full-width ＠ in the table text marks line breaks in the description.
        sb.Replace('＠', '\n');
        info = sb.ToString();
    }

    /// <summary>
    /// ステータスのレベルアップ
    /// </summary>
    /// <param name="status_no">該当する被アップグレードステータス　0.威力 1.射程 2.弾の生成間隔, 3.リロード, 4.爆発範囲</param>
    /// <param name="rate">倍率</param>
    public void statusUp(byte status_no, float rate)
    {
        switch (status_no)
        {
            case 0://威力
                power = (ushort)Mathf.RoundToInt((power * rate));
                break;
            case 1://射程
                // Only speed_base is scaled here; the speed field keeps the value set in the
                // constructor.
                speed_base = (speed_base * rate);
                break;
            case 2://生成間隔
                // The factor is 2 − rate, so rate 1.1 shortens an interval of 10 to 9. A rate of 2
                // or more drives it to 0 or below before the byte cast.
                attack_interval = (byte)Mathf.RoundToInt((attack_interval * (1 - (rate - 1))));
                break;
            case 3://リロード
                reload = (ushort)Mathf.RoundToInt((reload * (1 - (rate - 1))));
                break;
            case 4://爆発範囲
                // The multiplier accumulates, so two upgrades at 1.2 give 1.44 × bomb_range_base.
                bomb_range_rate *= rate;
                bomb_range = bomb_range_base * bomb_range_rate;
                break;
            // Status 5, and any number not listed, leaves every stat unchanged.
            case 5:
                break;
        }
    }
}
