using System.Reflection;
using UnityEngine;

/// <summary>
/// One run of the game for a flow test: the server stand-in in-process on a free loopback port,
/// a fresh data folder, the engine and the scripts' and plugins' static state reset, and the Player's commands.
/// </summary>
public sealed class GameSession : System.IDisposable
{
	static List<(FieldInfo field, object value, object[] items)> _statics;

	public readonly GameServer.Server Server = new GameServer.Server();
	public readonly PlayerCommands Player = new PlayerCommands();
	public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));

	// The server finds data/master.sql above the current folder: the repository this file is in.
	static GameSession() { System.Environment.CurrentDirectory = RepositoryFolder(); }

	static string RepositoryFolder([System.Runtime.CompilerServices.CallerFilePath] string source = "")
	{
		return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", ".."));
	}

	// The scripts' statics as they start, saved when the test assembly loads: before any test (in whatever order they run) changes one.
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void SaveStatics() { ResetStatics(); }

	public GameSession(string dataDir = null)
	{
		if (dataDir != null) { DataDir = dataDir; }
		Server.Start(0, Path.Combine(DataDir, "server"));
		System.Environment.SetEnvironmentVariable("GAME_SERVER", Server.BaseUrl);
		Restart();
	}

	/// <summary>Clears the engine and the scripts' statics, keeping the data folder (a new start of the app).</summary>
	public void Restart()
	{
		// Local files load on worker threads: let the loads in flight end before the world is cleared.
		RunUntil(() => Singleton<DataLoaderMgr>.GetInstance().isLoadingEnd(), 10);
		ResetWorld();
		Application.persistentDataPath = Path.Combine(DataDir, "player");
	}

	/// <summary>An empty engine and the scripts' statics as at the first start, for tests that build their own objects.</summary>
	public static void ResetWorld()
	{
		EngineHost.Reset();
		ResetStatics();
	}

	/// <summary>Boots like the Player: launch, then the scene.</summary>
	public void Boot(string scene = "Title") { PlayerCommands.Boot(scene); }

	public string Do(params string[] lines)
	{
		var sb = new System.Text.StringBuilder();
		foreach (string line in lines) { sb.AppendLine(Player.Execute(line)); }
		return sb.ToString();
	}

	/// <summary>Runs frames until the condition holds (or the time is up); true when it held.</summary>
	public bool RunUntil(System.Func<bool> done, float seconds = 60f)
	{
		for (int i = 0; i < seconds * 30 && !done(); i++) { EngineHost.Step(); }
		return done();
	}

	public string Scene { get { return EngineHost.ActiveScene; } }

	static void ResetStatics()
	{
		var fields = typeof(launch).Assembly.GetTypes().Concat(typeof(TapjoyUnity.Tapjoy).Assembly.GetTypes())
			.Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where(f => !f.IsLiteral && !f.IsInitOnly);
		if (_statics == null)
		{
			// A collection keeps the items it starts with (e.g. the dialog texts), which each reset puts back.
			_statics = fields.Select(f => (f, f.GetValue(null), Items(f.GetValue(null)))).ToList();
			return;
		}
		foreach (var (field, value, items) in _statics)
		{
			field.SetValue(null, value);
			if (value is System.Collections.IList list && !list.IsFixedSize) { list.Clear(); foreach (object item in items) { list.Add(item); } }
			else if (value is System.Collections.IDictionary dic)
			{
				dic.Clear();
				foreach (System.Collections.DictionaryEntry e in items) { dic.Add(e.Key, e.Value); }
			}
		}
		// Closed generic singletons (Singleton<T>, SingletonMonoBehaviour<T>) keep their instance in a static of each T.
		foreach (var t in typeof(launch).Assembly.GetTypes().Where(t => !t.IsAbstract && !t.ContainsGenericParameters))
		{
			for (var b = t.BaseType; b != null; b = b.BaseType)
			{
				if (b.IsGenericType && (b.GetGenericTypeDefinition() == typeof(Singleton<>) || b.GetGenericTypeDefinition() == typeof(SingletonMonoBehaviour<>)))
				{
					foreach (var f in b.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly && f.FieldType == t))
					{
						f.SetValue(null, null);
					}
				}
			}
		}
	}

	static object[] Items(object value)
	{
		if (value is System.Collections.IDictionary dic) { return dic.Keys.Cast<object>().Select(k => (object)new System.Collections.DictionaryEntry(k, dic[k])).ToArray(); }
		return value is System.Collections.IList list ? list.Cast<object>().ToArray() : null;
	}

	public void Dispose()
	{
		EngineHost.Reset();
		Server.Stop();
	}
}
