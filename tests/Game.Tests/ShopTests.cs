using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// Shop: age gate, ingots for gold, store purchases (the stand-in store pays only when a test says so).
public class ShopTests
{
	// Cells in shop/list order: 1-3 store ingots (10/50/100), 4 gold for 10 ingots, 5 gold for 80, 6 boost for 20, then free gold.
	const string Cell = "ShopItemCell(Clone)#";

	/// <summary>A user that has played, holding freeIngot ingots, logged in through Title and in Main.</summary>
	static int Login(GameSession s, long freeIngot, System.Action<string> prepare = null)
	{
		StandInStore.Pending.Clear();
		StandInStore.Confirmed.Clear();
		StandInStore.DeliverNextPurchase = false;
		PlayerPrefs.SetString("FIRST_PLAY_END", "true");
		s.Boot("Title");
		s.Do("wait 5", "tap 100 200");
		Assert.True(s.RunUntil(() => s.Scene == "Main"));
		int userId = (int)Singleton<UserData>.GetInstance().UserId;
		s.Server.CallApi("debug/addfreeingot", userId.ToString(), "{\"freeIngot\":" + freeIngot + "}");
		prepare?.Invoke(userId.ToString());
		s.Restart();
		s.Boot("Title");
		s.Do("wait 5", "tap 100 200");
		Assert.True(s.RunUntil(() => s.Scene == "Main"));
		s.Do("wait 3");
		return userId;
	}

	static string OpenShop(GameSession s)
	{
		s.Do("click _shopButton");
		Assert.True(s.RunUntil(() => s.Scene == "Shop"));
		return s.Do("wait 5", "show");
	}

	static long ServerValue(GameSession s, int userId, string api, string key)
	{
		string reply = s.Server.CallApi(api, userId.ToString(), "{\"freeIngot\":0,\"gold\":0}");
		return (long)LitJson.JsonMapper.ToObject(reply)["ret"][key];
	}

	static UnityEngine.UI.Button CellButton(int n)
	{
		return System.Linq.Enumerable.ToList(EngineHost.AllGameObjects()).FindAll(g => g.name == "ShopItemCell(Clone)")[n - 1].GetComponent<UnityEngine.UI.Button>();
	}

	/// <summary>A store purchase made earlier (server side, with its own transaction id; age type left as it is).</summary>
	static void Bought(GameSession s, string userId, string product, int times)
	{
		for (int i = 0; i < times; i++)
		{
			s.Server.CallApi("store/purchase", userId, "{\"receipt\":\"earlier-" + product + i + "\",\"productId\":\"" + product + "\",\"storeProductId\":\"sku." + product.Replace('_', '.') + "\",\"ageType\":0}");
		}
	}

	[Fact]
	public void AMasterDataDownloadThatFailsShowsTheErrorAndItsOkGoesBackToTitle()
	{
		using var s = new GameSession();
		Login(s, 0);
		PlayerPrefs.SetString(PlayerPrefsKey.HASH_KEY, "stale");
		s.Server.Stop();
		s.Do("click _shopButton");
		Assert.True(s.RunUntil(() => s.Scene == "Shop"));
		Assert.Contains(InAppliTextData.getInAppliText(InAppliTextData.IN_APPLI_TEXT_KEY.HTTP_ERROR_MESSAGE), s.Do("wait 3", "show"));
		s.Do("click _okButton");
		Assert.True(s.RunUntil(() => s.Scene == "Title"));
	}

	[Fact]
	public void FirstVisitAsksTheAgeThenIngotsBuyGold()
	{
		using var s = new GameSession();
		int userId = Login(s, 15);
		string screen = OpenShop(s);
		Assert.Contains("ButtonAgeType3/Text: \"20 or over\"", screen);
		Assert.DoesNotContain("ShopItemCell", screen);

		screen = s.Do("click ButtonAgeType3", "wait 5", "show");
		Assert.Equal(3, PlayerPrefs.GetInt("AGE_TYPE"));
		Assert.Contains("IngotGroup/IngotSubLabel: \"15\"", screen);
		Assert.Equal(new[] { true, false, false }, new[] { CellButton(4).interactable, CellButton(5).interactable, CellButton(6).interactable });

		screen = s.Do("click " + Cell + "4", "run 2", "show");
		Assert.Contains("Buy gold with ingots?", screen);
		screen = s.Do("click _okButton", "wait 3", "show");
		Assert.Equal(5, Singleton<UserData>.GetInstance().FreeIngot);
		Assert.Equal(50000, Singleton<UserData>.GetInstance().Gold);
		Assert.Contains("IngotGroup/IngotLabel: \"5\"", screen);
		Assert.Contains("GoldGroup/GoldLabel: \"50,000\"", screen);
		Assert.False(CellButton(4).interactable);
		Assert.Equal(50000, ServerValue(s, userId, "debug/addgold", "gold"));
		Assert.Equal(5, ServerValue(s, userId, "debug/addfreeingot", "freeIngot"));
	}

