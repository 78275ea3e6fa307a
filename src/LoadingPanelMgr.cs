/*
 * Keeps, for each string key, a prefab and at most one live instance of it with a use count.
 * createObj instantiates on first use and counts every call. Each release lowers the count and
 * destroys the instance at zero, while a forced release destroys it at once. Instances survive
 * scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadingPanelMgr {

	private Dictionary<string, Data> _dataMap = new Dictionary<string, Data>();

	protected class Data {
		public GameObject original;
		public GameObject instance;
		public int cnt;
	}

	/// 初期状態の変数を登録する
	public void addOriginalObject(string key, GameObject originalObj) {
		// An existing key keeps its first prefab; repeated registrations are ignored.
		if (_dataMap.ContainsKey(key)) {
			return;
		}
		Data data = new Data();
		data.original = originalObj;
		data.instance = null;
		_dataMap[key] = data;
	}

	/// インスタンスを作成する
	public GameObject createObj(string key) {
		Data data = getData(key);
		if (data == null) {
			// An unknown key returns null and changes nothing.
			return null;
		}
		if (data.instance == null) {
			data.instance = GameObject.Instantiate(data.original) as GameObject;
			GameObject.DontDestroyOnLoad(data.instance);
		}
		data.cnt++;
		return data.instance;
	}

	// インスタンス化した物を取得する
	public GameObject getInstanceObject(string key) {
		Data data = getData(key);
		if (data != null) {
			return data.instance;
		}
		return null;
	}

	// keyから参照を持ってくる
	protected Data getData(string key) {
		if (_dataMap.ContainsKey(key)) {
			return _dataMap[key];
		}
		return null;
	}

	/// インスタンスから参照を持ってくる
	protected Data getFindDataFromInstance(GameObject instance) {
		// Linear scan over the keys that returns the first entry whose live instance is obj.
		foreach (string key in _dataMap.Keys) {
			if (_dataMap[key].instance == instance) {
				return _dataMap[key];
			}
		}
		return null;
	}

	/// インスタンスをリリースする
	public void releaseObj(GameObject obj) {
		Data data = getFindDataFromInstance(obj);
		releaseData(data);
	}

	public void releaseObjFromKey(string key) {
		Data data = getData(key);
		releaseData(data);
	}

	public void releaseObjFromKeyForce(string key) {
		Data data = getData(key);
		releaseData(data, true);
	}

	private void releaseData(Data data, bool force = false) {
		// A release with no live instance leaves the count untouched, so extra releases cannot
		// drive it negative.
		if (data == null || data.instance == null) {
			return;
		}
		data.cnt--;
		if (force) {
			data.cnt = 0;
		}
		if (data.cnt <= 0) {
			GameObject.Destroy(data.instance);
			data.instance = null;
			// Reset to 0, so the next createObj starts a fresh count of one.
			data.cnt = 0;
		}
	}
	
}
