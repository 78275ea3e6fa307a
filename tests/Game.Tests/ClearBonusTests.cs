using LitJson;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// The clear bonus after a battle: battle/end, the treasure chests, the ad offer and the review reward.
public class ClearBonusTests
{
	readonly ITestOutputHelper _out;
	public ClearBonusTests(ITestOutputHelper output) { _out = output; }

	/// <summary>
	/// First start through Title (user/create, battle/start of the first play), then the result screen's part:
	/// kills and drops counted by RewardManage, BattleEndData.create, and the scene change to ClearBonus.
	/// </summary>
	static void PlayToClearBonus(GameSession s, bool clear, params int[] drops)
	{
		s.Boot("Title");
		s.Do("wait 5", "tap 100 200");
		Assert.True(s.RunUntil(() => s.Scene == "Battle"), "Title did not start the first battle");
		s.Do("wait 5");	// the battle's images (RewardManage's drop icon) are loaded
		RewardManage reward = SingletonMonoBehaviour<RewardManage>.GetInstance();
		EngineHost.Step();
		Singleton<CarData>.GetInstance().setSelectCarData();
		reward.setting();
		for (int i = 0; i < 3; i++) { reward.addKill(100001); }
		foreach (int drop in drops) { reward.addDrop(drop); }
		SingletonMonoBehaviour<BattleEndData>.GetInstance().create(clear);
		Singleton<DataLoaderMgr>.GetInstance().free();	// as the battle does once its images are stored
		SingletonMonoBehaviour<LoadScene>.GetInstance().nextScene("ClearBonus");
		Assert.True(s.RunUntil(() => s.Scene == "ClearBonus"));
	}

	static JsonData ServerUser(GameSession s)
	{
		return JsonMapper.ToObject(s.Server.CallApi("user/info", Singleton<UserData>.GetInstance().UserId.ToString(), "{}"))["ret"];
	}

	[Fact]
	public void Explore()
	{
		using var s = new GameSession();
		PlayToClearBonus(s, true, 1, 1, 2, 100, 201);
		s.RunUntil(() => false, 10);
		_out.WriteLine(s.Do("show"));
		_out.WriteLine(string.Join("\n", EngineHost.Errors));
		_out.WriteLine(ServerUser(s).ToJson());
	}
}
