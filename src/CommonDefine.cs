using GameLib;

/// <summary>
/// Shared constants.
/// </summary>
public class CommonDefine
{
	public enum EShopAgeType
	{
		CONFIRM_AGE = Def.AGE_TYPE_UNKNOWN,	// age not chosen yet: the shop asks first
	}

	/// <summary>
	/// Sound-effect types, passed to AudioManage.playSe as they are.
	/// </summary>
	public static class SeKind
	{
		public const int BACK = AudioSeType.UI;
	}
}
