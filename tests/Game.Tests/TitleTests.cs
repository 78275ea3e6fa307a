/*
 * Boots the game from Title in a GameSession and follows where it goes. A first start creates a
 * user and enters the first battle, and a later start with that user logs in to Main. Restart
 * keeps PlayerPrefs and files between boots. The tests use this to check that the database is not
 * downloaded again, that a saved battle is cancelled, and that a link code is redeemed only once.
 */
using UnityEngine;
using Xunit;

// Title: domain/get, the master database, the data lists, then login and the way on.
public class TitleTests
{
	[Fact]
	public void FirstStartCreatesTheUserAndGoesToTheFirstBattleALaterStartLogsInToMain()
	{
		using var s = new GameSession();
		s.Boot();
		s.Do("wait 3", "tap 100 200");
		Assert.True(s.RunUntil(() => s.Scene == "Battle"));
		long userId = Singleton<UserData>.GetInstance().UserId;
		Assert.True(userId > 0);
		// The master database and load images are written to persistentDataPath during the first
		// start.
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "amz1504.db")));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "load_image", "bg_1")));
		Assert.True(PlayerPrefs.HasKey("FIRST_PLAY_END"));

		s.Restart();
		// The database's write time is read before the second boot; an equal time afterwards shows
		// the file was not written again.
		DateTime dbTime = File.GetLastWriteTimeUtc(Path.Combine(Application.persistentDataPath, "amz1504.db"));
		s.Boot();
		s.Do("wait 3", "tap 100 200");
		Assert.True(s.RunUntil(() => s.Scene == "Main"));
		Assert.Equal(userId, Singleton<UserData>.GetInstance().UserId);
		Assert.Equal(dbTime, File.GetLastWriteTimeUtc(Path.Combine(Application.persistentDataPath, "amz1504.db")));
	}

	[Fact]
	public void AFailedRequestShowsTheRetryDialogAndItsRetrySendsItAgain()
	{
		using var s = new GameSession();
		int port = s.Server.Port;
		// The port is saved first so Start can bring the server back at the address the game
		// already uses.
		s.Server.Stop();
		s.Boot();
		Assert.Contains(InAppliTextData.getInAppliText(InAppliTextData.IN_APPLI_TEXT_KEY.HTTP_RETRY_MESSAGE), s.Do("wait 3", "show"));

		s.Server.Start(port, s.Server.DataDir);
		// OK on the retry dialog repeats the failed request, and the game then goes on as on a
		// normal first start.
		s.Do("click _okButton", "wait 3", "tap 100 200");
		Assert.True(s.RunUntil(() => s.Scene == "Battle"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void CacheClearDeletesTheDatabaseAndDownloadsItAgain()
	{
		using var s = new GameSession();
		s.Boot();
		s.Do("wait 3");
		string db = Path.Combine(Application.persistentDataPath, "amz1504.db");
		// Overwriting the file with text lets the check tell a fresh download from the old file by
		// its first five characters.
		File.WriteAllText(db, "stale");
		s.Do("click _cacheClearButton", "run 2", "click _okButton", "wait 3");
		Assert.Equal("Title", s.Scene);
		Assert.NotEqual("stale", File.ReadAllText(db).Substring(0, 5));
	}

	[Fact]
	public void DeletingASavedBattleCancelsItOnTheServerAndGoesToMain()
	{
		using var s = new GameSession();
		s.Boot();
		s.Do("wait 3", "tap 100 200");
		Assert.True(s.RunUntil(() => s.Scene == "Battle"));
		string userId = Singleton<UserData>.GetInstance().UserId.ToString();
		// A suspension record makes the next boot offer the saved battle; its cancel button is
		// pressed after the Title tap.
		PlayerPrefs.SetString("BATTLE_SUSPENSION_INFO", "1,1,1,0,0,0");

		s.Restart();
		s.Boot();
		s.Do("wait 3", "tap 100 200", "wait 2", "click _cancelButton");
		Assert.True(s.RunUntil(() => s.Scene == "Main"));
		Assert.False(PlayerPrefs.HasKey("BATTLE_SUSPENSION_INFO"));
		// The open battle is gone: a second cancel finds none.
		Assert.Contains("\"status\":0", s.Server.CallApi("battle/cancel", userId, "{}"));
	}

	[Fact]
	public void AStartFromALinkRedeemsItsCodeOnceAndDropsALinkWithoutACode()
	{
		using var s = new GameSession();
		// The link is set before Login so its code is redeemed during that login, which gives 1000
		// gold.
		AndroidJavaObject.Link = "app://open?code_id=1&code=WELCOME";
		int id = SideMenuTests.Login(s);
		Assert.Equal(1000, Singleton<UserData>.GetInstance().Gold);

		s.Restart();
		AndroidJavaObject.Link = "app://open?code_id=1&code=WELCOME";
		s.Boot();
		// The same link sent again reaches the code API, which logs status 0.
		Assert.Contains("codeExecApi.Response.status = 0", SideMenuTests.Printed(s, "wait 3"));

		s.Restart();
		AndroidJavaObject.Link = "app://open?code_id=1";
		s.Boot();
		s.Do("wait 3");
		// A link without a code is cleared and the server's gold stays at 1000.
		Assert.Null(AndroidJavaObject.Link);
		Assert.Contains("\"gold\":1000,", s.Server.CallApi("user/info", id.ToString(), "{}"));
	}

	[Fact]
	public void ALoginShowsABannerOfTheServersAndItsTapOpensItsUrl()
	{
		using var s = new GameSession();
		SideMenuTests.Login(s);
		Assert.True(s.RunUntil(() => SingletonMonoBehaviour<BannerManager>.GetInstance().IsDisplayBanner()));
		// The banner's world position is turned into screen coordinates so the tap lands on it.
		Vector3 p = Camera.main.WorldToScreenPoint(GameObject.Find("Banner").transform.position);
		// Invariant formatting keeps a dot as the decimal mark in the tap command whatever the
		// machine's culture.
		Assert.Contains("open URL: " + s.Server.BaseUrl + "info/banner/1", SideMenuTests.Printed(s, FormattableString.Invariant($"tap {p.x} {p.y}")));
	}
}
