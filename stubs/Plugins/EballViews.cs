// Stand-in for the Eball ad SDK's Android views (banner and rectangle): a blank ad that loads on the next frame; nothing is drawn.
using System;
using System.Collections;
using UnityEngine;

public enum EballBannerPosition { top, bottom }
public enum EballRectanglePosition { top, middle, bottom }

/// <summary>What both Eball views share. Load answers "1" (load finished) or "0" (receive failed).</summary>
public class EballViewObject_Android : MonoBehaviour
{
	/// <summary>Test hook: the next Load of any Eball view fails (one-shot).</summary>
	public static bool FailNextLoad;

	Action<string> _callback;

	public string BannerId { get; private set; }
	public bool IsLoaded { get; private set; }
	public bool IsVisible { get; private set; }
	public bool IsPaused { get; private set; }
	public bool AdjustsAdSize { get; private set; }

	protected void Setup(Action<string> callback, string bannerId)
	{
		_callback = callback;
		BannerId = bannerId;
	}

	public void Load()
	{
		bool ok = !FailNextLoad;
		FailNextLoad = false;
		StartCoroutine(Loaded(ok));
	}

	IEnumerator Loaded(bool ok)
	{
		yield return null;
		IsLoaded = ok;
		if (_callback != null) { _callback(ok ? "1" : "0"); }
	}

	public void IsAdjustAdSize(bool adjust) { AdjustsAdSize = adjust; }
	public void SetVisibility(bool visible) { IsVisible = visible; }
	public void AdcOnPause() { IsPaused = true; }
	public void AdcOnResume() { IsPaused = false; }

	/// <summary>Removes the native view: its GameObject is destroyed.</summary>
	public void Destroy() { UnityEngine.Object.Destroy(gameObject); }
}

public class EballBannerViewObject_Android : EballViewObject_Android
{
	public EballBannerPosition Position { get; private set; }

	public void Init(Action<string> callback, EballBannerPosition position, string bannerId)
	{
		Position = position;
		Setup(callback, bannerId);
	}
}

public class EballRectangleViewObject_Android : EballViewObject_Android
{
	public EballRectanglePosition Position { get; private set; }

	public void Init(Action<string> callback, EballRectanglePosition position, string bannerId)
	{
		Position = position;
		Setup(callback, bannerId);
	}
}
