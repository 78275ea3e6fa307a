/*
 * Drives the game through a GameSession from Main's side menu into each scene it opens, and checks
 * both the "show" screen dump and the server's own records reached through CallApi. Login creates
 * a fresh server user and copies its id, key and iv into PlayerPrefs. It also marks first play as
 * done, so the Title tap leads to Main; every test here calls it first. Open and Ready wait for
 * the scene name and for the LoadScene singleton to stop loading before the screen is read.
 * Printed captures Console output, where opened URLs appear, and ScoredUser seeds ranking entries
 * through battle start and end calls.
 */
using LitJson;
using UnityEngine;
using Xunit;

// Main's side menu and the scenes it opens: PlayerName, Ranking, HaveIngot, Contact, Backup (and News, Close, Shop).
public class SideMenuTests
{
	/// <summary>
	/// Every server reply is JSON with its payload under "ret", and the helpers read ids, keys,
	/// names, codes and statuses from that object.
	/// </summary>
	static JsonData Ret(string reply) { return JsonMapper.ToObject(reply)["ret"]; }

	/// <summary>A user made on the server (with free ingots), set in PlayerPrefs as one that has played, logged in to Main.</summary>
	internal static int Login(GameSession s, long freeIngot = 0)
	{
		JsonData user = Ret(s.Server.CallApi("user/create", "", "{}"));
		int id = (int)user["userId"];
		// Free ingots are added after creation through a debug call so the HaveIngot test can
		// assert an exact amount; with the default of 0 the call still runs.
		s.Server.CallApi("debug/addfreeingot", id.ToString(), "{\"freeIngot\":" + freeIngot + "}");
		PlayerPrefs.SetInt("USER_ID", id);
		PlayerPrefs.SetString("CRYPT_KEY", (string)user["key"]);
		PlayerPrefs.SetString("CRYPT_IV", (string)user["iv"]);
		// Without FIRST_PLAY_END the Title tap goes to the first battle instead of Main, as the
		// first-start test in TitleTests shows.
		PlayerPrefs.SetString("FIRST_PLAY_END", "true");
		s.Boot("Title");
		// The wait lets Title finish its startup requests before the tap that moves on.
		s.Do("wait 5", "tap 100 200");
		Ready(s, "Main");
		return id;
	}

	/// <summary>Runs until the scene is loaded and its loading screen has gone.</summary>
	static void Ready(GameSession s, string scene)
	{
		// The scene name changes before loading ends, so both conditions are awaited; a false
		// result from RunUntil fails the test here.
		Assert.True(s.RunUntil(() => s.Scene == scene && !SingletonMonoBehaviour<LoadScene>.GetInstance().isLoading()));
	}

	/// <summary>Opens the side menu, presses one of its buttons and shows the scene it loads.</summary>
	static string Open(GameSession s, string button, string scene)
	{
		// The "run 2" gives the side menu time to appear before a button under SideMenu(Clone) is
		// clicked.
		s.Do("click ButtonSideMenu", "run 2", "click SideMenu(Clone)/" + button);
		Ready(s, scene);
		return s.Do("show");
	}

	internal static string Printed(GameSession s, params string[] lines)
	{
		var old = System.Console.Out;
		var w = new StringWriter();
		// Console output is redirected only while these commands run, and finally restores it even
		// when a command throws, so later output does not go into this writer.
		System.Console.SetOut(w);
		try { s.Do(lines); } finally { System.Console.SetOut(old); }
		return w.ToString();
	}

	static string ServerName(GameSession s, int id)
	{
		// Reads the name the server stores, apart from anything the client shows, so a rename can
		// be checked as really sent.
		return (string)Ret(s.Server.CallApi("user/info", id.ToString(), "{}"))["userName"];
	}

