/*
 * Scene-wide audio entry point that holds the two BGM sources and the sound-effect source, and
 * forwards calls to the BGM and effect managers it creates in Start. Effect calls made before
 * Start are dropped, while BGM requests are held until the BGM manager exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManage : SingletonMonoBehaviour<AudioManage>
{
	public AudioSource bgmSource0;
	public AudioSource bgmSource1;
	public AudioSource seSource;
	private AudioBgmManage _bgmManage;
	private AudioSeManage _seManage;

	private void Start()
	{
		if( _seManage == null )
		{
			_seManage = new AudioSeManage( this );
		}
		if( _bgmManage == null )
		{
			_bgmManage = new AudioBgmManage( this );
		}
	}

	// seロードを非同期で行う
	public void loadSeAsync( Dictionary<int, Dictionary<int, string>> load_se_dic )
	{
		if( _seManage == null )
		{
			return;
		}
		_seManage.load( load_se_dic );
	}

	// seをリストに追加する
	public void entrySeClip( int type, int no, AudioClip add_clip )
	{
		if( _seManage == null )
		{
			return;
		}
		_seManage.entrySeClip( type, no, add_clip );
	}

	// seを鳴らす
	public void playSe( int type, int no = AudioSeType.BUTTON_NO )
	{
		if( _seManage == null )
		{
			return;
		}
		_seManage.play( type, no );
	}

	public void clearSe()
	{

	}

	// BGMを再生する (マネージャが生成されてない場合は、生成されるまで待ってから再生する)
	public void playBgm( int type )
	{
		if( _bgmManage == null )
		{
			StartCoroutine( waitPlayBgm( type ) );
			return;
		}
		_bgmManage.play( type );
	}

	/// <summary>
	/// Polls every 0.1 seconds until Start has built the manager, then hands over the requested
	/// type.
	/// </summary>
	private IEnumerator waitPlayBgm( int type )
	{
		while( _bgmManage == null )
		{
			yield return new WaitForSeconds( 0.1f );
		}
		_bgmManage.play( type );
	}
}
