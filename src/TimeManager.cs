/*
 * Keeps a game clock that runs from a base date set by SetBaseTime and advances by Unity's
 * Time.time since that call. SetTimeOffset can shift this clock and speed it up after a scale
 * point. GetNowDateTime is the single source of "now" for the formatting, period, day-boundary and
 * time-zone helpers. Date strings are expected as "yyyy-MM-dd HH:mm:ss": DateTime2String writes
 * that format, and String2DateTime parses it by splitting on space, dash and colon.
 */
using System;
using UnityEngine;

public static class TimeManager {
	/// <summary>
	/// SetTimeOffset counts its scale base in seconds from this point, and FromUnixTime converts
	/// from it.
	/// </summary>
	private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// タイムゾーン
	/// </summary>
	public enum TIME_ZONE {
		EARLY_MORNING,	// 朝早い
		MORNING,		// 朝
		NOON,			// 昼
		EVENING,		// 夜
		NIGHT,			// 夜遅い
	}

	//---------------------------------------------
	// 現在時刻の取得
	//---------------------------------------------
	static DateTime		_get_time;				// 最後に取得した日時
	static float		_time = -1.0f;			// ゲームを起動して経過時間
	static float		_time_offs = 0;			// 生成したタイミングのオフセット
	static DateTimeOffset _time_scale_base;		// 倍率をかけたいタイミング
	static float		_time_scale = 0;		// 倍率

	/// <summary>
	/// 時刻を指定
	/// </summary>
	public static void SetBaseTime(string a_time)  {  SetBaseTime(String2DateTime(a_time));  }
	public static void SetBaseTime(DateTime a_time) {
		_get_time = a_time;
		// Resets the elapsed-time origin, so at this frame GetNowDateTime returns a_time plus only
		// the offset.
		_time = Time.time;
	}

	/// <summary>
	/// 時差を計算してセット
	/// </summary>
	public static void SetTimeOffset( float time_offs, int unix_epoch_scale_base, float scale )
	{
		DateTimeOffset base_time = new DateTimeOffset( UNIX_EPOCH );
		_time_offs = time_offs;
        // The argument counts seconds from the Unix epoch; 86400 puts the scale base one day after
        // it.
        _time_scale_base = base_time.AddSeconds( unix_epoch_scale_base );
        _time_scale = scale;
	}

	/// <summary>
	/// 現在日時を取得（取得からの経過時間分進める）※ UTC
	/// </summary>
	public static DateTime GetNowDateTime(bool update = false) {
		// 起動直後からの経過秒を追加して帰す
        // Before SetBaseTime, this is DateTime.MinValue plus Time.time + 1 seconds.
        // SetTimeOffset's offset is added, and the time past its scale base runs at its scale (0 = none set).
        DateTime now = _get_time.AddSeconds( Time.time - _time + _time_offs );
        if( _time_scale > 0 && now > _time_scale_base.DateTime ) {
            // Example: base 10:00, scale 2, unscaled now 10:30 gives 10:00 plus 1800 × 2 = 3600 s,
            // so 11:00. Times at or before the base are left unscaled.
            now = _time_scale_base.DateTime.AddSeconds( (now - _time_scale_base.DateTime).TotalSeconds * _time_scale );
        }
        return now;
	}

	/// <summary>
	/// 現在日時をstringで取得
	/// </summary>
	public static string GetNowTime(string aFormat = "yyyy-MM-dd HH:mm:ss") {
		return GetNowDateTime().ToString(aFormat);
	}

	/// <summary>
	/// 日付のみ取得
	/// </summary>
	public static string GetNowDate() {
		return GetNowTime("yyyy-MM-dd");
	}

	/// <summary>
	/// String型からDateTimeへ変換
	/// </summary>
	public static DateTime String2DateTime(string aTime) {
		// Expects exactly one space between the date and time parts. A missing part throws
		// IndexOutOfRangeException, and non-numeric parts make int.Parse throw FormatException.
		string[] dateAndTime   = aTime.Split(' ');
		string[] dateParts = dateAndTime[0].Split('-');
		string[] timeParts   = dateAndTime[1].Split(':');

		return new DateTime(int.Parse(dateParts[0]), int.Parse(dateParts[1]), int.Parse(dateParts[2]), int.Parse(timeParts[0]), int.Parse(timeParts[1]), int.Parse(timeParts[2]));
	}

