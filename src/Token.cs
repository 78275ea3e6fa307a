using UnityEngine;

/// <summary>
/// A pooled physics sprite: position, velocity, angle and gravity, kept on screen.
/// Active = in use; TokenMgr hands out inactive ones.
/// </summary>
public class Token : MonoBehaviour
{
	private Rigidbody2D _rigidbody = null;

	private Rigidbody2D RigidBody
	{
		get {
			if (_rigidbody == null) {
				_rigidbody = Common.addComponent<Rigidbody2D>(gameObject);
			}
			return _rigidbody;
		}
	}

	/// <summary>Rotation about z in degrees.</summary>
	public float Angle
	{
		set { transform.eulerAngles = new Vector3(0f, 0f, value); }
	}

	public float GravityScale
	{
		set { RigidBody.gravityScale = value; }
	}

	/// <summary>
	/// Activates the token at (x, y), moving at speed along direction (degrees from the x axis).
	/// </summary>
	public void Revive(float x, float y, float direction, float speed)
	{
		gameObject.SetActive(true);
		transform.position = new Vector3(x, y, transform.position.z);
		float rad = direction * Mathf.Deg2Rad;
		RigidBody.velocity = new Vector2(Mathf.Cos(rad) * speed, Mathf.Sin(rad) * speed);
	}

	/// <summary>
	/// Returns the token to the pool. There is no vanish effect, so the flag changes nothing.
	/// </summary>
	public void Vanish(bool effect)
	{
		gameObject.SetActive(false);
	}

	/// <summary>Whether the position has left the main camera's screen.</summary>
	public bool IsOutside()
	{
		Vector3 min, max;
		getScreenBounds(out min, out max);
		Vector3 pos = transform.position;
		return pos.x < min.x || pos.x > max.x || pos.y < min.y || pos.y > max.y;
	}

	/// <summary>Puts the position back inside the main camera's screen.</summary>
	public void ClampScreen()
	{
		Vector3 min, max;
		getScreenBounds(out min, out max);
		Vector3 pos = transform.position;
		pos.x = Mathf.Clamp(pos.x, min.x, max.x);
		pos.y = Mathf.Clamp(pos.y, min.y, max.y);
		transform.position = pos;
	}

	private static void getScreenBounds(out Vector3 min, out Vector3 max)
	{
		Camera cam = Camera.main;
		min = cam.ScreenToWorldPoint(Vector3.zero);
		max = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));
	}
}
