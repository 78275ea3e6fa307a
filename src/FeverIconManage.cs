/*
 * Tracks four collectible icons for drop ids 100 to 103 and runs the fever effect once all four
 * are held. setting must run first, because it builds the icon sprites, the flag arrays and the
 * particle. getIcon flies each new icon to its slot and sets the ready flag on the fourth. A
 * caller then checks isFeverReady and calls startFever, which clones the "BG" object and starts
 * two coroutines that loop while _feverFlg is set. endFever clears both flags, which lets those
 * coroutines exit, and hides the icons, the clone and the particle. Start registers this instance
 * with BattleData.
 */
using System.Collections;
using UnityEngine;

public class FeverIconManage : MonoBehaviour {
	private const int ICON_NUM = 4;
	private GameObject[] _iconArray;
	private SpriteRenderer[] _iconSprite;
	/// <summary>
	/// These are the dim and highlight tints that feverIcon cycles through the icons.
	/// </summary>
	private Color COLOR_DEFAULT = new Color(0.5f, 0.5f, 0.5f, 1f);
	private Color COLOR_LIGHT = new Color(0.85f, 0.85f, 0.85f, 1f);
	private bool[] _getFlgArray;
	/// <summary>
	/// This counts collected icons, and fever becomes ready when it reaches ICON_NUM.
	/// </summary>
	private byte _getCnt;
	private bool _feverReadyFlg;
	private bool _feverFlg;
	private Transform _feverBg;
	private Vector3 _feverBgPos;
	private SpriteRenderer _feverBgSprite;
	private Color _feverBgSpriteColor;
	private ParticleSystem _feverEff;
	/// <summary>
	/// _time, _timeCnt, _addPosX and _addPosRate drive the back-and-forth sway in feverBg.
	/// </summary>
	private int _time;
	private int _timeCnt;
	private float _addPosX;
	private float _addPosRate;

	private void Start () {
		Singleton<BattleData>.GetInstance().setFeverIconManage(this);
	}

	/// <summary>
	/// Creates four inactive sprites named Icon100 to Icon103 with sprites drop_100 to drop_103. It
	/// then adds the fever particle as a child and resets the count and flags.
	/// </summary>
	public void setting() {
		_iconArray = new GameObject[ICON_NUM];
		_iconSprite = new SpriteRenderer[ICON_NUM];
		_getFlgArray = new bool[ICON_NUM];
		for(int i=0; i<ICON_NUM; i++) {
			GameObject obj = Instantiate(Resources.Load("Prefabs/AdditiveColorSprite"), Vector3.zero, Quaternion.identity) as GameObject;
			obj.transform.SetParent(transform);
			obj.name = "Icon" + (100 + i);
			obj.tag = "UI";
			obj.layer = (int)Layer.UI;
			_iconSprite[i] = obj.GetComponent<SpriteRenderer>();
			_iconSprite[i].sprite = Singleton<StockImageData>.GetInstance().getLoadSpriteData("drop_" + (100 + i)) as Sprite;
			_iconSprite[i].sortingLayerName = "UI";
			_iconSprite[i].sortingOrder = -1;
			obj.SetActive(false);
			_iconArray[i] = obj;
			_getFlgArray[i] = false;
		}

		GameObject obj_p = PjCommon.loadParticle("fever00", "UI", "UI", 0);
		GameObject go = Instantiate(obj_p) as GameObject;
		go.transform.parent = transform;
		go.name = "ParticleFever";
		_feverEff = go.GetComponent<ParticleSystem>();

		_getCnt = 0;
		_feverReadyFlg = false;
		_feverFlg = false;
	}

	/// <summary>
	/// drop_id must be 100 to 103: 102 maps to index 2. A second pickup of the same id returns
	/// without counting.
	/// </summary>
	public void getIcon(int drop_id, Vector2 pos) {
		int index = drop_id - 100;
		if(_getFlgArray[index]) {
			return; // 既に取得済み
		}

		_getFlgArray[index] = true;
		_getCnt++;
		if(_getCnt >= ICON_NUM) {
			_feverReadyFlg = true;
		}

		_iconArray[index].transform.localPosition = pos;
		_iconArray[index].SetActive(true);
		StartCoroutine(moveIcon(index));
	}

	/// <summary>
	/// Restores a pickup without animation by placing the icon straight in its slot. With fever_end
	/// the icon stays hidden and both flags are cleared, so isEndFever turns true once four are
	/// counted.
	/// </summary>
	public void getIconInSuspension(int drop_id, bool fever_end) {
		int index = drop_id - 100;

		_getFlgArray[index] = true;
		_getCnt++;

		// Slots sit at x = 0.7 + index × 0.4, so index 3 goes to 1.9, with y = 3.45. moveIcon uses
		// the same target.
		Vector2 pos = new Vector2(0.7f + index * 0.4f, 3.45f);
		_iconArray[index].transform.localPosition = pos;

		if(fever_end) {
			_feverFlg = false;
			_feverReadyFlg = false;
			return;
		}

		if(_getCnt >= ICON_NUM) {
			_feverReadyFlg = true;
		}

		_iconArray[index].SetActive(true);
	}

	public bool isFeverReady() {
		return _feverReadyFlg && !_feverFlg;
	}

	public bool isFever() {
		return _feverFlg;
	}

