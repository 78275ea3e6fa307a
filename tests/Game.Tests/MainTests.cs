using LitJson;
using UnityEngine;
using Xunit;

// Main: level pager, garage (buy, batched upgrades, ride), gold shortage, boost, Play.
public class MainTests
{
	/// <summary>A user past the first play, given server state by <paramref name="setup"/> (user id as header), in a loaded Main.</summary>
	static GameSession ToMain(System.Action<GameSession, string> setup, System.Action beforeBoot = null)
	{
		var s = new GameSession();
		PlayerPrefs.SetString("FIRST_PLAY_END", "true");
		PlayerPrefs.Save();
		EnterMain(s);
		string uid = Singleton<UserData>.GetInstance().UserId.ToString();
		setup(s, uid);
		s.Restart();
		if (beforeBoot != null) { beforeBoot(); PlayerPrefs.Save(); }
		EnterMain(s);
		return s;
	}

	static void EnterMain(GameSession s)
	{
		s.Boot("Title");
		s.Do("wait 5", "tap 100 200");
		Assert.True(s.RunUntil(() => s.Scene == "Main" && EngineHost.AllGameObjects().Any(g => g.name == "ObjCarCell000")), s.Do("show"));
		s.Do("wait 1");
	}

	static JsonData Api(GameSession s, string uid, string name, string body = "{}")
	{
		return JsonMapper.ToObject(s.Server.CallApi(name, uid, body))["ret"];
	}

	static long ServerGold(GameSession s, string uid) { return (long)Api(s, uid, "debug/addgold", "{\"gold\":0}")["gold"]; }

	static int ServerCarLv(GameSession s, string uid, int carId)
	{
		foreach (JsonData car in Api(s, uid, "garage/list")["cars"]) { if ((int)car["carId"] == carId) { return (int)car["carLv"]; } }
		return 0;
	}

	/// <summary>The show line of the button named <paramref name="name"/>.</summary>
	static string ButtonLine(string show, string name)
	{
		return show.Split('\n').FirstOrDefault(l => l.TrimStart().StartsWith("button ") && (l.TrimEnd().EndsWith("/" + name) || l.Contains("/" + name + " ("))) ?? "";
	}

	[Fact]
	public void GarageBuysACarWithConfirmAndBatchesUpgradesUntilLeavingThenRides()
	{
		using var s = ToMain((s, uid) =>
		{
			Api(s, uid, "debug/addgold", "{\"gold\":5000}");
			Api(s, uid, "gamelv/buy", "{\"gameLvId\":2}"); // level 2 open: car 2 can be bought; 4000 gold left
		});
		string uid = Singleton<UserData>.GetInstance().UserId.ToString();
		UserData user = Singleton<UserData>.GetInstance();
		Assert.Equal(4000, user.Gold);

		// Two upgrades of car 1 apply at once, locally only.
		s.Do("click _garageButton", "wait 1", "click _carButton", "wait 1", "click _carButton", "wait 1");
		Assert.Equal(2500, user.Gold);
		Assert.Contains("\"Lv3\"", s.Do("show"));
		Assert.Equal(1, ServerCarLv(s, uid, 1));

		// Buy car 2: confirm dialog, then garage/buy (gold taken locally while upgrades are queued).
		s.Do("click arrowRightObj", "wait 1", "click _carButton#2", "wait 1");
		Assert.Contains("Buy this car?", s.Do("show"));
		s.Do("click _okButton", "wait 2");
		Assert.Equal(1, ServerCarLv(s, uid, 2));
		Assert.Equal(1500, user.Gold);
		Assert.Equal(1, ServerCarLv(s, uid, 1));

		// Leaving the garage sends the queued upgrades as one garage/upgrade; the reply's gold is kept.
		s.Do("click _backButton", "wait 2");
		Assert.Equal(3, ServerCarLv(s, uid, 1));
		Assert.Equal(1500, ServerGold(s, uid));
		Assert.Equal(1500, user.Gold);

		// Ride car 2: selected, back on the level page.
		s.Do("click _garageButton", "wait 1", "click _rideButton#2", "wait 1");
		Assert.Equal(2, user.getSelectCarID());
		Assert.Contains("_playButton", s.Do("show"));
	}

