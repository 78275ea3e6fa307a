/*
 * Shows floating score popups from a fixed pool of ten UI texts, which Start creates under this
 * object. entry hands out pool slots in turn. Each slot places its text and then runs a coroutine
 * on this manager that lifts the text by a shrinking step for 20 frames and then hides it. A slot
 * that is still animating when it is reused starts over.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AddScoreManage : MonoBehaviour {
	
	const int ADD_SCORE_DRAW_NUM = 10;

	int _listIndex;
	List<AddScoreText> _addScoreTextList;

	private class AddScoreText
	{
		private Transform _tr;
		private UnityEngine.UI.Text _scoreText;
		private Vector3 _pos;

		private float addY;
		private Coroutine _cor;
		private int _frameCnt;

		public AddScoreText(int no,Transform parent)
		{
			GameObject go = GameObjectFactory.createGameObjectUIText("ScoreText"+no,"UI",
				5,string.Empty,new Vector2(100f,50f),20,
				TextAnchor.MiddleCenter,Color.white,Vector3.zero,new Vector2(0.5f,0.5f),Vector3.one,Color.black,parent);

			_tr = go.transform;
			_scoreText = _tr.GetComponent<UnityEngine.UI.Text>();
			go.SetActive(false);
		}

		public void set(long score,Vector2 pos,MonoBehaviour mono)
		{
			_scoreText.text = string.Empty + score;
			_tr.position = pos;
			_pos = pos;
			_frameCnt = 0;
			addY = 0.03f;
			_tr.gameObject.SetActive(true);

			// Reusing a slot before its 20 frames end stops the old run, so only one coroutine
			// ever moves this text.
			if(_cor != null)
			{
				mono.StopCoroutine(_cor);
			}
			_cor = mono.StartCoroutine(move());
		}

		private IEnumerator move()
		{
			while(true)
			{
				_pos.y += addY;
				_tr.position = _pos;

				// The step starts at 0.03 and shrinks by 8% each frame, so over the 20 updates the
				// text rises about 0.30 in total.
				addY *= 0.92f;
				_frameCnt++;

				if(_frameCnt >= 20)
				{
					break;
				}
				yield return null;
			}
			_cor = null;

			_tr.gameObject.SetActive(false);
		}
	}

	// Use this for initialization
	void Start () {
		
		// 初期化
		_listIndex = 0;
		_addScoreTextList = new List<AddScoreText>();

		for(int i=0;i<ADD_SCORE_DRAW_NUM;i++)
		{
			_addScoreTextList.Add(new AddScoreText(i,transform));
		}
	}

	public void entry(long score,Vector2 pos)
	{
		// Slots cycle through 0 to 9, so the eleventh call reuses slot 0 even if its popup is
		// still rising.
		_addScoreTextList[_listIndex].set(score,pos,this);
		_listIndex++;
		if(_listIndex >= ADD_SCORE_DRAW_NUM)
		{
			_listIndex = 0;
		}
	}
}