	/// <summary>
	/// True only when all icons are held and fever is neither ready nor running, as after endFever.
	/// </summary>
	public bool isEndFever() {
		if(_getCnt >= ICON_NUM && !_feverFlg && !_feverReadyFlg) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// The clone of "BG" sits at z 15, widened to 1.1 and tinted translucent red. _time 50 sets the
	/// frames in each half of a sway.
	/// </summary>
	public void startFever() {
		_feverFlg = true;
		_time = 50;
		_timeCnt = 0;
		_addPosX = -0.005f;
		_addPosRate = 1f;

		_feverBgSpriteColor = new Color(1.0f, 0.5f, 0.5f, 0.5f);
		GameObject bg = GameObject.Find("BG");
		GameObject obj = (GameObject)Instantiate(bg, new Vector3(0, 0, 15), Quaternion.identity);
		obj.name = "BG_Fever";
		obj.transform.localScale = new Vector3(1.1f, 1f, 1f);
		_feverBgSprite = obj.GetComponent<SpriteRenderer>();
		_feverBgSprite.color = _feverBgSpriteColor;

		_feverBg = obj.transform;
		_feverBgPos = _feverBg.localPosition;

		StartCoroutine(feverIcon());
		StartCoroutine(feverBg());
		_feverEff.Play();
	}

	public void endFever() {
		_feverReadyFlg = false;
		_feverFlg = false;

		for(int i = 0; i < ICON_NUM; i++) {
			_iconArray[i].SetActive(false);
		}

		_feverBgSprite.gameObject.SetActive(false);

		_feverEff.Stop();
	}

	/// <summary>
	/// Moves the icon over at most 20 frames. speed_rate falls from 1.88 toward the 0.1 floor, and
	/// the rates sum to about 1.88 × 10.5 ≈ 19.7, so the icon covers close to the full distance.
	/// The loop breaks once within one step, and the final line snaps it into place.
	/// </summary>
	private IEnumerator moveIcon(int no) {
		Transform tr = _iconArray[no].transform;
		Vector2 pos = tr.localPosition;
		Vector2 target_pos = new Vector2(0.7f + no * 0.4f, 3.45f);
		int time = 20;
		int time_cnt = 0;
		float speed = MathUtil.getDistance2D(pos, target_pos) / time;
		float speed_rate = 1f;

		while(time_cnt < time) {
			speed_rate = (float)(time - time_cnt) / (float)time * 1.88f;
			if(speed_rate < 0.1f) {
				speed_rate = 0.1f;
			}

			pos = Vector2.MoveTowards(pos, target_pos, speed * speed_rate);
			if(MathUtil.isInDistance2D(pos, target_pos, speed * speed_rate)) {
				break;
			}

			tr.localPosition = pos;
			time_cnt++;
			yield return false;
		}

		tr.localPosition = target_pos;
	}

	/// <summary>
	/// Each pass darkens every icon by 0.1 per channel, one icon per frame, with alpha kept. It
	/// then sets the icon at index to COLOR_LIGHT, so a highlight walks 0→1→2→3→0.
	/// </summary>
	private IEnumerator feverIcon() {
		int index = 0;
		Color[] icon_color = new Color[ICON_NUM];
		Color sub_color = new Color(0.1f, 0.1f, 0.1f, 0f);
		for(int i = 0; i < ICON_NUM; i++) {
			icon_color[i] = COLOR_DEFAULT;
		}

		while(_feverFlg) {
			for(int i = 0; i < ICON_NUM; i++) {
				icon_color[i] -= sub_color;
				_iconSprite[i].color = icon_color[i];
				yield return null;
			}
			icon_color[index] = COLOR_LIGHT;

			index++;
			if(index >= ICON_NUM) {
				index = 0;
			}

			yield return null;
		}
	}

	/// <summary>
	/// _timeCnt runs 0 to 100. Over the first 50 frames _addPosRate ramps 0→1 and the tint gains
	/// blue. Over the rest it falls back to 0 while blue drops. On wrapping, _addPosX flips sign
	/// and the sway reverses.
	/// </summary>
	private IEnumerator feverBg() {
		while(_feverFlg) {
			_feverBgPos.x += _addPosX * _addPosRate;
			if(_timeCnt < _time) {
				_addPosRate = (float)_timeCnt / (float)_time;
				_feverBgSpriteColor.b += 0.01f;
				_feverBgSpriteColor.a -= 0.001f;
			} else {
				_addPosRate = (float)((_time * 2) - _timeCnt) / (float)_time;
				_feverBgSpriteColor.b -= 0.01f;
				_feverBgSpriteColor.a += 0.001f;
			}
			_timeCnt++;
			if(_timeCnt > _time*2) {
				_timeCnt = 0;
				_addPosX *= -1f;
			}

			_feverBg.localPosition = _feverBgPos;
			_feverBgSprite.color = _feverBgSpriteColor;

			yield return null;
		}
	}

	/// <summary>
	/// This collects all four icons at the origin and then starts fever without the ready check.
	/// </summary>
	public void debugFever() {
		getIcon(100, Vector3.zero);
		getIcon(101, Vector3.zero);
		getIcon(102, Vector3.zero);
		getIcon(103, Vector3.zero);
		startFever();
	}
}
