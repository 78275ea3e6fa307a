/*
 * Plays background music by cross-fading between the two audio sources held by the AudioManage
 * component. The constructor starts a coroutine that loads each listed clip from Resources, one
 * after another, into a dictionary keyed by clip name. play() maps a type constant to a clip name
 * and fades to it at once, or waits if that clip is still loading. Each fade swaps which source is
 * main, ramps the new source up and the old one down, then stops the old one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// These are indices into LOAD_BGM_NAME_ARRAY, and play() uses the value directly as an array
/// index, so a value outside 0 to 5 throws.
/// </summary>
public class AudioBgmType
{
	public const int MAIN = 0;             // メイン

	public const int BATTLE_GO = 1;         // バトル導入
	public const int BATTLE_RETURN = 2;     // バトル帰結

	public const int FEVER = 3;             // FEVER発生中
	public const int CLEAR_BONUS = 4;       // リザルト

	public const int TITLE = 5;             // タイトル
}

public class AudioBgmManage
{
	private const int AUDIO_SOURCE_NUM = 2;
	private const float MAX_VOLUME = 0.6f;

	private AudioManage _manage;
	private AudioSource[] _source;
	private int _mainIndex;
	private int _subIndex = 1;
	private Dictionary<string, AudioClip> _bgmDic;

	/// <summary>
	/// -1 means nothing has been requested yet, so the first play() call of any type passes the
	/// same-type check.
	/// </summary>
	private int _nowPlayType = -1;

	private string[] LOAD_BGM_NAME_ARRAY = { 
        "bgm000",  // メイン曲
        "bgm001",  // ボス戦開始時
		"bgm002",  // 会話から出撃する時
		"bgm003",  // FEVER発生時
		"bgm004",  // リザルト
		"bgm005",  // タイトル
	};

	public AudioBgmManage( AudioManage manage )
	{
		_manage = manage;
		_source = new AudioSource[AUDIO_SOURCE_NUM];
		_source[_mainIndex] = _manage.bgmSource0;
		_source[_subIndex] = _manage.bgmSource1;
		_mainIndex = 0;
		_manage.StartCoroutine( LoadBgmAsync() );
	}

	private IEnumerator LoadBgmAsync()
	{
		// StartCoroutine runs this coroutine up to its first yield before it returns, so the
		// dictionary exists by the time the constructor finishes and play() can test it.
		_bgmDic = new Dictionary<string, AudioClip>();
		int bgm_num = LOAD_BGM_NAME_ARRAY.Length;
		int count = 0;
		while( count < bgm_num )
		{
			ResourceRequest req = Resources.LoadAsync( "Sound/Bgm/" + LOAD_BGM_NAME_ARRAY[count] );
			while( !req.isDone )
			{
				yield return null;
			}
			_bgmDic.Add( LOAD_BGM_NAME_ARRAY[count], (AudioClip)req.asset );
			count++;
		}
	}
	
	private IEnumerator PlayWait( string type_name )
	{
		while( true )
		{
			if( _bgmDic.ContainsKey( type_name ) )
			{
				// The track only starts if it is still the latest one asked for; if play() was
				// called with another type in the meantime, this waiter exits silently.
				if( LOAD_BGM_NAME_ARRAY[_nowPlayType] == type_name )
				{
					_manage.StartCoroutine( crossFadePlay( type_name ) );
				}
				break;
			}
			yield return null;
		}
	}

	public void play( int type )
	{
		if( type == _nowPlayType )
		{
			return;
		}
		_nowPlayType = type;
		string bgmName = LOAD_BGM_NAME_ARRAY[type];
		if( _bgmDic.ContainsKey( bgmName ) )
		{
			_manage.StartCoroutine( crossFadePlay( bgmName ) );
		}
		else
		{
			_manage.StartCoroutine( PlayWait( bgmName ) );
		}
	}

	private IEnumerator crossFadePlay( string type_name )
	{
		// Swapping puts the new clip on the previously idle source while the old source keeps
		// playing for the fade-out.
		int temp = _mainIndex;
		_mainIndex = _subIndex;
		_subIndex = temp;
		_source[_mainIndex].volume = 0.0f;
		_source[_mainIndex].clip = _bgmDic[type_name];
		_source[_mainIndex].Play();

		yield return null;

		float main_volume = 0.0f;
		float sub_volume = _source[_subIndex].volume;
		// At 0.024 per frame the new track reaches 0.6 in about 25 frames; the clamp then sets it
		// to exactly 0.6 and silences the old source.
		float add_volume = 0.024f;
		while( main_volume < MAX_VOLUME )
		{
			main_volume += add_volume;
			sub_volume -= add_volume;

			if( main_volume > MAX_VOLUME )
			{
				main_volume = MAX_VOLUME;
				sub_volume = 0.0f;
			}
			_source[_mainIndex].volume = main_volume;
			_source[_subIndex].volume = sub_volume;

			yield return null;
		}
		_source[_subIndex].Stop();
		_source[_subIndex].clip = null;
	}
}
