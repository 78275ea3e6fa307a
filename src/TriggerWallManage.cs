/*
 * Builds two wall sprites as children and moves the first one left and right each frame with eased
 * speed, while the second stays at 60% alpha. fadeOut makes Update dim both walls a little every
 * frame. display restores their colours and reactivates the object, and delete only deactivates
 * it.
 */
using UnityEngine;

public class TriggerWallManage : MonoBehaviour
{
	private Transform _wall0;
	private Transform _wall1;
	private Vector3 _wallPos0;
	private Vector3 _wallPos1;
	private SpriteRenderer _wallSprite0;
	private SpriteRenderer _wallSprite1;
	private int _time;
	private int _timeCnt;
	private float _addPosX;
	private float _addPosRate;
	private bool _fedeOutFlg;

	void Awake()
	{
		Sprite wall = (Sprite)Singleton<StockImageData>.GetInstance().getLoadSpriteData("wall");

		GameObject go_wall0 = GameObjectFactory.create("TriggerWall0", "Enemy", 10, transform);
		_wallSprite0 = SpriteRendererFactory.addSpriteRenderer(go_wall0, wall, new Vector3(5.0f, 1.0f, 1.0f), "Enemy", 0);
		go_wall0.transform.localPosition = new Vector3(0.85f, 0.0f, 0.0f);
		_wall0 = go_wall0.transform;
		_wallPos0 = _wall0.localPosition;

		GameObject go_wall1 = GameObjectFactory.create("TriggerWall1", "Enemy", 10, transform);
		_wallSprite1 = SpriteRendererFactory.addSpriteRenderer(go_wall1, wall, new Vector3(4.25f, 1.0f, 1.0f), "EnemyEff", 0);
		go_wall1.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		_wallSprite1.color = new Color(1.0f, 1.0f, 1.0f, 0.6f);
		_wall1 = go_wall1.transform;
		_wallPos1 = _wall1.localPosition;

		// One half-swing lasts 300 frames: the speed factor ramps from 0 to 1 over frames 0 to
		// 150, falls back to 0 by frame 300, and the direction flips after frame 300.
		_time = 150;
		_timeCnt = 0;
		_addPosX = -0.01f;
		_addPosRate = 1.0f;

		_fedeOutFlg = false;
	}

	void Update()
	{
		_wallPos0.x += _addPosX * _addPosRate;

		if (_timeCnt < _time) {
			// At frame 75 the factor is 0.5, so the wall moves 0.005 units on the next frame.
			_addPosRate = (float)_timeCnt / _time;
		} else {
			_addPosRate = (float)(_time * 2 - _timeCnt) / _time;
		}

		_timeCnt++;
		if (_timeCnt > _time * 2) {
			_timeCnt = 0;
			_addPosX *= -1.0f;
		}

		if (_fedeOutFlg) {
			// Multiplying the Color scales alpha as well as RGB, so after 20 frames each part is
			// about 29% of its starting value.
			_wallSprite0.color *= 0.94f;
			_wallSprite1.color *= 0.94f;
			_wallPos0.y += 0.005f;
			_wallPos1.y += 0.005f;
		}
	
		_wall0.localPosition = _wallPos0;
	}

	public void fadeOut()
	{
		_fedeOutFlg = true;
	}

	public void delete()
	{
		gameObject.SetActive(false);
	}

	public void display()
	{
		_fedeOutFlg = false;
		_wallSprite0.color = Color.white;
		_wallSprite1.color = new Color(1.0f, 1.0f, 1.0f, 0.6f);
		_wallPos0.y = 0.0f;
		_wallPos1.y = 0.0f;
		gameObject.SetActive(true);
	}
}
