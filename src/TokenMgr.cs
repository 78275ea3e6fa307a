using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A fixed pool of Tokens made from one prefab.
/// </summary>
public class TokenMgr<Type> where Type : Token
{
	public delegate void FuncT(Type t);

	private List<Type> _pool;

	/// <summary>
	/// Builds size inactive copies of the prefab (Resources "Prefabs/" + prefabName, or prefab
	/// when the name is empty). The chest's parts are added where the prefab lacks them.
	/// </summary>
	public TokenMgr(string prefabName, int size, GameObject prefab)
	{
		GameObject original = string.IsNullOrEmpty(prefabName) ? prefab : Resources.Load<GameObject>("Prefabs/" + prefabName);
		_pool = new List<Type>(size);
		for (int i = 0; i < size; ++i) {
			GameObject obj = Object.Instantiate<GameObject>(original);
			Common.addComponent<SpriteRenderer>(obj);
			Common.addComponent<CircleCollider2D>(obj);
			Common.addComponent<Rigidbody2D>(obj);
			Type t = Common.addComponent<Type>(obj);
			obj.SetActive(false);
			_pool.Add(t);
		}
	}

	/// <summary>
	/// Activates a free token at (x, y) with its velocity; null when all are in use.
	/// </summary>
	public Type Add(float x, float y, float direction, float speed)
	{
		foreach (Type t in _pool) {
			if (!t.gameObject.activeSelf) {
				t.Revive(x, y, direction, speed);
				return t;
			}
		}
		return null;
	}

	/// <summary>Calls func on every token in use.</summary>
	public void ForEachExist(FuncT func)
	{
		foreach (Type t in _pool) {
			if (t.gameObject.activeSelf) {
				func(t);
			}
		}
	}

	public void Destroy()
	{
		foreach (Type t in _pool) {
			Object.Destroy(t.gameObject);
		}
		_pool.Clear();
	}
}
