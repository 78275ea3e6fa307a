/*
 * Runs a first play to create a user, restarts the app on the same data folder straight into the
 * DebugMenu scene, and drives its input fields and buttons. It then checks the local UserData, the
 * server's user/info and garage/list, and PlayerPrefs.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Debug menu: started on its own (--scene DebugMenu) on a data folder that holds a user.
public class DebugMenuTests
{
	[Fact]
	public void ButtonsAddGoldAndIngotsUpdateACarEndTheBoostSwitchTheEnvironmentAndDeleteLocalData()
	{
		using var s = new GameSession();
		s.Boot();
		s.Do("wait 3", "tap 100 200");
		Assert.True(s.RunUntil(() => s.Scene == "Battle"));
		string id = Singleton<UserData>.GetInstance().UserId.ToString();
		JsonData before = JsonMapper.ToObject(s.Server.CallApi("user/info", id, "{}"))["ret"];
		s.Server.CallApi("debug/addfreeingot", id, "{\"freeIngot\":20}");
		// Starts a boost on the server so that BoostEndButton has one to end; garage/list's
		// boostEndTime reads 0 afterwards.
		s.Server.CallApi("ingot/useboost", id, "{\"ingotUseId\":3}");

		s.Restart();
		s.Boot("DebugMenu");
		s.Do("run 2", "type AddGoldInputField 1234", "click AddGoldButton", "wait 1", "type AddFreeIngotInputField 50", "click AddFreeIngotButton", "wait 1",
			"type UpdateCarIdInputField 2", "type UpdateCarLvInputField 3", "click UpdateCarButton", "wait 1", "click BoostEndButton", "wait 1");
		UserData user = Singleton<UserData>.GetInstance();
		Assert.Equal((long)before["gold"] + 1234, user.Gold);
		Assert.Equal((long)before["freeIngot"] + 50, user.FreeIngot);
		JsonData after = JsonMapper.ToObject(s.Server.CallApi("user/info", id, "{}"))["ret"];
		// The local values must match the server's, which shows that the menu's calls reached the
		// server and that their replies were stored.
		Assert.Equal(user.Gold, (long)after["gold"]);
		Assert.Equal(user.FreeIngot, (long)after["freeIngot"]);
		Assert.Contains("{\"carId\":2,\"carLv\":3}", after["cars"].ToJson());
		Assert.Equal(0L, (long)JsonMapper.ToObject(s.Server.CallApi("garage/list", id, "{}"))["ret"]["boostEndTime"]);

		GameObject.Find("EnvDropdown").GetComponent<Dropdown>().value = 1;
		s.Do("click EnvButton");
		Assert.Equal(3, PlayerPrefs.GetInt("environment"));
		// Deleting local data removes both the user id and the environment setting chosen just
		// above.
		s.Do("click DeleteLocalDataButton");
		Assert.False(PlayerPrefs.HasKey("USER_ID"));
		Assert.False(PlayerPrefs.HasKey("environment"));
	}
}
