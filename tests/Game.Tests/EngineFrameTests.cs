using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The scripts keep static singletons and the engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The frame rules of the engine stand-in that the scripts rely on.
public class EngineFrameTests
{
	public static readonly List<string> Log = new List<string>();

	class Sequencer : MonoBehaviour
	{
		public IEnumerator Outer()
		{
			Log.Add("outer start " + Time.frameCount);
			// A nested enumerator yielded directly runs inline. Its two one-frame yields end at
			// frame 2, and the outer routine resumes in that same frame.
			yield return Nested();
			Log.Add("after nested " + Time.frameCount);
			// At 1/30 s per frame, the wait starts at frame 2 (0.067 s) and ends at the first
			// frame 0.5 s later, frame 17 (0.567 s, printed 0.57). The outer routine logs in that
			// same frame.
			yield return StartCoroutine(Waiting());
			Log.Add("after started " + Time.frameCount);
		}

		IEnumerator Nested()
		{
			yield return null;
			yield return 0;
			Log.Add("nested end " + Time.frameCount);
		}

		IEnumerator Waiting()
		{
			yield return new WaitForSeconds(0.5f);
			Log.Add("waited " + Time.time.ToString("0.00"));
		}

		public IEnumerator Ticker()
		{
			// Logs one tick when started and one more each frame, so Log.Count counts the frames
			// it ran.
			while (true) { Log.Add("tick"); yield return null; }
		}
	}

	class Dying : MonoBehaviour
	{
		void OnDestroy() { Log.Add("OnDestroy " + Time.frameCount); }
	}

	class Killer : MonoBehaviour
	{
		internal GameObject victim;
		void Update()
		{
			if (victim == null) return;
			Destroy(victim);
			// Destroy is deferred: the object still compares non-null in this frame.
			Log.Add("alive after Destroy: " + (victim != null));
			victim = null;
		}
	}

	[Fact]
	public void CoroutinesWaitForNestedRoutinesAndGameTime()
	{
		EngineHost.Reset();
		Log.Clear();
		var seq = new GameObject("seq").AddComponent<Sequencer>();
		seq.StartCoroutine(seq.Outer());
		EngineHost.Step(30);
		Assert.Equal(new[] { "outer start 0", "nested end 2", "after nested 2", "waited 0.57", "after started 17" }, Log);

		// Only a coroutine started by name stops by name; a fresh enumerator stops nothing.
		Log.Clear();
		IEnumerator ticker = seq.Ticker();
		seq.StartCoroutine(ticker);
		seq.StopCoroutine("Ticker");
		seq.StopCoroutine(seq.Ticker());
		EngineHost.Step();
		// The tick from StartCoroutine plus the one from this frame make 2, so neither stop call
		// took effect.
		Assert.Equal(2, Log.Count);
		seq.StopCoroutine(ticker);
		EngineHost.Step();
		Assert.Equal(2, Log.Count);

		// Deactivating the object stops its coroutines.
		seq.StartCoroutine(seq.Ticker());
		seq.gameObject.SetActive(false);
		EngineHost.Step();
		// The new Ticker's immediate tick makes 3, and the deactivated object adds none in the
		// next frame.
		Assert.Equal(3, Log.Count);
	}

	[Fact]
	public void DestroyTakesEffectAtTheEndOfTheFrame()
	{
		EngineHost.Reset();
		Log.Clear();
		var victim = new GameObject("victim");
		victim.AddComponent<Dying>();
		var child = new GameObject("child");
		child.transform.SetParent(victim.transform);
		new GameObject("killer").AddComponent<Killer>().victim = victim;
		EngineHost.Step();
		// OnDestroy runs at the end of frame 1, after Killer's Update, and the child is destroyed
		// along with its parent.
		Assert.Equal(new[] { "alive after Destroy: True", "OnDestroy 1" }, Log);
		Assert.True(victim == null);
		Assert.True(child == null);
		Assert.DoesNotContain(EngineHost.AllGameObjects(), g => g.name == "victim" || g.name == "child");
	}

	[Fact]
	public void SceneLoadKeepsDontDestroyOnLoadAndBuildsTheManageRoot()
	{
		EngineHost.Reset();
		var kept = new GameObject("kept");
		UnityEngine.Object.DontDestroyOnLoad(kept);
		var dropped = new GameObject("dropped");

		AsyncOperation op = SceneManager.LoadSceneAsync("EngineProbe");
		op.allowSceneActivation = false;
		EngineHost.Step(3);
		// While activation is held, loading stops at 0.9 progress and the old scene's objects
		// remain.
		Assert.Equal(0.9f, op.progress);
		Assert.False(op.isDone);
		Assert.True(dropped != null);

		op.allowSceneActivation = true;
		EngineHost.Step();
		Assert.True(op.isDone);
		Assert.Equal("EngineProbe", EngineHost.ActiveScene);
		Assert.True(kept != null);
		Assert.True(dropped == null);
		EngineProbeManage root = UnityEngine.Object.FindObjectOfType<EngineProbeManage>();
		Assert.Equal("EngineProbeManage", root.gameObject.name);
		Assert.True(root.awoken);
		// Its inspector field was wired with a placeholder child named after the field.
		Assert.Equal("EngineProbeManage/_title", EngineHost.PathOf(root._title.gameObject));
	}
}

/// <summary>
/// The load creates a root object of this name and runs its Awake.
/// </summary>
public class EngineProbeManage : MonoBehaviour
{
	[SerializeField] public UnityEngine.UI.Text _title;
	public bool awoken;
	void Awake() { awoken = true; }
}