	[Fact]
	public void SideMenuPrintsTheNewsUrlClosesAndEachButtonLoadsItsScene()
	{
		using var s = new GameSession();
		Login(s);
		// The news button loads no scene; its only effect is the printed URL, which is the
		// server's BaseUrl followed by "news".
		string printed = Printed(s, "click ButtonSideMenu", "run 2", "click SideMenu(Clone)/_newsButton", "run 2");
		Assert.Contains("open URL: " + s.Server.BaseUrl + "news", printed);
		// Pressing a menu button also closes the menu, so no SideMenu clone is left in the dump.
		Assert.DoesNotContain("SideMenu(Clone)", s.Do("show"));
		Assert.Contains("SideMenu(Clone)/_rankingLabel: \"Ranking\"", s.Do("click ButtonSideMenu", "run 2", "show"));
		// The close button removes the menu and leaves the game on Main.
		s.Do("click SideMenu(Clone)/CloseButton", "run 2");
		Assert.DoesNotContain("SideMenu(Clone)", s.Do("show"));
		Assert.Equal("Main", s.Scene);

		foreach (string scene in new[] { "PlayerName", "Ranking", "HaveIngot", "Contact", "Backup" })
		{
			// Button names follow the scene name: "PlayerName" gives "_playerNameButton" and
			// "HaveIngot" gives "_haveIngotButton".
			string button = "_" + char.ToLower(scene[0]) + scene.Substring(1) + "Button";
			// Each of these scenes has a back button under <Scene>Manage, and Main must be ready
			// again before the next button is tried.
			Assert.Contains(scene + "Manage/_navigationController/_backButton", Open(s, button, scene));
			s.Do("click _backButton");
			Ready(s, "Main");
		}
		// Shop is checked only for its ShopManage object, and last, since no way back to Main
		// follows it.
		Assert.Contains("ShopManage", Open(s, "_shopButton", "Shop"));
	}

	[Fact]
	public void HaveIngotShowsFreeAndPaidIngotsAndGoesBackToMain()
	{
		using var s = new GameSession();
		Login(s, 15);
		string screen = Open(s, "_haveIngotButton", "HaveIngot");
		// The 15 free ingots from Login show as "15G"; paid ingots stay at zero because none were
		// bought.
		Assert.Contains("_labelIngotFree: \"15G\"", screen);
		Assert.Contains("_labelIngotPay: \"0G\"", screen);
		s.Do("click _backButton");
		Assert.True(s.RunUntil(() => s.Scene == "Main"));
	}

	[Fact]
	public void RenameSendsTheNameAndShowsIt()
	{
		using var s = new GameSession();
		int id = Login(s);
		Open(s, "_playerNameButton", "PlayerName");
		// After OK the accepted name becomes the input field's placeholder, and the "wait 2"
		// leaves time for the rename request.
		string screen = s.Do("type _inputFieldPlayerName Speedy", "click _buttonOk", "wait 2", "show");
		Assert.Contains("_inputFieldPlayerName/Placeholder: \"Speedy\"", screen);
		// The name must be in both the client UserData singleton and the server record.
		Assert.Equal("Speedy", Singleton<UserData>.GetInstance().UserName);
		Assert.Equal("Speedy", ServerName(s, id));
	}

	[Fact]
	public void RenameRefusesEmptyAndOverLongNamesWithAnAlert()
	{
		using var s = new GameSession();
		int id = Login(s);
		string before = ServerName(s, id);
		Open(s, "_playerNameButton", "PlayerName");
		// Empty; 25 characters; 13 kana (39 UTF-8 bytes): each gets the alert and sends nothing.
		foreach (string name in new[] { "", new string('a', 25), new string('あ', 13) })
		{
			string screen = s.Do("type _inputFieldPlayerName " + name, "click _buttonOk", "wait 1", "show");
			Assert.Contains("_messageLabel: \"This name cannot be used.\"", screen);
			// The alert is dismissed first so the next name can be typed into the field.
			s.Do("click _okButton", "run 2");
			Assert.Equal(before, ServerName(s, id));
		}
		// 24 characters and 12 kana (36 bytes) are within the limits.
		foreach (string name in new[] { new string('a', 24), new string('あ', 12) })
		{
			s.Do("type _inputFieldPlayerName " + name, "click _buttonOk", "wait 2");
			// Each accepted name replaces the one before it on the server, so matching name shows
			// that this rename went through.
			Assert.Equal(name, ServerName(s, id));
		}
	}

