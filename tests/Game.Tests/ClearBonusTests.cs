using LitJson;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The clear bonus after a battle: battle/end, the treasure chests, the ad offer and the review reward.
public class ClearBonusTests
{
	// Level 1 drops 1,1,2, a fever icon 100 (no chest) and the level's big chest 201 (10+10+50+300 gold);
	// 3 zombies give 30 gold and 300 points.
	static readonly int[] Drops = { 1, 1, 2, 100, 201 };
	const int ChestNum = 4;
	const long ChestGold = 370, KillGold = 30;

	/// <summary>First start through Title: user/create, then battle/start of the first play and the Battle scene.</summary>
	static void FirstPlay(GameSession s)
	{
		s.Boot("Title");
		s.Do("wait 5", "tap 100 200");
		Assert.True(s.RunUntil(() => s.Scene == "Battle"), "Title did not start the first battle");
	}

	/// <summary>Main's Play: battle/start through the game's BattleStartApi, then Main's way to the Battle scene.</summary>
	static void PlayAgain(GameSession s)
	{
		var api = new BattleStartApi();
		api.Startup();
		api.Request = new BattleStartApi.BattleStartRequest();
		SingletonMonoBehaviour<LoadScene>.GetInstance().StartCoroutine(api.RequestStart());
		Assert.True(s.RunUntil(() => api.IsHttpCmp));
		PlayerPrefs.SetInt("GOLD_BOOST", api.Response.isBoost);
		UnityEngine.Object.FindObjectOfType<MainManage>().transitionBattleScene();
		Assert.True(s.RunUntil(() => s.Scene == "Battle"));
	}

	/// <summary>
	/// The battle's end as the result screen leaves it: once the battle has set up its reward counters,
	/// 3 kills and the drops counted by RewardManage, BattleEndData.create, the scene change to ClearBonus
	/// and the battle's singletons freed.
	/// </summary>
	static void EndBattle(GameSession s, bool clear, params int[] drops)
	{
		Assert.True(s.RunUntil(() => SingletonMonoBehaviour<RewardManage>.checkInstance() && SingletonMonoBehaviour<RewardManage>.GetInstance().getKillDic() != null),
			"the battle did not set up its rewards");
		RewardManage reward = SingletonMonoBehaviour<RewardManage>.GetInstance();
		for (int i = 0; i < 3; i++) { reward.addKill(100001); }
		foreach (int drop in drops) { reward.addDrop(drop); }
		SingletonMonoBehaviour<BattleEndData>.GetInstance().create(clear);
		Singleton<DataLoaderMgr>.GetInstance().free();	// as the battle does once its images are stored
		SingletonMonoBehaviour<LoadScene>.GetInstance().nextScene("ClearBonus");
		reward.Free();
		Assert.True(s.RunUntil(() => s.Scene == "ClearBonus"));
	}

	static bool Shows(GameSession s, string text) { return s.Do("show").Contains(text); }

	static TreasureChest[] Chests()
	{
		return UnityEngine.Object.FindObjectsOfType<TreasureChest>().Where(c => c.gameObject.activeInHierarchy).ToArray();
	}

