using UnityEngine;

public class SelectWeapon : MonoBehaviour {

	Vector3 euler;

	// Use this for initialization
	void Start () {
		euler = this.transform.eulerAngles;
	}
	
	// Update is called once per frame
	void Update () {
		// Turns 0.2° per frame, so its speed depends on frame rate.
		euler.z += 0.2f;
		this.transform.eulerAngles = euler;
	}
}
