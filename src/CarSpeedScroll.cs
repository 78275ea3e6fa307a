using UnityEngine;

public class CarSpeedScroll : MonoBehaviourCustom {
    
    [SerializeField]
    private Vector3 _pos;

	// Update is called once per frame
	private void Update () {
        if ( Singleton<BattleData>.GetInstance().isGameNow() ) {
            _pos = Vector3.zero;
            // Hide the object once it has moved above the height limit.
            if ( transform.position.y > 10 ) {
                gameObject.SetActive( false );
            }
            _pos.y = Singleton<CarData>.GetInstance().getSpeed();
            // Z follows Y, which keeps depth tied to the vertical position.
            _pos.z = _pos.y;
            transform.position += _pos;
        }
	}
}