	/// <summary>A user made on the server whose best score with car 1 is kills x 100 on gameLv (100 on the levels before it).</summary>
	static void ScoredUser(GameSession s, int kills, int gameLv = 1)
	{
		string id = Ret(s.Server.CallApi("user/create", "", "{}"))["userId"].ToString();
		// ScoredUser(s, 7, 2) plays level 1 with 1 kill (100) and then level 2 with 7 kills (700).
		for (int lv = 1; lv <= gameLv; lv++)
		{
			s.Server.CallApi("battle/start", id, "{\"gameLv\":" + lv + ",\"carId\":1}");
			s.Server.CallApi("battle/end", id, "{\"clear\":1,\"killObjectStr\":\"100001," + (lv == gameLv ? kills : 1) + "\"}");
		}
	}

	[Fact]
	public void RankingListsTheSelectedLevelAndCarAndReloadsWhenEitherChanges()
	{
		using var s = new GameSession();
		Login(s);
		// Three other users: 300 and 500 on level 1, and one with 100 on level 1 and 700 on level
		// 2; the logged-in user has no score.
		ScoredUser(s, 3);
		ScoredUser(s, 5);
		ScoredUser(s, 7, 2);
		string screen = Open(s, "_rankingButton", "Ranking");
		Assert.Contains("_difficultyLabel: \"Easy\"", screen);
		Assert.Contains("_rankLabel: \"1\"", screen);
		Assert.Contains("_valueLabel: \"500\"", screen);
		// Level 1 ranks all three seeded users, including the one whose 100 came on the way to
		// level 2.
		Assert.Equal(3, Singleton<RankingData>.GetInstance().RankingDataList.Count);

		// The right arrow moves the level pager to level 2, and the list reloads with only that
		// level's scores.
		screen = s.Do("click _rankingGameLvPagingScrollViewController/_arrowRightObj", "wait 2", "show");
		Assert.Contains("_difficultyLabel: \"Normal\"", screen);
		Assert.Equal(2, Singleton<RankingData>.GetInstance().gameLvId);
		Assert.Contains("_valueLabel: \"700\"", screen);
		Assert.DoesNotContain("_valueLabel: \"500\"", screen);

		// Changing the car also reloads the list; no seeded battle used car 2, so the list is
		// empty and no cell rows are drawn.
		screen = s.Do("click _rankingCarPagingScrollViewController/_arrowRightObj", "wait 2", "show");
		Assert.Equal(2, Singleton<RankingData>.GetInstance().carId);
		Assert.Empty(Singleton<RankingData>.GetInstance().RankingDataList);
		Assert.DoesNotContain("_cellBase(Clone)/_rankLabel", screen);
	}

	[Fact]
	public void RankingScrolledToTheEndAppendsTheNextPageOfTwenty()
	{
		using var s = new GameSession();
		Login(s);
		// 23 users score 100 up to 2,300, so the first page of 20 runs from 2,300 down to 400.
		for (int kills = 1; kills <= 23; kills++) { ScoredUser(s, kills); }
		string screen = Open(s, "_rankingButton", "Ranking");
		Assert.Contains("_valueLabel: \"2,300\"", screen);
		Assert.Equal(20, Singleton<RankingData>.GetInstance().RankingDataList.Count);

		// A scroll value of 0 is treated here as the end of the list; it is sent twice with waits,
		// and the offset of 20 shows the second page was requested.
		screen = s.Do("scroll _rankingListController 0", "wait 2", "scroll _rankingListController 0", "wait 1", "show");
		// Page 2 holds ranks 21-23 (scores 300, 200, 100), shown after the first 20 rows.
		Assert.Equal(20, Singleton<RankingData>.GetInstance().offset);
		Assert.Contains("_rankLabel: \"23\"", screen);
		Assert.Contains("_valueLabel: \"100\"", screen);
		Assert.Contains("_rankLabel: \"22\"", screen);
	}

	[Fact]
	public void BackupCreateShowsTheCodeAndItsExpiry()
	{
		using var s = new GameSession();
		long now = 1800000000;
		// The server clock is fixed so the expiry text can be computed exactly.
		s.Server.Clock = () => now;
		Login(s);
		Open(s, "_backupButton", "Backup");
		string screen = s.Do("click _buttonCreate", "wait 2", "show");
		// The code is taken from the dump as the word characters inside the quotes of _labelCode.
		string code = System.Text.RegularExpressions.Regex.Match(screen, "_labelCode: \"(\\w+)\"").Groups[1].Value;
		Assert.Equal(12, code.Length);
		// The expected expiry is now plus TAKEOVER_DAYS times 86,400 seconds, shown in local time
		// in the label's format.
		string expiry = System.DateTimeOffset.FromUnixTimeSeconds(now + GameServer.Server.TAKEOVER_DAYS * 86400).LocalDateTime.ToString("yyyy MM/dd HH:mm:ss");
		Assert.Contains("_labelActiveTime: \"Valid until:" + expiry + "\"", screen);
		// The code shown is the one the server keeps: it restores this user.
		Assert.Equal(0, (int)Ret(s.Server.CallApi("takeover/submit", "", "{\"code\":\"" + code + "\"}"))["status"]);
	}

