using UnityEngine;
/// <summary>
/// 起動
/// </summary>
public class launch : MonoBehaviour {
	// Use this for initialization
	void Start () {
        Advertise.PartyTrackInit();
        AdvertiseTapjoy.GetInstance().Initialize();
        URLSchemeReader.Init();
    }
    
    // Update is called once per frame
    void Update () {
		
	}
}
