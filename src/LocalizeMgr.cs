/*
 * Maps the device's system language to a country code and provides a debug dump of every
 * SystemLanguage value.
 */
using UnityEngine;
using System.IO;

public class LocalizeMgr {

	public enum COUNTRY_CODE {
		NONE = -1,
		JAPAN = 392,
		UNITED_STATES = 840,
	}

	//JPN
	//US
	public static COUNTRY_CODE getCountryCode() {
		
		COUNTRY_CODE code = COUNTRY_CODE.NONE; 

		SystemLanguage lang = Application.systemLanguage;
		// Only Japanese gives JAPAN; every other language, including Unknown, falls back to
		// UNITED_STATES, so NONE is never returned.
		switch (lang) {
		case SystemLanguage.Japanese:
			code = COUNTRY_CODE.JAPAN;
			break;
		default:
			code = COUNTRY_CODE.UNITED_STATES;
			break;
		}

		return code;
	}
	
	public static void debugSystemLanguage() {
		string masse = string.Empty;
		foreach (SystemLanguage language in System.Enum.GetValues(typeof(SystemLanguage))) {
			DebugLogger.Log(language + " : " + (int)language);
			masse += language + " : " + (int)language + "\n";
		}

		// Overwrites the file, whose path is relative to the working directory, with one name :
		// value line per language.
		StreamWriter streamWriter = new StreamWriter("Assets/systemLanguage.txt", false);
		streamWriter.WriteLine(masse);
		streamWriter.Flush();
		streamWriter.Close();
	}
}
