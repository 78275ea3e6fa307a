// Stand-in for the iTween tweening plugin: MoveBy and ShakePosition run as an iTween component that moves its transform each frame (linear).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum LoopType { none, loop, pingPong }

	Vector3 _amount;
	Vector3 _applied;	// offset from the start already added to the position
	float _time;
	float _elapsed;
	LoopType _loopType;
	bool _shake;
	int _frames;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	/// <summary>Moves the object by "x"/"y"/"z" (world units) over "time" seconds; "loopType" loop or pingPong repeats until destroyed.</summary>
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, false); }

	/// <summary>Shakes the object up to "x"/"y"/"z" around its position, fading out over "time" seconds.</summary>
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, true); }

	static void Launch(GameObject target, Hashtable args, bool shake)
	{
		Hashtable a = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
		iTween tween = target.AddComponent<iTween>();
		tween._shake = shake;
		tween._amount = new Vector3(Number(a, "x", 0f), Number(a, "y", 0f), Number(a, "z", 0f));
		tween._time = Number(a, "time", 1f);
		tween._loopType = a.ContainsKey("loopType") ? (LoopType)a["loopType"] : LoopType.none;
	}

	static float Number(Hashtable args, string key, float fallback)
	{
		return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback;
	}

	void Update()
	{
		_elapsed += Time.deltaTime;
		_frames++;
		float p = _time > 0f ? _elapsed / _time : 1f;
		bool done = false;
		if (_shake)
		{
			done = p >= 1f;
			p = done ? 0f : (1f - p) * ((_frames & 1) == 0 ? 1f : -1f);
		}
		else if (_loopType == LoopType.pingPong)
		{
			p = p % 2f;
			if (p > 1f) { p = 2f - p; }
		}
		else if (_loopType == LoopType.loop)
		{
			p = p % 1f;
		}
		else if (p >= 1f)
		{
			p = 1f;
			done = true;
		}
		Vector3 offset = _amount * p;
		transform.position = transform.position + (offset - _applied);
		_applied = offset;
		if (done)
		{
			Destroy(this);
		}
	}
}
