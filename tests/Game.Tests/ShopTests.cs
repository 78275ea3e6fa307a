using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Xunit.Abstractions;

// Shop: age gate, ingots for gold, store purchases (the stand-in store pays only when a test says so).
public class ShopTests
{
	readonly ITestOutputHelper _out;
	public ShopTests(ITestOutputHelper output) { _out = output; }

	[Fact]
	public void Explore()
	{
		using var s = new GameSession();
		PlayerPrefs.SetString("FIRST_PLAY_END", "true");
		PlayerPrefs.Save();
		s.Boot("Title");
		s.Do("wait 5", "tap 100 200");
		Assert.True(s.RunUntil(() => s.Scene == "Main"));
		s.Do("wait 5");
		SingletonMonoBehaviour<LoadScene>.GetInstance().nextScene("Shop");
		s.Server.CallApi("debug/addfreeingot", "1", "{\"freeIngot\":100}");
		_out.WriteLine(s.Do("wait 10", "click ButtonAgeType2", "wait 5", "click ShopItemCell(Clone)#4", "run 3", "show"));
		_out.WriteLine(s.Do("click OkButton", "wait 3", "show", "click ShopItemCell(Clone)#1", "run 1", "show", "run 3", "show",
			"click _shikinkessaihouButton", "click _tokuteisyoutorihikihouButton", "click _backButton", "wait 10", "show"));
		foreach (var e in EngineHost.Errors) _out.WriteLine("ERR " + e);
	}
}
