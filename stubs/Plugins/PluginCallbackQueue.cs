// Stand-in support shared by the plugin stand-ins: delivers SDK callbacks on the next frame, as the native SDKs answer asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PluginCallbackQueue : MonoBehaviour
{
	static PluginCallbackQueue _runner;
	static List<Action> _queue = new List<Action>();

	/// <summary>Runs the action in the next frame's Update (callbacks queued while running wait one more frame).</summary>
	public static void NextFrame(Action action)
	{
		if (_runner == null)
		{
			// A destroyed runner (engine reset) takes its undelivered callbacks with it.
			_queue.Clear();
			GameObject obj = new GameObject("sys:PluginCallbackQueue");
			UnityEngine.Object.DontDestroyOnLoad(obj);
			_runner = obj.AddComponent<PluginCallbackQueue>();
		}
		_queue.Add(action);
	}

	void Update()
	{
		List<Action> due = _queue;
		_queue = new List<Action>();
		foreach (Action action in due)
		{
			action();
		}
	}
}