	static void TapChest(GameSession s, TreasureChest chest)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(chest.transform.position);
		s.Do(FormattableString.Invariant($"tap {p.x} {p.y}"));
	}

	static string GoldLabel()
	{
		return GameObject.Find("ClearBonusManage/_canvasObj/LabelGetGold").GetComponent<UnityEngine.UI.Text>().text;
	}

	static JsonData ServerUser(GameSession s)
	{
		return JsonMapper.ToObject(s.Server.CallApi("user/info", Singleton<UserData>.GetInstance().UserId.ToString(), "{}"))["ret"];
	}

	[Fact]
	public void ClearBonusSendsTheResultAddsGoldAndOpensTheChests()
	{
		using var s = new GameSession();
		FirstPlay(s);
		long goldBefore = Singleton<UserData>.GetInstance().Gold;
		EndBattle(s, true, Drops);

		Assert.True(s.RunUntil(() => Shows(s, "No thanks")), "no ad offer");
		Assert.DoesNotContain("_buttonNext", s.Do("show"));	// the chests can be tapped only after the offer
		// battle/end ended the battle on the server: gold, best score/gold, clear and the next level.
		JsonData user = ServerUser(s);
		Assert.Equal(goldBefore + KillGold + ChestGold, (long)user["gold"]);
		Assert.Equal(goldBefore + KillGold + ChestGold, Singleton<UserData>.GetInstance().Gold);
		Assert.Equal(1, (int)user["gameLvs"][0]["clear"]);
		Assert.Equal(300, (int)user["gameLvs"][0]["gameLvCars"][0]["bestScore"]);
		Assert.Equal(2, (int)user["gameLvs"][1]["gameLvId"]);
		Assert.Equal(2, PlayerPrefs.GetInt("UNLOCK_GAME_LV_ID"));
		Assert.Equal(ChestNum, Chests().Length);

		s.Do("click _cancelButton", "wait 2");
		TreasureChest first = Chests().OrderBy(c => c.transform.position.x).First();
		TapChest(s, first);
		s.Do("wait 1");
		Assert.False(first.gameObject.activeSelf);
		Assert.NotEqual("0", GoldLabel());
		s.Do("click _buttonNext");
		Assert.True(s.RunUntil(() => Shows(s, "Are you enjoying the game?")), "no review prompt after the chests");
		Assert.Empty(Chests());
		Assert.Equal(ChestGold.ToString(), GoldLabel());

		s.Do("click _cancelButton", "run 1", "click _cancelButton");	// not enjoying, no support mail
		Assert.True(s.RunUntil(() => s.Scene == "Main"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void WithoutChestsTheSceneGoesOnToMain(bool clear)
	{
		using var s = new GameSession();
		FirstPlay(s);
		long goldBefore = Singleton<UserData>.GetInstance().Gold;
		// A cleared battle without drops, or a lost one whose drops give no chests.
		EndBattle(s, clear, clear ? new int[0] : Drops);

		Assert.True(s.RunUntil(() => s.Scene == "Main"), "ClearBonus did not go on to Main");
		Assert.Equal(goldBefore + KillGold, (long)ServerUser(s)["gold"]);
		Assert.Equal(goldBefore + KillGold, Singleton<UserData>.GetInstance().Gold);
	}

	[Theory]
	[InlineData("unity", true)]
	[InlineData("unity skipped", false)]
	[InlineData("unity failed", false)]
	[InlineData("tapjoy", true)]
	[InlineData("tapjoy closed early", false)]
	[InlineData("eball", true)]
	public void AnAdPlayedToItsEndAddsChestsAndGoldElseTheChestsGoOnWithout(string ad, bool rewarded)
	{
		using var s = new GameSession();
		FirstPlay(s);
		long goldBefore = Singleton<UserData>.GetInstance().Gold;
		// The server picks Unity Ads, then Tapjoy, then the Eball rectangle, skipping those that cannot play.
		StandInAds.Ready = ad.StartsWith("unity");
		StandInAds.NextResult = ad.EndsWith("skipped") ? ShowResult.Skipped : ad.EndsWith("failed") ? ShowResult.Failed : ShowResult.Finished;
		StandInTapjoy.NoContent = ad == "eball";
		StandInTapjoy.CloseEarly = ad.EndsWith("early");
		try
		{
			EndBattle(s, true, Drops);
			Assert.True(s.RunUntil(() => Shows(s, "Watch")), "no ad offer");
			s.Do("click _okButton", "wait 1");
			if (ad == "eball") { s.Do("tap 320 568"); }	// any touch closes the rectangle
			Assert.True(s.RunUntil(() => Shows(s, "Tap the chests!")), "no way forward after the ad");
			s.Do("wait 5");

			long bonus = rewarded ? ChestGold : 0;
			Assert.Equal(ChestNum * (rewarded ? GameServer.Server.ADS_TREASURE_RATE : 1), Chests().Length);
			Assert.Equal(goldBefore + KillGold + ChestGold + bonus, (long)ServerUser(s)["gold"]);
			Assert.Equal(goldBefore + KillGold + ChestGold + bonus, Singleton<UserData>.GetInstance().Gold);
			s.Do("click _buttonNext");
			Assert.True(s.RunUntil(() => Shows(s, "Are you enjoying the game?")), "Next did not go on");
			Assert.Equal((ChestGold + bonus).ToString("#,0"), GoldLabel());
		}
		finally
		{
			StandInAds.Ready = true;
			StandInTapjoy.NoContent = false;
			StandInTapjoy.CloseEarly = false;
		}
	}

	[Fact]
	public void TheReviewRewardIsOfferedUntilTakenAndPaidOnce()
	{
		using var s = new GameSession();
		var console = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(console);
		try
		{
			FirstPlay(s);
			EndBattle(s, true, Drops);
			// Not enjoying -> support mail; Next then leads to Main only.
			Assert.True(s.RunUntil(() => Shows(s, "No thanks")));
			s.Do("click _cancelButton", "run 1", "click _buttonNext");
			Assert.True(s.RunUntil(() => Shows(s, "Are you enjoying the game?")));
			s.Do("click _cancelButton", "run 1", "click _okButton");
			Assert.Contains("open URL: mailto:", console.ToString());
			s.Do("click _buttonNext", "run 2");
			Assert.False(Shows(s, "Are you enjoying the game?"), "Next opened the review prompt again");
			Assert.True(s.RunUntil(() => s.Scene == "Main"));

			// Enjoying -> the gold dialog -> review -> review/reward (the gold total) and the store page.
			s.Do("wait 5");
			PlayAgain(s);
			EndBattle(s, true, Drops);
			Assert.True(s.RunUntil(() => Shows(s, "No thanks")));
			s.Do("click _cancelButton", "run 1", "click _buttonNext");
			Assert.True(s.RunUntil(() => Shows(s, "Are you enjoying the game?")), "review not offered again before it was taken");
			s.Do("click _okButton");
			Assert.Contains("1,000", s.Do("show"));
			long goldBefore = Singleton<UserData>.GetInstance().Gold;
			s.Do("click OKButton", "run 1", "click _okButton");
			Assert.True(s.RunUntil(() => console.ToString().Contains("open URL: market://")));
			Assert.Equal(goldBefore + GameServer.Server.REVIEW_GOLD, Singleton<UserData>.GetInstance().Gold);
			Assert.Equal(goldBefore + GameServer.Server.REVIEW_GOLD, (long)ServerUser(s)["gold"]);
			s.Do("click _buttonNext");
			Assert.True(s.RunUntil(() => s.Scene == "Main"));

			// Taken: the next clear offers no review.
			s.Do("wait 5");
			PlayAgain(s);
			EndBattle(s, true, Drops);
			Assert.True(s.RunUntil(() => Shows(s, "No thanks")));
			s.Do("click _cancelButton", "run 1", "click _buttonNext");
			Assert.True(s.RunUntil(() => s.Scene == "Main"));
			Assert.Equal(goldBefore + GameServer.Server.REVIEW_GOLD + KillGold + ChestGold, (long)ServerUser(s)["gold"]);
		}
		finally
		{
			Console.SetOut(stdout);
		}
	}
}
