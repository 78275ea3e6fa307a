/// <summary>
/// 車のマスタデータ (lm_car_data: one row per car and level)
/// </summary>
public class lm_car_data : Singleton<lm_car_data> {
	public DataTable getAllCarData() {
		return Singleton<LocalDataBase>.GetInstance().ExecuteQuery( "SELECT * FROM lm_car_data ORDER BY car_id, lv" );
	}

	public DataTable getAllCarDataFromLv( int lv ) {
		return Singleton<LocalDataBase>.GetInstance().ExecuteQuery( "SELECT * FROM lm_car_data WHERE lv = @p0 ORDER BY car_id", lv );
	}

	public DataTable getCarData( uint carId, ushort lv ) {
		return Singleton<LocalDataBase>.GetInstance().ExecuteQuery( "SELECT * FROM lm_car_data WHERE car_id = @p0 AND lv = @p1", carId, lv );
	}

	/// <summary>
	/// Every level of the car in rising order; the caller takes the last row as the maximum.
	/// </summary>
	public DataTable getMaxLvCarData( uint carId ) {
		return Singleton<LocalDataBase>.GetInstance().ExecuteQuery( "SELECT * FROM lm_car_data WHERE car_id = @p0 ORDER BY lv", carId );
	}

	public bool isExistsUnlockCar( byte gameLvId ) {
		DataTable dt = Singleton<LocalDataBase>.GetInstance().ExecuteQuery( "SELECT car_id FROM lm_car_data WHERE unlock_game_lv = @p0 LIMIT 1", gameLvId );
		return dt.Rows.Count > 0;
	}
}
