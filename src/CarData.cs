/*
 * Holds car stats, loaded as DataRows from the lm_car_data singleton, in a list. The set methods
 * fill that list, replacing it when resetFlg is true and appending to it otherwise. The
 * battle-time accessors at the bottom act on element 0, which setSelectCarData fills with the
 * user's selected car and level, so a set method must run before them. Data turns the raw integer
 * columns into per-car state: current HP, a speed that braking reduces, and a stowed count that
 * slows the car once it exceeds capacity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Data;

public class CarData : Singleton<CarData> {

    /// <summary>
    /// Per-car record built from one DataRow. Some column names differ from the property names: hp
    /// feeds hp_max, speed feeds speed_base and gold feeds cost.
    /// </summary>
    public class Data {
        public Data( DataRow dr ) {
            car_id = Convert.ToUInt32( dr["car_id"] );
            lv = Convert.ToUInt16( dr["lv"] );
            name = Convert.ToString( dr["name"] );
            info = Convert.ToString( dr["info"] );
            hp_max = Convert.ToUInt32( dr["hp"] );
            speed_base = Convert.ToUInt16( dr["speed"] );
            capacity = Convert.ToUInt16( dr["capacity"] );
            pull_range_rate = Convert.ToUInt16( dr["pull_range_rate"] );
            main_weapon = Convert.ToUInt16( dr["main_weapon"] );
            sub_weapon = Convert.ToUInt16( dr["sub_weapon"] );
            unlock_game_lv = Convert.ToByte( dr["unlock_game_lv"] );
            cost_type = Convert.ToByte( dr["cost_type"] );
            cost = Convert.ToUInt32( dr["gold"] );
            car_type = Convert.ToByte( dr["car_type"] );
     
            capacity_now = 0;
     
            hp = hp_max;
            // Raw speed is divided by 10000, so a speed column of 500 gives 0.05. pull_range_rate
            // is scaled the same way on the next line.
            speed = speed_base * 0.01f * 0.01f;
            pull_range_rate = pull_range_rate * 0.01f * 0.01f;
        }

        public uint car_id { get; private set; }
        public ushort lv { get; private set; }
        public string name { get; private set; }
        public string info { get; private set; }
        public uint hp_max { get; private set; }
        public ushort speed_base { get; private set; }
        public ushort capacity { get; private set; }
        public float pull_range_rate { get; private set; }
        public ushort main_weapon { get; private set; }
        public ushort sub_weapon { get; private set; }
        public byte unlock_game_lv { get; private set; }
        public byte cost_type { get; private set; }
        public uint cost { get; private set; }
        public byte car_type { get; private set; }

        //　搭載数
        public ushort capacity_now { get; private set; }
        /// <summary>
        /// Starts equal to hp_max, and setHp never raises it above hp_max.
        /// </summary>
        public uint hp { get; private set; } // 現在の最大HP
        public float speed { get; private set; } // 車のスピード
        
        /// <summary>
        /// ステータスアップ
        /// </summary>
        /// <param name="status_no">ステータスNo</param>
        /// <param name="rate">増加率</param>
        public void statusUp( byte status_no, float rate ) {
            // Only status number 5 has an effect; any other value leaves the car unchanged.
            switch ( status_no ) {
                case 5:
                    // Heals by the bonus fraction of max HP: hp_max 200 with rate 1.1 adds 20 to
                    // the current HP. The amount is rounded to an integer and the result is still
                    // capped at hp_max.
                    float decimal_rate = rate - 1;
                    float enhance = hp_max * decimal_rate;
                    enhance = Mathf.RoundToInt( enhance );
                    setHp( (uint)( enhance + hp ) );
                    break;
            }
        }

        /// <summary>
        /// HPのセッター
        /// </summary>
        public void setHp( uint value ) {
            if ( value > hp_max ) {
                value = hp_max;
            }
            hp = value;
        }

        /// <summary>
        /// ダメージ処理
        /// </summary>
        /// <param name="power"></param>
        public void damage( long power ) {
            // A uint hp minus a long power is computed as a long, so it cannot wrap around. For
            // example, hp 30 hit for 50 gives -20, which is clamped to 0.
            long next = hp - power;
            if ( next <= 0 ) {
                next = 0;
            }
            hp = (uint)next;
        }
       
        /// <summary>
        /// 死亡しているか
        /// </summary>
        /// <returns>死んでいるか</returns>
        public bool isDead() {
            return ( hp == 0 ) ? true : false;
        }

        /// <summary>
        /// スピードのブレーキ
        /// </summary>
        public float brake( float rate ) {
            // Multiplies the stored speed, so repeated braking compounds: 0.05 braked twice at 0.5
            // becomes 0.0125. No shown method undoes it.
            speed *= rate;
            return speed;
        }

        /// <summary>
        /// 積載する
        /// </summary>
        public ushort stow( ushort num ) {
            // The count is not limited by capacity; going over capacity is what getSpeedRate
            // penalizes.
            capacity_now += num;
            return capacity_now;
        }
        
        /// <summary>
        /// スピードのゲッター
        /// </summary>
        public float getSpeed() {
            return speed * getSpeedRate();
        }

        /// <summary>
        /// スピード用のレートを取得
        /// </summary>
        public float getSpeedRate() {
            // Capacity 10 with 20 stowed gives 0.5, and with 15 stowed about 0.67. At or under
            // capacity the rate clamps to 1. With nothing stowed, float division of a nonzero
            // capacity by 0 gives infinity, which also clamps to 1.
            float rate = (float)capacity / capacity_now;
            if ( rate < (0.5f) ){
                rate = (0.5f);
            } else if ( rate > 1 ) {
                rate = 1;
            }
            return rate;
        }
    }

    /// <summary>
    /// Element 0 is the car used by the single-car accessors below.
    /// </summary>
    private List<Data> _dataList;

    /// <summary>
    /// 車のデータを全てセット
    /// </summary>
    public void setAllCarData( bool resetFlg = true ) {
        DataTable carDt = Singleton<lm_car_data>.GetInstance().getAllCarData();
        // With resetFlg false the rows are appended, so the list must already have been created by
        // an earlier call.
        if ( resetFlg ) {
            _dataList = new List<Data>();
        }

        int count = carDt.Rows.Count;
        for ( int i = 0; i < count; ++ i ) {
            DataRow dr = carDt.Rows[i];
            Data data = new Data( dr );
            _dataList.Add( data );
        }
    }

    /// <summary>
    /// 車のデータをレベルを指定して全て取得
    /// </summary>
    /// <param name="carLv"></param>
    public void setAllCarDataFromLv( int carLv, bool resetFlg = true ) {
        DataTable carDt = Singleton<lm_car_data>.GetInstance().getAllCarDataFromLv( carLv );
        if ( resetFlg ) {
            _dataList = new List<Data>();
        }

        int count = carDt.Rows.Count;
        for ( int i = 0; i < count; ++i ) {
            DataRow dr = carDt.Rows[i];
            Data data = new Data( dr ); 
            _dataList.Add( data );
        }
    }

    /// <summary>
    /// 車のIDとレベルを指定して取得
    /// </summary>
    /// <param name="carId"></param>
    /// <param name="carLv"></param>
    public void setCarDataFromIdAndLv( int carId, int carLv, bool resetFlg = true ) {
        DataTable carDt = Singleton<lm_car_data>.GetInstance().getCarData((uint)carId, (ushort)carLv );
        if ( resetFlg ) {
            _dataList = new List<Data>();
        }

        int count = carDt.Rows.Count;
        for ( int i = 0; i < count; ++i ) {
            DataRow dr = carDt.Rows[i];
            Data data = new Data( dr ); 
            _dataList.Add( data );
        }
    }

    /// <summary>
    /// 車のIDを指定して最大レベルの車を取得
    /// </summary>
    /// <param name="carId"></param>
    public int setMaxLvCarDataFromId( int carId, bool resetFlg = true ) {
        // Holds the last row converted; its level becomes the return value.
        Data data = null;
        DataTable carDt = Singleton<lm_car_data>.GetInstance().getMaxLvCarData((uint)carId );
        if ( resetFlg ) {
            _dataList = new List<Data>();
        }
        int count = carDt.Rows.Count;
        for ( int i = 0; i < count; ++i ) {
            DataRow dr = carDt.Rows[i];
            data = new Data( dr );
            _dataList.Add( data );
        }
        
        // 最大LVを返す
        int maxLv = 0;
        // -1 means the query returned no rows, even if resetFlg false left older entries in the
        // list.
        if ( data != null ) {
            maxLv = data.lv;
        } else {
            maxLv = -1;
        }
        return maxLv;
    }

    // 選択している車のデータをセット
    public void setSelectCarData() {
        UserData user = Singleton<UserData>.GetInstance();
        int carId = user.getSelectCarID();
        int carLv = user.getSelectCarLv();
        // Always replaces the list, so the selected car sits at index 0 when a row exists.
        DataTable carDt = Singleton<lm_car_data>.GetInstance().getCarData((uint)carId, (ushort)carLv );
        _dataList = new List<Data>();
        int count = carDt.Rows.Count;
        for ( int i = 0; i < count; ++ i ) {
            DataRow dr = carDt.Rows[i];
            Data data = new Data( dr );
            _dataList.Add( data );
        }
    }

    // 指定した情報を元にすでに読み込まれたデータを削除する。
    public void removeCarDataFromIdAndLv( int carId, int carLv ) {
        // 空ならおかしい
        if ( _dataList == null ) {
            return;
        }
        // 最小LVなら削除できない。
        if ( carLv == 1 ) {
            return;
        }
        int count = _dataList.Count;
        for ( int i = 0; i < count; ++ i ) {
            // Only the first matching entry is removed. The loop stops right after because removal
            // shifts the list.
            if ( _dataList[i].car_id == carId && _dataList[i].lv == carLv ) {
                _dataList.Remove( _dataList[i] );
                break;
            }
        }
    }

    // IDとLVを指定して一つのデータを返す
    public CarData.Data getCarDataFromIdAndLv( int carId, int carLv ) {
        Data data = null;
        DataTable carDt = Singleton<lm_car_data>.GetInstance().getCarData( (uint)carId, (ushort)carLv );
        int count = carDt.Rows.Count;
        // Returns null unless the query yields exactly one row; _dataList is not touched.
        if ( count != 1 ) {
            return data;
        }
        DataRow dr = carDt.Rows[0];
        data = new Data( dr );
        return data;
    }

    // 車のステータスを強化する
    public void upgradeCarStatus( byte status_no, float rate ) {
        // Applies to the car at index 0 only.
        _dataList[0].statusUp( status_no, rate );
    }

    /// <summary>
    /// 全ての車のデータを取得する
    /// </summary>
    public List<Data> getAllCarData() {
        return _dataList;
    }

    /// <summary>
    /// 選択している車のデータを返す
    /// </summary>
    public Data getSelectCarData() {
        return _dataList[0];
    }

    /// <summary>
    /// ゲーム中HPのゲッター
    /// </summary>
    public long getHp() {
        return _dataList[0].hp;
    }

    /// <summary>
    /// スピードのゲッター
    /// </summary>
    public float getSpeed() {
        return _dataList[0].getSpeed();
    }

    /// <summary>
    /// スピードのゲッター
    /// </summary>
    public float getBaseSpeed() {
        // Uses the same 1/10000 scaling as the constructor but reads the raw column, so braking
        // and load do not affect it.
        return _dataList[0].speed_base * 0.01f * 0.01f;
    }

    /// <summary>
    /// スクロールする時のスピードのゲッター
    /// </summary>
    public float getScrollSpeed() {
        // Returns the same value as getSpeed.
        return _dataList[0].getSpeed();
    }

    /// <summary>
    /// レートを取得する
    /// </summary>
    public float getSpeedRate() {
        return _dataList[0].getSpeedRate();
    }

    /// <summary>
    /// 吸引範囲を取得
    /// </summary>
    public float getPullRangeRate() {
        return _dataList[0].pull_range_rate;
    }

    /// <summary>
    /// HPのセッター
    /// </summary>
    public void setHp(uint value) {
        _dataList[0].setHp( value );
    }

    /// <summary>
    /// ダメージ処理
    /// </summary>
    /// <param name="power"></param>
    public void damage( long power ) {
        _dataList[0].damage( power );
    }
   
    /// <summary>
    /// 死亡しているか
    /// </summary>
    /// <returns>死んでいるか</returns>
    public bool isDead() {
        return _dataList[0].isDead();
    }

    /// <summary>
    /// スピードのブレーキ
    /// </summary>
    public float brake( float rate ) {
        return _dataList[0].brake( rate );
    }

    /// <summary>
    /// 積載する
    /// </summary>
    public ushort stow( ushort num = 1 ) {
        return _dataList[0].stow( num );
    }

}
