using Xunit;

// The gold and ingot rules every screen that shows or spends them rests on.
public class UserDataTests
{
	[Fact]
	public void GoldNeverDropsBelowZeroAndIngotsShowCappedAt999()
	{
		var user = new UserData();
		user.Gold = 100;
		user.addGold(-30);
		Assert.Equal(70, user.Gold);
		user.addGold(-150);
		Assert.Equal(0, user.Gold);
		user.addGold(99999999999);
		user.addGold(5);
		Assert.Equal(99999999999, user.Gold);

		user.FreeIngot = 800;
		user.Ingot = 400;
		Assert.Equal(999, user.getIngotSum());
		Assert.Equal(400, user.Ingot);
	}
}