	/// <summary>
	/// DateTime型からStringへ変換
	/// </summary>
	public static string DateTime2String(DateTime aDateTime) {
		return aDateTime.ToString("yyyy-MM-dd HH:mm:ss");
	}
	
	/// <summary>
	/// 時間を指定したフォーマットの形式に変換
	/// </summary>
	public static string StringFormat(string aTime, string aFormat = "yyyy-MM-dd HH:mm:ss") {
		DateTime time = String2DateTime(aTime);
		return time.ToString(aFormat);
	}
	
	/// <summary>
	/// stringからlongへ
	/// </summary>
	public static long String2Long(string aTime) {
		// Stripping the separators turns "yyyy-MM-dd HH:mm:ss" into a 14-digit number, and those
		// numbers sort in time order.
		aTime = aTime.Replace(" ", string.Empty);
		aTime = aTime.Replace("-", string.Empty);
		aTime = aTime.Replace(":", string.Empty);
		
		return long.Parse(aTime);
	}
	
	/// <summary>
	/// 時間の差分を返す
	/// </summary>
	public static TimeSpan DiffTime(string a_end_time)  {  return DiffTime(GetNowDateTime(), String2DateTime(a_end_time));  }
	public static TimeSpan DiffTime(string a_start_time, string a_end_time)  {  return DiffTime(String2DateTime(a_start_time), String2DateTime(a_end_time));  }
	public static TimeSpan DiffTime(DateTime a_end_time)  {  return DiffTime(GetNowDateTime(), a_end_time);  }
	public static TimeSpan DiffTime(DateTime a_start_time, DateTime a_end_time)
	{
		// Positive when the end is later; the overloads that take one argument measure from
		// GetNowDateTime to that end.
		return a_end_time - a_start_time;
	}

	/// <summary>
	/// 現在日時に秒足した時間をstringで取得
	/// </summary>
	public static string AddTimeSec(int a_add_sec, string a_check_time = null)
	{
		// A null check time means now, and the result is written back in the standard string
		// format.
		DateTime cutoff_date =  (a_check_time == null) ? GetNowDateTime() : String2DateTime(a_check_time);
		cutoff_date = cutoff_date.AddSeconds(a_add_sec);
        return DateTime2String(cutoff_date);
    }

	/// <summary>
	/// 現在日時に分足した時間をstringで取得
	/// </summary>
	public static string AddTimeMin(int a_add_min, string a_check_time = null)
	{
		DateTime cutoff_date =  (a_check_time == null) ? GetNowDateTime() : String2DateTime(a_check_time);
		cutoff_date = cutoff_date.AddMinutes(a_add_min);
        return DateTime2String(cutoff_date);
    }

	/// <summary>
	/// 指定日時に合致するかどうか？
	/// </summary>
	public static bool IsPeriod(string a_start_time, string a_end_time)
	{
		// A null bound leaves that side open: start falls back to DateTime.MinValue and end to
		// DateTime.MaxValue.
		DateTime start_time = (a_start_time == null) ? DateTime.MinValue : String2DateTime(a_start_time);
		DateTime end_time = (a_end_time == null) ? DateTime.MaxValue : String2DateTime(a_end_time);
		return IsPeriod(start_time, end_time, GetNowDateTime());
	}

	public static bool IsPeriod(string a_start_time, string a_end_time, string a_check_time)
	{
		DateTime start_time = (a_start_time == null) ? DateTime.MinValue : String2DateTime(a_start_time);
		DateTime end_time = (a_end_time == null) ? DateTime.MaxValue : String2DateTime(a_end_time);
		return IsPeriod(start_time, end_time, String2DateTime(a_check_time));
	}

    public static bool IsPeriod(DateTime a_start_time, DateTime a_end_time)  {  return IsPeriod(a_start_time, a_end_time, GetNowDateTime());  }
	public static bool IsPeriod(DateTime a_start_time, DateTime a_end_time, DateTime a_check_time)
	{
		// Both bounds are inclusive, so a check time equal to the start or the end counts as
		// inside.
		bool is_start = (DateTime.Compare(a_start_time, a_check_time) <= 0);
		bool is_end = !(DateTime.Compare(a_end_time, a_check_time) < 0);
		return (is_start && is_end);
	}

