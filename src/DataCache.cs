using System.Collections.Generic;

/// <summary>
/// Loaded data (textures, sprites, clips) kept by URL across scenes.
/// </summary>
public class DataCache : Singleton<DataCache>
{
	private Dictionary<string, object> _data = new Dictionary<string, object>();

	/// <summary>null when the URL has not been cached.</summary>
	public object getData(string url)
	{
		object data;
		return _data.TryGetValue(url, out data) ? data : null;
	}

	/// <summary>A URL already cached is overwritten (a cache hit adds it again).</summary>
	public void addData(string url, object data)
	{
		_data[url] = data;
	}
}
