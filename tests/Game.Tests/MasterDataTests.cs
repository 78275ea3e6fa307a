/*
 * Tests the master database against a real GameServer.Server: the version check that downloads,
 * reuses or fails to fetch the database file, and the car, level, wave, enemy and chest data that
 * the garage and battle classes read from that file. xUnit makes a new instance for each test, so
 * every test gets its own server on a free port and its own temporary folder, with the world and
 * singletons reset first. DomainGet then sets the domains and cache version the way Title does,
 * and Check drives LocalDataBase by stepping frames until it answers. Dispose stops the server,
 * resets again and removes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;
using UnityEngine;
using Xunit;

// The master database: LocalDataBase's version check against the server stand-in, and the lm_* queries the
// garage and the battle rest on, read through their callers from the file the server builds from data/master.sql.
public class MasterDataTests : IDisposable
{
	/// <summary>
	/// An empty component that gives LocalDataBase.setup a host on a scene object.
	/// </summary>
	public class Host : MonoBehaviour { }

	/// <summary>
	/// Port 0 in Start lets the server pick a free port; BaseUrl carries the one it chose.
	/// </summary>
	private readonly GameServer.Server _server = new GameServer.Server();
	private readonly string _dir = Path.Combine(Path.GetTempPath(), "masterdata-" + Guid.NewGuid().ToString("N"));

	public MasterDataTests()
	{
		GameSession.ResetWorld();
		// The client's files, including the downloaded database, go under this test's own folder,
		// so isLocalFile starts out false.
		Application.persistentDataPath = Path.Combine(_dir, "client");
		SingletonDestroyer.RemoveAllInheritancedClass();
		_server.Start(0, Path.Combine(_dir, "server"));
		DomainGet(_server.BaseUrl);
	}

	public void Dispose()
	{
		SingletonDestroyer.RemoveAllInheritancedClass();
		_server.Stop();
		GameSession.ResetWorld();
		// Failure to delete the folder is ignored, so it cannot hide the test's own result.
		try { Directory.Delete(_dir, true); } catch (IOException) { }
	}

	// What Title does before its check: domain/get, then Common takes the data domain and dataCacheVersion.
	private static void DomainGet(string baseUrl)
	{
		using HttpClient client = new HttpClient();
		string text = client.PostAsync(baseUrl + "domain/get", new StringContent("{}", Encoding.UTF8, "application/json")).Result
			.Content.ReadAsStringAsync().Result;
		JsonData reply = JsonMapper.ToObject(text);
		// The version check stores this value as PlayerPrefsKey.HASH_KEY after a download and
		// compares against it later; the tests below assert the stored key equals it.
		Common.DATA_CACHE_VERSION = reply["common"]["dataCacheVersion"].ToString();
		Common.SetDomainInfo(new DomainGetApi.DomainGetApiResponse {
			webDomain = (string)reply["ret"]["webDomain"], webFolder = (string)reply["ret"]["webFolder"],
			dataDomain = (string)reply["ret"]["dataDomain"], dataFolder = (string)reply["ret"]["dataFolder"],
		});
	}

	// Runs the version check from a scene object, stepping frames until it answers.
	private static LocalDataBase.ResultCode Check()
	{
		LocalDataBase db = Singleton<LocalDataBase>.GetInstance();
		db.setup(new GameObject("Scene").AddComponent<Host>());
		LocalDataBase.ResultCode? result = null;
		// The answer arrives through the callback, so the nullable result stays null until the
		// check has finished.
		db.checkVersionAndUpdate(code => result = code);
		// Each frame is followed by a 5 ms sleep so the download can make progress; 1000 rounds
		// give at least about 5 s before the assertion below fails.
		for (int i = 0; result == null && i < 1000; i++) { EngineHost.Step(); Thread.Sleep(5); }
		Assert.NotNull(result);
		return result.Value;
	}

	/// <summary>
	/// The same file name the server writes in its data folder, which makes a byte-for-byte
	/// comparison possible.
	/// </summary>
	private static string DbFile { get { return Path.Combine(Application.persistentDataPath, "amz1504.db"); } }

	[Fact]
	public void VersionCheckDownloadsOnceThenMatchesAndDownloadsAgainWhenTheVersionChanges()
	{
		Assert.False(LocalDataBase.GetInstance().isLocalFile());
		Assert.Equal(LocalDataBase.ResultCode.DownLoadSuccess, Check());
		Assert.True(LocalDataBase.GetInstance().isLocalFile());
		Assert.Equal(File.ReadAllBytes(Path.Combine(_server.DataDir, "amz1504.db")), File.ReadAllBytes(DbFile));
		Assert.Equal(_server.DataVersion.ToString(), PlayerPrefs.GetString(PlayerPrefsKey.HASH_KEY));
		Singleton<TextData>.GetInstance().saveTextData();
		Assert.Equal("Next", Singleton<TextData>.GetInstance().data["Next"]);

		// Same version, file present: answered without the network.
		_server.Stop();
		// With the server stopped, this HashMatch can only come from the stored version and the
		// file already present.
		Assert.Equal(LocalDataBase.ResultCode.HashMatch, Check());

		// A new server version replaces the file (and the open connection lets go of it).
		_server.Start(0, Path.Combine(_dir, "server2"));
		// The restarted server may be on a different port, so the domains are fetched again.
		DomainGet(_server.BaseUrl);
		// A version different from the stored one forces a second download.
		Common.DATA_CACHE_VERSION = "12345";
		Assert.Equal(LocalDataBase.ResultCode.DownLoadSuccess, Check());
		Assert.Equal("12345", PlayerPrefs.GetString(PlayerPrefsKey.HASH_KEY));
		Singleton<TextData>.GetInstance().saveTextData();
		Assert.Equal("Garage", Singleton<TextData>.GetInstance().data["GARAGE_LABEL_GARAGE"]);
	}

	[Fact]
	public void VersionCheckFailsWhenTheFileIsGoneAndTheDataServerDoesNotAnswer()
	{
		Assert.Equal(LocalDataBase.ResultCode.DownLoadSuccess, Check());
		// Free comes before the delete, as the first test shows the open connection holds the
		// file.
		Singleton<LocalDataBase>.GetInstance().Free();
		// Cache clear deletes the file but keeps the stored version.
		Singleton<LocalFileManage>.GetInstance().deleteFile("amz1504.db");
		// Listening on port 0 and stopping at once yields a free port with nothing behind it, so
		// the download is refused.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Common.SetDomainInfo(new DomainGetApi.DomainGetApiResponse {
			webDomain = "http://127.0.0.1:" + port + "/", webFolder = "", dataDomain = "http://127.0.0.1:" + port + "/", dataFolder = "data",
		});
		// The stored version still matches, but the file is gone, so the check downloads again and
		// fails.
		Assert.Equal(LocalDataBase.ResultCode.DownLoadFailed, Check());
		Assert.False(LocalDataBase.GetInstance().isLocalFile());
		Assert.False(Singleton<UserData>.GetInstance().checkGetUserData(null));
	}

	[Fact]
	public void GarageReadsCarsLevelsPricesAndBothWeaponsOfEachCar()
	{
		Assert.Equal(LocalDataBase.ResultCode.DownLoadSuccess, Check());
		// the garage as Main builds it: every car at lv 1, plus the owned car at its level and its max level
		GarageData garage = Singleton<GarageData>.GetInstance();
		CarData cars = Singleton<CarData>.GetInstance();
		UserData user = Singleton<UserData>.GetInstance();
		user.setCarData(1, new List<CarResponse> { new CarResponse { carId = 1, carLv = 2 } });
		garage.setGarageDataFromHaveCar(user.HaveCarData);
		garage.loadCarData(true);
		// Cars 1 to 3 exist; car 1 has entries for level 1, for the owned level 2 and for its
		// maximum level 3.
		Assert.Equal(new[] { 1, 2, 3 }, new List<int>(garage.CarDataList.Keys).ToArray());
		Assert.Equal(new[] { 1, 2, 3 }, new List<int>(garage.CarDataList[1].Keys).ToArray());
		Assert.Equal(new byte[] { 0, 1, 2 }, new[] { 1, 2, 3 }.Select(id => garage.CarDataList[id][1].carData.car_type).ToArray());
		foreach (Dictionary<int, GarageData.CarInfo> levels in garage.CarDataList.Values) {
			foreach (GarageData.CarInfo info in levels.Values) {
				Assert.Equal(2, info.weaponList.Count);
				Assert.Equal((uint)info.carData.main_weapon, info.weaponList[0].weapon_id);
				Assert.Equal((uint)info.carData.sub_weapon, info.weaponList[1].weapon_id);
			}
		}
		Assert.Equal(3, cars.setMaxLvCarDataFromId(2, false));
		// the price the car cell shows for the next level; none past the max
		Assert.Equal(1000u, cars.getCarDataFromIdAndLv(1, 3).cost);
		// Car 1's maximum level is 3, so asking for level 4 returns null instead of a price.
		Assert.Null(cars.getCarDataFromIdAndLv(1, 4));
		Assert.True(Singleton<lm_car_data>.GetInstance().isExistsUnlockCar(2));
		Assert.False(Singleton<lm_car_data>.GetInstance().isExistsUnlockCar(9));

		// battle side: the selected car at its level, main weapon first, main and sub of different type and attribute
		user.setCarData(2, new List<CarResponse> { new CarResponse { carId = 2, carLv = 3 } });
		// Only car 2 at level 3 is in the list now, and the selected car data takes that level.
		cars.setSelectCarData();
		Assert.Equal(3, cars.getSelectCarData().lv);
		WeaponParamManage weapons = Singleton<WeaponParamManage>.GetInstance();
		weapons.setParam();
		List<WeaponParam> list = weapons.getParam();
		Assert.Equal(2, list.Count);
		Assert.Equal((uint)cars.getSelectCarData().main_weapon, list[0].weapon_id);
		Assert.Equal((uint)cars.getSelectCarData().sub_weapon, list[1].weapon_id);
		Assert.NotEqual(list[0].type, list[1].type);
		Assert.NotEqual(list[0].attribute, list[1].attribute);
	}

	[Fact]
	public void BattleReadsLevelsWavesEnemiesTurningPointFeverAndChests()
	{
		Assert.Equal(LocalDataBase.ResultCode.DownLoadSuccess, Check());
		UserData user = Singleton<UserData>.GetInstance();
		user.setGameLvData(1, null);
		GameLvData levels = Singleton<GameLvData>.GetInstance();
		levels.loadGameLvData();
		Assert.Equal("Easy", levels.getName(1));
		Assert.Equal(2, levels.getReturnWave());

		BattleData battle = Singleton<BattleData>.GetInstance();
		battle.setFeverType();
		battle.setEnemyIdList();
		Assert.Equal(new uint[] { 100001, 100002, 100003 }, battle.getEnemyIdList().ToArray());

		battle.setEnemyPopByWave();
		Assert.Contains(battle.getEnemyPopInfo(), e => e.needKill == 1 && e.popRate == 10000);
		battle.setEnemyStatus();
		battle.setEnemyPopByFever();
		Assert.NotEmpty(battle.getEnemyPopInfo());

		BattleData.WaveTurningPointInfo point = battle.setWaveTurningPointInfo();
		Assert.NotNull(point);
		Assert.Equal(3, point.weapon.Length);
		user.nextWave();
		Assert.Null(battle.setWaveTurningPointInfo());
		battle.setEnemyPopByMileage();
		// After nextWave, the turning point no longer applies, and the mileage table gives 2 pop
		// entries.
		Assert.Equal(2, battle.getEnemyPopInfo().Count);

		ClearBonusData bonus = Singleton<ClearBonusData>.GetInstance();
		bonus.loadTreasureChestData();
		// The map is chest id to count, so 2 + 1 gives 3 chests; the gold comes from those chests'
		// master rows.
		bonus.calcTakeTreasureChest(new Dictionary<int, int> { { 1, 2 }, { 201, 1 } });
		Assert.Equal(3, bonus.treasureChestNum);
		Assert.Equal(320, bonus.treasureChestGold);
	}
}
