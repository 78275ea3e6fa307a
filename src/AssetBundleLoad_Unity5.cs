/*
 * Loads the bundle manifest from the BuildOutPut folder under StreamingAssets, then loads every
 * bundle it lists from the same folder. Each asset in those bundles is instantiated as a
 * GameObject. Every asset name in the first bundle is read as an AssetBundleManifest.
 */
using UnityEngine;

public class AssetBundleLoad_Unity5 : MonoBehaviour
{
	public void CreateFileAssetBundleFileLoad()
	{
		string AssetPath = Application.streamingAssetsPath + "/BuildOutPut/";
		//ローカルのフォルダからAssetBundleを読み込む
		AssetBundle oneAssetBundle = AssetBundle.LoadFromFile(AssetPath + "BuildOutPut");

		//AssetBundleの中身をログ
		string[] getAllAssetNames = oneAssetBundle.GetAllAssetNames();

		foreach(string name0 in getAllAssetNames)
		{
			//BundleManifest
			AssetBundleManifest loadAsset = oneAssetBundle.LoadAsset<AssetBundleManifest>(name0);

			//AssetBundle
			string[] allAssetBundles = loadAsset.GetAllAssetBundles();
			foreach(string AssetBundleName in allAssetBundles)
			{
				AssetBundle childAssetBundle = AssetBundle.LoadFromFile(AssetPath + AssetBundleName);

				//AssetBundleから取り出したファイル名
				string[] allAssetNames = childAssetBundle.GetAllAssetNames();

				foreach(string GameObjectName in allAssetNames)
				{
					GameObject prefab = childAssetBundle.LoadAsset<GameObject>(GameObjectName);

					//本体作成
					Instantiate(prefab);
				}
			}
		}
	}
}
