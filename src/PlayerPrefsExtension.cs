using UnityEngine;

/// <summary>
/// PlayerPrefs.GetLong/SetLong as the scripts call them; the value is kept as a decimal string.
/// </summary>
public static class PlayerPrefsExtension
{
	extension(PlayerPrefs)
	{
		public static long GetLong(string key, long defaultValue = 0)
		{
			long value;
			return long.TryParse(PlayerPrefs.GetString(key, string.Empty), out value) ? value : defaultValue;
		}

		public static void SetLong(string key, long value)
		{
			PlayerPrefs.SetString(key, value.ToString());
		}
	}
}
