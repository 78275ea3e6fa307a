using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using GameLib;

/// <summary>
/// One HTTP request over WWW, polled in a coroutine on the given MonoBehaviour.
/// Ends with exactly one of OnDone (no error), OnFail (network or HTTP error) or OnDisposed (time-out).
/// </summary>
public class HttpSimple
{
	private MonoBehaviour _belong;
	private string _url;
	private Dictionary<string, string> _header = new Dictionary<string, string>();
	private Dictionary<string, string> _field = new Dictionary<string, string>();

	/// <summary>Shows the connecting overlay through GameMgr while the request runs.</summary>
	public bool LoadingPanel { get; set; }
	/// <summary>Seconds of game time before the request is abandoned (0: no limit).</summary>
	public float Timeout { get; set; }

	public Action<WWW> OnDone { get; set; }
	public Action<WWW> OnFail { get; set; }
	public Action OnDisposed { get; set; }

	public HttpSimple(MonoBehaviour belong, string url)
	{
		_belong = belong;
		_url = url;
	}

	public void AddHeader(string key, string value)
	{
		_header[key] = value;
	}

	/// <summary>Extra fields, sent as string members of the JSON body.</summary>
	public void AddData(string key, string value)
	{
		_field[key] = value;
	}

	/// <summary>
	/// POSTs the request object as JSON (JsonUtility), Content-Type application/json.
	/// </summary>
	public void Request_PostMethod<T>(T postData)
	{
		string json = JsonUtility.ToJson(postData);
		if (_field.Count > 0) {
			JsonData body = JsonMapper.ToObject(json);
			foreach (KeyValuePair<string, string> pair in _field) {
				body[pair.Key] = pair.Value;
			}
			json = body.ToJson();
		}
		_header["Content-Type"] = "application/json";
		_belong.StartCoroutine(Run(new WWW(_url, Encoding.UTF8.GetBytes(json), _header)));
	}

	public void Request_GetMethod()
	{
		WWW www = (_header.Count > 0) ? new WWW(_url, null, _header) : new WWW(_url);
		_belong.StartCoroutine(Run(www));
	}

	private IEnumerator Run(WWW www)
	{
		if (LoadingPanel) {
			GameMgr.GetInstance().StartLoadingPanel();
		}
		float start = Time.time;
		while (!www.isDone) {
			if (Timeout > 0f && Time.time - start >= Timeout) {
				www.Dispose();
				Finish();
				if (OnDisposed != null) {
					OnDisposed();
				}
				yield break;
			}
			yield return null;
		}
		Finish();
		if (string.IsNullOrEmpty(www.error)) {
			if (OnDone != null) {
				OnDone(www);
			}
		} else {
			DebugLogger.Log("HttpSimple error " + _url + " : " + www.error);
			if (OnFail != null) {
				OnFail(www);
			}
		}
	}

	private void Finish()
	{
		if (LoadingPanel) {
			GameMgr.GetInstance().EndLoadingPanel();
		}
	}
}