	[Fact]
	public void BackupInputAlertsOnEmptyWrongAndExpiredCodesAndRestoresWithAValidOne()
	{
		using var s = new GameSession();
		long now = 1800000000;
		s.Server.Clock = () => now;
		Login(s);
		JsonData other = Ret(s.Server.CallApi("user/create", "", "{}"));
		string otherId = other["userId"].ToString();
		string thirdId = Ret(s.Server.CallApi("user/create", "", "{}"))["userId"].ToString();
		string expired = (string)Ret(s.Server.CallApi("takeover/create", thirdId, "{}"))["code"];
		// The third user's code is made before the clock moves 8 days, and the test relies on this
		// to make that code expired while the other user's new code is still valid.
		now += 8 * 86400;
		string valid = (string)Ret(s.Server.CallApi("takeover/create", otherId, "{}"))["code"];

		Open(s, "_backupButton", "Backup");
		// The input button opens code entry before anything is typed.
		s.Do("click _buttonInput", "run 2");
		// Each pair is a code and the alert text it must raise; the alert is closed after each
		// one.
		var alerts = new[] { ("", "Please enter a code."), ("NOSUCHCODE", "This code does not exist."), (expired, "This code has expired.") };
		foreach (var (code, message) in alerts)
		{
			string screen = s.Do("type _inputFieldCode " + code, "click _buttonOk", "wait 2", "show");
			Assert.Contains("_messageLabel: \"" + message + "\"", screen);
			s.Do("click _okButton", "run 2");
		}

		// A valid code takes over the other user's account, and closing the alert sends the game
		// back to Title.
		Assert.Contains("_messageLabel: \"Your data was taken over.\"", s.Do("type _inputFieldCode " + valid, "click _buttonOk", "wait 2", "show"));
		s.Do("click _okButton");
		Assert.True(s.RunUntil(() => s.Scene == "Title"));
		// The stored id and crypt key are now the other user's, so the next Title tap logs in as
		// that user.
		Assert.Equal(otherId, PlayerPrefs.GetInt("USER_ID").ToString());
		Assert.Equal((string)other["key"], PlayerPrefs.GetString("CRYPT_KEY"));
		s.Do("wait 5", "tap 100 200");
		Assert.True(s.RunUntil(() => s.Scene == "Main"));
		Assert.Equal(otherId, Singleton<UserData>.GetInstance().UserId.ToString());
		Assert.Equal((string)other["userName"], Singleton<UserData>.GetInstance().UserName);
	}

	[Fact]
	public void ContactButtonsOpenAMailWithTheirSubjectAndTheUsersData()
	{
		using var s = new GameSession();
		int id = Login(s);
		Open(s, "_contactButton", "Contact");
		string printed = Printed(s, "click _buttonRequest", "click _buttonDefect", "click _buttonShopUse", "click _buttonOthers");
		// Only the mailto lines are kept, in the order the four buttons were clicked.
		string[] urls = printed.Split('\n').Where(l => l.StartsWith("open URL: mailto:")).ToArray();
		Assert.Equal(4, urls.Length);
		string[] subjects = { "【ご要望】", "【不具合】", "【ゴールド購入】", "【その他】" };
		for (int i = 0; i < 4; i++)
		{
			// Subject and body are compared URL-escaped, as they appear in the mailto link.
			Assert.Contains("?subject=" + System.Uri.EscapeDataString(subjects[i]) + "&body=", urls[i]);
			// The body begins with the server's user name and the numeric id, each on its own
			// line.
			Assert.Contains(System.Uri.EscapeDataString("ユーザ名：" + ServerName(s, id) + "\nユーザID：" + id + "\n"), urls[i]);
		}
	}
}