	/// <summary>
	/// 時刻が変わるまでの秒数を取得
	/// </summary>
	public static float GetNextSec() {
		// 現在時刻
		DateTime now = GetNowDateTime();
		// 秒表示から変更がかかる分だけを返す
		return (1000.0f - now.Millisecond) / 1000.0f;
	}

	/// <summary>
	/// 日変わり時間の取得
	/// </summary>
	public static DateTime getNextDayStartTime() {
		// 現在日時を取得
		DateTime now = GetNowDateTime();
		// The day is added before truncating so that month and year rollovers fall out of AddDays,
		// e.g. 23:30 on a month's last day gives 00:00 on the next month's first.
		now = now.AddDays( 1 );
		return getDayStartTime( now );
	}

	/// <summary>
	/// 本日の開始時間を取得
	/// </summary>
	public static DateTime getTodayStartTime() {
		DateTime now = GetNowDateTime();
		return getDayStartTime( now );
	}

	/// <summary>
	/// 日付から日変わりの時間を取得
	/// </summary>
	public static DateTime getDayStartTime( DateTime date ) {
		DateTime today = date;
		// Each component is subtracted rather than building a new DateTime, which keeps the Kind
		// of date; 13:45:20.500 becomes 00:00:00.000 of the same day.
		today = today.AddHours( -date.Hour );
		today = today.AddMinutes( -date.Minute );
		today = today.AddSeconds( -date.Second );
		today = today.AddMilliseconds( -date.Millisecond );
		return today;
	}

	/// <summary>
	/// 昨日の終了時間を取得
	/// </summary>
	public static DateTime getYesterdayEndTime() {
		DateTime now = GetNowDateTime();
		now = getDayStartTime( now );
		// One millisecond before today's midnight, i.e. 23:59:59.999 of the previous day.
		now = now.AddMilliseconds( -1 );
		return now;
	}

	/// <summary>
	/// 本日の終了時間を取得
	/// </summary>
	public static DateTime getTodayEndTime() {
		DateTime now = getNextDayStartTime();
		now = now.AddMilliseconds( -1 );
		return now;
	}
	
	/// <summary>
	/// 日にちが跨いでいるか
	/// </summary>
	public static bool IsExtendDay( DateTime a_date ) {
		DateTime now = GetNowDateTime();
		// Only calendar fields are compared, so 23:59 and 00:00 of the next day differ, while any
		// two times on the same day match.
		if( now.Year != a_date.Year ) return true;
		if( now.Month != a_date.Month ) return true;
		if( now.Day != a_date.Day ) return true;
		return false;
	}

	/// <summary>
	/// タイムゾーンを取得
	/// </summary>
	public static TIME_ZONE GetTimeZone(DateTime a_time) {  return GetTimeZone( DateTime2String( a_time ) );  }
	public static TIME_ZONE GetTimeZone(string a_time)
	{
		// Characters 11 to 15 are "HH:mm" in the standard format. Removing the colon turns 07:30
		// into 730, which falls in MORNING (600 to 1099).
		int zone_time = int.Parse( a_time.Substring( 11, 5 ).Replace( ":", string.Empty ) );
		if     ( (zone_time >= 300) && (zone_time < 600) ) return TIME_ZONE.EARLY_MORNING;
		else if( (zone_time >= 600) && (zone_time < 1100) ) return TIME_ZONE.MORNING;
		else if( (zone_time >= 1100) && (zone_time < 1500) ) return TIME_ZONE.NOON;
		else if( (zone_time >= 1500) && (zone_time < 1900) ) return TIME_ZONE.EVENING;
		// Covers 19:00 through 02:59, wrapping past midnight.
		return TIME_ZONE.NIGHT;
	}

	/// <summary>
	/// UnixTimeからローカル時刻のDateTimeへと変換
	/// </summary>
	public static DateTime FromUnixTime(long unixTime) {
		// Unlike GetNowDateTime, the result is converted to the device's local time zone.
		return UNIX_EPOCH.AddSeconds(unixTime).ToLocalTime();
	}
}