	[Fact]
	public void StoreDeliveredPurchaseGrantsIngotsAndAPendingOneResumesFromTitle()
	{
		using var s = new GameSession();
		int userId = Login(s, 0);
		OpenShop(s);
		s.Do("click ButtonAgeType3", "wait 5");

		// Unpaid: the store declines, the button comes back, nothing is granted or kept.
		s.Do("click " + Cell + "1");
		Assert.False(CellButton(1).interactable);
		s.Do("run 3");
		Assert.True(CellButton(1).interactable);
		Assert.Empty(StandInStore.Pending);
		Assert.False(PlayerPrefs.HasKey("PURCHASE_RECEIPT"));
		Assert.Equal(0, ServerValue(s, userId, "debug/addfreeingot", "ingot"));

		// Paid by the test: store/purchase grants 10 paid ingots, the store is confirmed, the keys go.
		StandInStore.DeliverNextPurchase = true;
		string screen = s.Do("click " + Cell + "1", "wait 3", "show");
		Assert.Equal(10, ServerValue(s, userId, "debug/addfreeingot", "ingot"));
		Assert.Equal(10, Singleton<UserData>.GetInstance().Ingot);
		Assert.Contains("IngotGroup/IngotLabel: \"10\"", screen);
		Assert.Single(StandInStore.Confirmed);
		Assert.Empty(StandInStore.Pending);
		Assert.False(PlayerPrefs.HasKey("PURCHASE_RECEIPT") || PlayerPrefs.HasKey("PURCHASE_PRODUCT_ID") || PlayerPrefs.HasKey("PURCHASE_STORE_PRODUCT_ID"));
		Assert.True(CellButton(1).interactable);

		// Paid, then the app stops before the game confirms: the next start's Title finishes it (once).
		StandInStore.DeliverNextPurchase = true;
		s.Do("click " + Cell + "2", "run 2");
		Assert.True(PlayerPrefs.HasKey("PURCHASE_RECEIPT"));
		Assert.Single(StandInStore.Pending);
		s.Restart();
		s.Boot("Title");
		s.Do("wait 5");
		Assert.Equal(2, StandInStore.Confirmed.Count);
		Assert.Empty(StandInStore.Pending);
		Assert.False(PlayerPrefs.HasKey("PURCHASE_RECEIPT"));
		Assert.Equal(60, ServerValue(s, userId, "debug/addfreeingot", "ingot"));
	}

	[Fact]
	public void AgeIsAskedOnceAndStoreItemsFollowTheServersPurchasableFlags()
	{
		using var s = new GameSession();
		// 9,840 yen spent this month: under the 16-19 limit of 10,000 only the 120 yen item still fits.
		Login(s, 0, id => { Bought(s, id, "ingot_100", 8); Bought(s, id, "ingot_10", 2); });
		Assert.Contains("ButtonAgeType2", OpenShop(s));
		string screen = s.Do("click ButtonAgeType2", "wait 5", "show");
		Assert.Contains("Monthly purchase limit 10,000 yen (9,840 yen used)", screen);
		Assert.Equal(new[] { true, false, false }, new[] { CellButton(1).interactable, CellButton(2).interactable, CellButton(3).interactable });

		// Later visits go straight to the list.
		s.Do("click _backButton");
		Assert.True(s.RunUntil(() => s.Scene == "Main"));
		s.Do("wait 3");
		screen = OpenShop(s);
		Assert.DoesNotContain("_shopAgeConfirmView", screen);
		Assert.Contains("ShopItemCell", screen);

		// After one more 120 yen purchase store/purchase's flags turn that item off as well:
		// the cell is greyed and loses its buy handler, so a tap no longer reaches the store.
		StandInStore.DeliverNextPurchase = true;
		s.Do("click " + Cell + "1", "wait 3");
		Assert.Single(StandInStore.Confirmed);
		Assert.Contains("(9,960 yen used)", s.Do("show"));
		Assert.False(CellButton(1).GetComponent<ShopItemCell>().ItemData.canPurchase);
		StandInStore.DeliverNextPurchase = true;
		s.Do("click " + Cell + "1", "wait 3");
		Assert.True(StandInStore.DeliverNextPurchase);
		Assert.Single(StandInStore.Confirmed);
		StandInStore.DeliverNextPurchase = false;
	}

	[Fact]
	public void WithPaidIngotsAt999TheStoreIsNotAsked()
	{
		using var s = new GameSession();
		Login(s, 0, id => Bought(s, id, "ingot_100", 10));
		OpenShop(s);
		s.Do("click ButtonAgeType3", "wait 5");
		Assert.Equal(1000, Singleton<UserData>.GetInstance().Ingot);
		StandInStore.DeliverNextPurchase = true;
		string screen = s.Do("click " + Cell + "1", "wait 2", "show");
		Assert.Contains("Gold limit reached.", screen);
		Assert.True(StandInStore.DeliverNextPurchase);
		Assert.Empty(StandInStore.Pending);
		Assert.Empty(StandInStore.Confirmed);
		StandInStore.DeliverNextPurchase = false;
	}
}