	[Fact]
	public void NotEnoughGoldOpensTheShortageDialogAndGoesToShopWithGoldUntouched()
	{
		using var s = ToMain((s, uid) => { });
		UserData user = Singleton<UserData>.GetInstance();
		Assert.Equal(0, user.Gold);
		var garage = UnityEngine.Object.FindObjectOfType<CarPagingScrollViewController>();
		garage.exeCarUpgrade(1, 2, 500); // refused: gold stays 0, the car stays at level 1
		Assert.Equal(0, user.Gold);
		Assert.Equal(1, user.getSelectCarLv());

		s.Do("click _garageButton", "wait 1", "click _carButton", "wait 1");
		Assert.Contains("_messageLabel: \"Not enough gold", s.Do("show"));
		s.Do("click _okButton");
		Assert.True(s.RunUntil(() => s.Scene == "Shop"));
		Assert.Equal(0, user.Gold);
	}

	[Fact]
	public void LevelsUnlockedByTheLastBattleAreAnnouncedAndLockedLevelsCannotBePlayed()
	{
		// The last battle unlocked level 2 (ClearBonus leaves its id); level 3 stays locked.
		using var s = ToMain((s, uid) => { }, () => PlayerPrefs.SetInt("UNLOCK_GAME_LV_ID", 2));
		UserData user = Singleton<UserData>.GetInstance();
		Assert.Equal(GameLvData.STATE.UNPURCHASED, user.getGameLvState(3));
		Assert.Equal(GameLvData.STATE.PURCHASED, user.getGameLvState(2));
		Assert.False(PlayerPrefs.HasKey("UNLOCK_GAME_LV_ID"));

		bool level = false, car = false;
		s.RunUntil(() =>
		{
			string texts = string.Join("|", UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Select(t => t.text));
			level |= texts.Contains("New level unlocked!");
			car |= texts.Contains("A new car can be bought!");
			return level && car;
		}, 10);
		Assert.True(level && car);

		string show = s.Do("show");
		Assert.Contains("_gameLvUnlockText: \"Earn 3,000G in Normal\"", show);
		Assert.DoesNotContain("Earn 1,000G", show);
		s.Do("click arrowRightObj", "wait 1");
		Assert.Equal(2, user.getSelectGameLv());
		Assert.DoesNotContain("not interactable", ButtonLine(s.Do("show"), "_playButton"));
		s.Do("click arrowRightObj", "wait 1");
		Assert.Contains("not interactable", ButtonLine(s.Do("show"), "_playButton"));
	}

	[Fact]
	public void BoostCountsDownToItsEndIncludingHoursAndPlayCarriesIt()
	{
		using var s = ToMain((s, uid) =>
		{
			Api(s, uid, "debug/addfreeingot", "{\"freeIngot\":40}");
			Api(s, uid, "debug/addgold", "{\"gold\":500}");
		});
		long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		BoostManage boost = UnityEngine.Object.FindObjectOfType<BoostManage>();
		// An upgrade in the garage leaves the money amounts in the other slot once back on the level page.
		s.Do("click _garageButton", "wait 1", "click _carButton", "wait 1", "click _backButton", "wait 2");
		Assert.Contains("GoldSubLabel: \"0\"", s.Do("show"));

		// A boost that ends 2 s from now: the countdown runs, then ends and the button is usable again.
		s.Server.Clock = () => System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - GameServer.Server.BOOST_SECONDS + 2;
		s.Do("click _boostButton", "wait 1", "click _okButton", "wait 1");
		Assert.Matches("^0:0[0-2]$", boost.boostTextTime.text);
		Assert.True(s.RunUntil(() => { System.Threading.Thread.Sleep(5); return !boost.isBoostTime(); }, 300));
		Assert.DoesNotContain("not interactable", ButtonLine(s.Do("show"), "_boostButton"));
		// Gold and ingots still switch slots together: the ingots left show in the garage.
		s.Do("click _garageButton", "wait 1");
		Assert.Contains("IngotLabel: \"20\"", s.Do("show"));
		s.Do("click _backButton", "wait 2");

		// One lasting 1 h 5 min shows 65 minutes and keeps going; Play takes the boost into Battle.
		s.Server.Clock = () => System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 35 * 60;
		s.Do("click _boostButton", "wait 1", "click _okButton", "wait 1");
		Assert.Matches("^6[45]:[0-5][0-9]$", boost.boostTextTime.text);
		Assert.Equal(0, Singleton<UserData>.GetInstance().getIngotSum());
		s.Do("click _playButton");
		Assert.True(s.RunUntil(() => s.Scene == "Battle"));
		Assert.Equal(1, PlayerPrefs.GetInt("GOLD_BOOST"));
	}
}
