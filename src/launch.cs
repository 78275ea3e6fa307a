using UnityEngine;
/// <summary>
/// 起動
/// </summary>
public class launch : MonoBehaviour {
	// Use this for initialization
	void Start () {
        // Starts Partytrack with its own fixed id and key, separate from the values
        // Advertise.PartyTrackInit passes.
        Partytrack.start(1, "sample");
        // Test:サンプルであって固有のものではありません
    }
    
    // Update is called once per frame
    void Update () {
		
	}
}
