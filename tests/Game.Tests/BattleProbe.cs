using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BattleProbe
{
	readonly ITestOutputHelper _out;
	public BattleProbe(ITestOutputHelper o) { _out = o; }

	[Fact]
	public void Probe()
	{
		using var s = new GameSession();
		s.Boot("Title");
		s.Do("wait 3", "tap 100 200");
		Assert.True(s.RunUntil(() => s.Scene == "Battle" && BattleData.GetInstance().isGameNow(), 90));
		int n = int.Parse(System.Environment.GetEnvironmentVariable("PROBE_N") ?? "160");
		bool fire = System.Environment.GetEnvironmentVariable("PROBE_NOFIRE") == null;
		for (int t = 0; t < n; t++)
		{
			if (fire && t % 4 == 0) s.Do("touch 320 300", "move 320 200", "wait " + (t % 8 == 0 ? "2.5" : "0.3"), "release", "run 1"); else s.Do("wait 0.5");
			var sub = EngineHost.AllGameObjects().Where(g => g.activeInHierarchy && EngineHost.PathOf(g).Contains("Weapon01/Bullet")).Select(g => EngineHost.PathOf(g) + "@" + g.transform.position).ToList();
			if (sub.Count > 0) _out.WriteLine("SUB " + string.Join(" ", sub));
			if (EngineHost.AllGameObjects().Any(g => g.activeInHierarchy && EngineHost.PathOf(g) == "Canvas/Button/SelectGroup0/Select0")) _out.WriteLine("CLICK " + s.Do("click Canvas/Button/SelectGroup0/Select0"));
			if (s.Scene != "Battle") { _out.WriteLine("scene " + s.Scene); break; }
			var bd = BattleData.GetInstance();
			var pm = bd.getPlayerMove();
			var enemies = EngineHost.AllGameObjects().Where(g => g.name.StartsWith("Enemy0") && g.activeSelf).ToList();
			_out.WriteLine($"t={Time.time:F1} now={bd.isGameNow()} hp={CarData.GetInstance().getHp()} player={pm.transform.position} wave={UserData.GetInstance().Wave} score={RewardManage.GetInstance().getScore()} wave={UserData.GetInstance().Wave} final={WaveData.GetInstance().isFinalPoint()} enemies=" +
				string.Join(" ", enemies.Select(e => $"{e.name}@{e.transform.position}")));
			if (t % 20 == 0 || t == n - 1) _out.WriteLine(s.Do("show"));
		}
		foreach (var e in EngineHost.Errors) _out.WriteLine("ERR " + e);
	}
}
