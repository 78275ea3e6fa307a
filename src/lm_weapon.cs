/// <summary>
/// 武器のマスタデータ (lm_weapon)
/// </summary>
public class lm_weapon : Singleton<lm_weapon> {
	/// <summary>
	/// The car's main weapon row, then its sub weapon row.
	/// </summary>
	public DataTable getUserEquipWeaponData( CarData.Data car ) {
		return Singleton<LocalDataBase>.GetInstance().ExecuteQuery(
			"SELECT * FROM lm_weapon WHERE weapon_id IN (@p0, @p1) ORDER BY weapon_id <> @p0", car.main_weapon, car.sub_weapon );
	}
}
