using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Playing a battle level to its result screen: the first battle after login, won and lost, and the rules it rests on.
public class BattleTests
{
	const string ReturnButton = "Canvas/Button/SelectGroup3/Select3";

	static GameObject Shown(string path)
	{
		return EngineHost.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && EngineHost.PathOf(g) == path);
	}

	static string TextOf(string path)
	{
		GameObject go = Shown(path);
		return go == null ? null : go.GetComponent<Text>().text;
	}

	static void StartFirstBattle(GameSession s)
	{
		s.Boot("Title");
		s.Do("wait 3", "tap 100 200");
		Assert.True(s.RunUntil(() => s.Scene == "Battle" && BattleData.GetInstance().isGameNow(), 90), "the first battle did not start");
	}

	/// <summary>Drags down from below the car and lets go: the main weapon shoots up the screen, the sub weapon when held that long.</summary>
	static void Shoot(GameSession s, float hold = 0.3f)
	{
		s.Do("touch 320 300", "move 320 200", "wait " + hold, "release", "wait 0.2");
	}

	static List<EnemyMove> Enemies()
	{
		return UnityEngine.Object.FindObjectsOfType<EnemyMove>().Where(e => e.gameObject.activeSelf).ToList();
	}

	[Fact]
	public void WonBattle_ShowsResultWithBoostAndNextOpensClearBonus()
	{
		using var s = new GameSession();
		PlayerPrefs.SetInt("GOLD_BOOST", 1);
		StartFirstBattle(s);
		Assert.True(s.RunUntil(() => Enemies().Count == 3, 10), "wave 1 did not pop its three enemies");

		// Holding until the sub gauge is full fires the sub weapon on release.
		Shoot(s, 2.5f);
		Assert.Contains(EngineHost.AllGameObjects(), g => g.activeInHierarchy && EngineHost.PathOf(g) == "WeaponManage/Weapon01/Bullet000");

		// Killing the wave's need_kill enemies advances to the turning point.
		for (int i = 0; i < 40 && Shown(ReturnButton) == null; i++) { Shoot(s); }
		Assert.NotNull(Shown(ReturnButton));
		Assert.Equal(100, CarData.GetInstance().getHp());
		Assert.Equal("Return", TextOf(ReturnButton + "/Select3Text"));
		Assert.True(s.RunUntil(() => Shown(ReturnButton).GetComponent<Button>().interactable, 5));
		Assert.Contains("clicked", s.Do("click " + ReturnButton));

		// The return leg counts the distance down to the goal.
		for (int i = 0; i < 120 && Shown("Result/ResultButton") == null; i++) { Shoot(s); }
		Assert.Equal(ResultManage.ResultCode.GOAL, BattleData.GetInstance().getResultManage().endCode);
		Assert.Equal("0.00 m", TextOf("BattleManage/_remainingDistanceGroup/DistanceWindow/DistanceText"));
		uint score = RewardManage.GetInstance().getScore();
		Assert.True(score >= 300);
		Assert.Equal("Easy", TextOf("Result/ResultTitle/GameLvName"));
		Assert.StartsWith(score + " ", TextOf("Result/ScoreTitle/ScoreValue"));
		// GOLD_BOOST doubles the gold of each kill (10 a zombie) and shows the boost icon.
		Assert.StartsWith(score / 100 * 20 + " ", TextOf("Result/GoldTitle/GoldValue"));
		Assert.NotNull(Shown("Result/_boostIcon").GetComponent<Image>().sprite);
		Assert.Equal("x" + score / 100, TextOf("ResultTree/TreeItem/Value"));
		Assert.EndsWith(",1", PlayerPrefs.GetString("BATTLE_SUSPENSION_INFO"));

		s.Do("click Result/ResultButton");
		Assert.True(s.RunUntil(() => s.Scene == "ClearBonus"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void LostBattle_FromMainsPlay_EnemiesReachingTheCarEndItWithEnemyWin()
	{
		using var s = new GameSession();
		PlayerPrefs.SetString("FIRST_PLAY_END", "true");	// past the tutorial: Title leads to Main
		s.Boot("Title");
		s.Do("wait 3", "tap 100 200");
		Assert.True(s.RunUntil(() => s.Scene == "Main", 60));
		s.Do("wait 5", "click MainManage/_gameLvSelectController/_gameLvScrollController/_playButton");
		Assert.True(s.RunUntil(() => s.Scene == "Battle" && BattleData.GetInstance().isGameNow(), 90), "Play did not start the battle");
		// Nobody shoots: wave 1's three zombies hit the car for 10 each.
		Assert.True(s.RunUntil(() => Shown(ReturnButton)?.GetComponent<Button>().interactable == true, 60), "wave 1 did not end at the turning point");
		Assert.Equal(70, CarData.GetInstance().getHp());
		// A panel that upgrades a weapon (not the car's repair) leads on to wave 2.
		string panel = Enumerable.Range(0, 3).Select(i => "Canvas/Button/SelectGroup" + i + "/Select" + i)
			.First(p => !TextOf(p + "/Select" + p[^1] + "Text").Contains("repair"));
		s.Do("click " + panel);
		Assert.True(s.RunUntil(() => Shown("Result/ResultButton") != null, 120), "the battle did not end");
		Assert.Equal(0, CarData.GetInstance().getHp());
		Assert.Equal(ResultManage.ResultCode.ENEMY_WIN, BattleData.GetInstance().getResultManage().endCode);
		Assert.EndsWith(",2", PlayerPrefs.GetString("BATTLE_SUSPENSION_INFO"));

		s.Do("click Result/ResultButton");
		Assert.True(s.RunUntil(() => s.Scene == "ClearBonus"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void WaveAdvances_AlsoWhenItsLastNeedKillEnemyLeavesTheField()
	{
		using var s = new GameSession();
		StartFirstBattle(s);
		Assert.True(s.RunUntil(() => Enemies().Count == 3, 10));
		s.Do("wait 2");	// past their entry animation, they walk
		// Knocked far out, the wave's need_kill zombies leave the field without dying.
		var localPos = typeof(EnemyMove).GetField("_localPos", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		foreach (EnemyMove e in Enemies()) { localPos.SetValue(e, new Vector3(0f, 9f, 0f)); }
		s.Do("run 2");
		Assert.Empty(Enemies());
		Assert.True(s.RunUntil(() => Shown(ReturnButton) != null, 15), "the wave never advanced");
		Assert.Equal(0u, RewardManage.GetInstance().getScore());
	}

	[Fact]
	public void BulletDamage_CountsOnlyInsideTheFieldAndADeathRewardsOnce()
	{
		using var s = new GameSession();
		StartFirstBattle(s);
		Assert.True(s.RunUntil(() => Enemies().Count == 3, 10));
		EnemyMove zombie = Enemies().OrderBy(e => e.transform.position.y).First();
		WeaponParam rifle = WeaponParamManage.GetInstance().getParam()[0];
		Assert.Equal(100, (int)rifle.power);	// a zombie's whole HP

		// Still above the field (y > 4.5 + half its size): the hit is ignored.
		Assert.True(zombie.transform.position.y > 5f);
		zombie.SendMessage("damageBullet", rifle);
		Assert.False(zombie.isDead());

		Assert.True(s.RunUntil(() => zombie.transform.position.y < 4.4f, 10));
		zombie.SendMessage("damageBullet", rifle);
		zombie.SendMessage("damageBullet", rifle);
		Assert.True(zombie.isDead());
		RewardManage reward = RewardManage.GetInstance();
		Assert.Equal(100u, reward.getScore());
		Assert.Equal(10L, reward.getGold());
		Assert.Equal("100001,1,100", reward.getKillAndScoreSaveInfo());
		Assert.Equal(1, BattleData.GetInstance().getEnemyKillNum());
	}

	[Fact]
	public void ExplosionWait_CoversEveryUpdateOfItsSprites()
	{
		// EnemyMove.waitBomb waits at least getAnimTime frames for the explosion to play through.
		GameSession.ResetWorld();
		var go = new GameObject("enemy");
		go.AddComponent<SpriteRenderer>();
		var anim = new SpriteAnimation(go);
		anim.changeImage(new List<Sprite> { null, null, null }, false, false, 0, 2);
		anim.startAnim();
		int updates = 0;
		while (anim.animFlg) { anim.animUpdate(); updates++; }
		Assert.Equal(updates, anim.getAnimTime());
	}

	[Fact]
	public void ResumedBattle_KeepsItsKillsScoreAndTurningPoint()
	{
		using var s = new GameSession();
		// A device whose locale writes decimals with a comma: the saved turning point keeps its rates apart.
		var culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try { ResumeAtTheTurningPoint(s); }
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
	}

	static void ResumeAtTheTurningPoint(GameSession s)
	{
		StartFirstBattle(s);
		for (int i = 0; i < 40 && Shown(ReturnButton) == null; i++) { Shoot(s); }
		Assert.NotNull(Shown(ReturnButton));
		string kills = RewardManage.GetInstance().getKillAndScoreSaveInfo();
		uint score = RewardManage.GetInstance().getScore();
		Assert.Equal("100001," + score / 100 + ",100", kills);	// id, kills, score of one

		// The app is closed at the turning point; the Title offers to resume.
		s.Restart();
		s.Boot("Title");
		s.Do("wait 3", "tap 100 200", "wait 2");
		Assert.Equal(TextData.GetInstance().data["RESUME_DATA_START"], TextOf("SceneCameraAlertView(Clone)/_okButtonLabel"));
		Assert.Contains("clicked", s.Do("click SceneCameraAlertView(Clone)/_okButton"));
		Assert.True(s.RunUntil(() => s.Scene == "Battle" && BattleData.GetInstance().isGameNow(), 90));
		s.Do("wait 1");

		Assert.Equal(kills, RewardManage.GetInstance().getKillAndScoreSaveInfo());
		Assert.Equal(score, RewardManage.GetInstance().getScore());
		Assert.Equal(score.ToString(), TextOf("Reward/Score/Num"));
		Assert.True(s.RunUntil(() => Shown(ReturnButton) != null, 10), "the turning point was not restored");
		Assert.Empty(EngineHost.Errors);
	}
}
