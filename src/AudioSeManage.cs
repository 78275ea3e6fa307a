/*
 * Loads sound effects from Resources and plays them through one shared AudioSource, with two
 * limits on each clip. load() issues every request at once, and LoadWait polls them each frame,
 * registering each finished clip under its type and number. Clips are grouped by type in
 * EntrySeClipList, which caps how many clips of that type sound at once using MaxPlayNum.
 * AudioTimeSupervision stops the same clip from restarting until half its length has passed, and
 * frees the type's slot once the full length ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class AudioSeType
{
	public const int NONE = 0;             // なし
	public const int WEAPON_SHOT = 1;      // 武器発射
	public const int BULLET_HIT = 2;       // 弾ヒット
	public const int OBJECT_DEAD = 3;      // オブジェクトの破壊(死亡時など)
	public const int OBJECT_BOMB = 4;      // オブジェクトの爆発(爆弾アイテム)
	public const int UI = 5;               // UI
	public const int EFFECT = 6;           // エフェクト
	
	public const int NUM = 7;

	public const int BUTTON_NO = 1;          // ボタン音
	public const int TREASURE_NO = 2;        // 宝箱獲得音
	public const int LVUP_NO = 3;            // レベルアップ音

	/// <summary>
	/// Indexed by type: type NONE has a cap of 0, so its clips never play, and a type of 7 or more
	/// throws when its list is created.
	/// </summary>
	public static byte[] MaxPlayNum =
	{ 0, 3, 3, 3, 3, 5, 5 };		// 同時に再生できるseの数
}

public class AudioSeManage
{
	private AudioManage _manage;
	private AudioSource _source;
	private EntrySeClipTypeList _entrySeClipTypeList;

	public AudioSeManage( AudioManage manage )
	{
		_manage = manage;
		_source = _manage.seSource;
	}

	// ロード
	public void load( Dictionary<int, Dictionary<int, string>> load_dic )
	{
		List<ResourceRequestSeData> requestList = new List<ResourceRequestSeData>();
		foreach( KeyValuePair<int, Dictionary<int, string>> type_kvp in load_dic )
		{
			int type = type_kvp.Key;
			foreach( KeyValuePair<int, string> no_kvp in type_kvp.Value )
			{
				string path = "Sound/Se/" + no_kvp.Value;
				DebugLogger.Log( path );
				ResourceRequest req = Resources.LoadAsync( path );
				requestList.Add( new ResourceRequestSeData( ref req, type, no_kvp.Key ) );
			}
		}
		_manage.StartCoroutine( LoadWait( requestList ) );
	}

	public class ResourceRequestSeData
	{
		public ResourceRequest req;
		public int type;
		public int no;
		public bool end;

		public ResourceRequestSeData( ref ResourceRequest request, int se_type, int se_no )
		{
			req = request;
			type = se_type;
			no = se_no;
			end = false;
		}
	}

	/// <summary>
	/// Failed or non-audio loads still count as done, so the loop ends once every request finishes,
	/// whatever its result; an empty request list ends on the first pass.
	/// </summary>
	private IEnumerator LoadWait( List<ResourceRequestSeData> req_list )
	{
		int req_num = req_list.Count;
		int done_num = 0;
		while( true )
		{
			for( int i = 0; i < req_num; i++ )
			{
				if( req_list[i].req.isDone && !req_list[i].end )
				{
					req_list[i].end = true;
					done_num++;
					AudioClip clip = req_list[i].req.asset as AudioClip;
					if( clip != null )
					{
						entrySeClip( req_list[i].type, req_list[i].no, clip );
					}
				}
			}
			if( done_num >= req_num )
			{
				break;
			}
			else
			{
				yield return null;
			}
		}
	}

	// リストに登録されているクリップを削除する
	public void clear()
	{
		if( _entrySeClipTypeList != null )
		{
			_entrySeClipTypeList.clear();
		}
	}

	// 引数のタイプの指定されたパスのオーディオクリップをリストに追加する
	public void entrySeClip( int type, int no, AudioClip add_clip )
	{
		if( _entrySeClipTypeList == null )
		{
			_entrySeClipTypeList = new EntrySeClipTypeList( _source );
		}
		_entrySeClipTypeList.entry( type, no, add_clip );
	}

	// 鳴らす (タイプと番号を指定)
	public void play( int type, int no )
	{
		if( _entrySeClipTypeList != null )
		{
			_entrySeClipTypeList.play( type, no,_manage );
		}
	}

	/// <summary>
	/// Throws if nothing has been registered yet or if the type or number is unknown, whereas play
	/// silently ignores these cases.
	/// </summary>
	internal AudioClip getClip( int type, int no )
	{
		return _entrySeClipTypeList.getClip( type, no );
	}
}

internal class EntrySeClipTypeList
{
	private AudioSource _source;
	private Dictionary<int, EntrySeClipList> _typeList;    // タイプ別のリストを持つ辞書

	internal EntrySeClipTypeList( AudioSource source )
	{
		_source = source;
		_typeList = new Dictionary<int, EntrySeClipList>();
	}

	// リストに入っているクリップを全てクリアする
	internal void clear()
	{
		foreach( KeyValuePair<int, EntrySeClipList> kv in _typeList )
		{
			kv.Value.clear();
		}
		_typeList.Clear();
	}

	// 指定されたキーが登録されているか
	internal bool isEntry( int type, int no )
	{
		if( !_typeList.ContainsKey( type ) )
		{
			return false;
		}
		return _typeList[type].isEntry( no );
	}

	// リストに引数のクリップを追加する
	internal void entry( int type, int no, AudioClip entry_clip )
	{
		// A pair that is already registered keeps its first clip, and later entries for it are
		// ignored rather than replacing it.
		if( isEntry( type, no ) )
		{
			return;
		}
		if( !_typeList.ContainsKey( type ) )
		{
			_typeList.Add( type, new EntrySeClipList( type ) );
		}
		_typeList[type].entry( no,entry_clip );
	}

	// 指定されたIDのクリップを返す
	internal AudioClip getClip( int type, int no )
	{
		return _typeList[type].getClip( no );
	}

	// 指定されたタイプとIDのクリップを鳴らす
	internal void play( int type, int no, MonoBehaviour mono )
	{
		if( isEntry( type, no ) )
		{
			_typeList[type].play( no, _source, mono );
		}
	}
}

internal class EntrySeClipList
{
	private int _playNum;               // 現在何個鳴っているのか
	private int _entryNum;              // クリップがいくつ登録されてるか
	private Dictionary<int, AudioTimeSupervision> _playData; // 再生時間管理リスト
	private Dictionary<int, AudioClip> _list;				// クリップリスト

	private int MAX_SE_SOUND_NUM = 3;				// 一度に鳴らせるseの最大数

	internal EntrySeClipList( int type )
	{
		// The type also picks the concurrency cap: for example, type UI allows five of its clips
		// at once, while WEAPON_SHOT allows three.
		MAX_SE_SOUND_NUM = AudioSeType.MaxPlayNum[type];
		_playNum = 0;
		_entryNum = 0;
		_playData = new Dictionary<int, AudioTimeSupervision>();
		_list = new Dictionary<int, AudioClip>();
	}

	// リストを削除する
	internal void clear()
	{
		for( int i = 0; i < _entryNum; i++ )
		{
			_playData[i] = null;
			_list[i] = null;
		}
		_playData.Clear();
		_list.Clear();
	}

	// 指定されたキーが登録されているか
	internal bool isEntry( int no )
	{
		if( !_list.ContainsKey( no ) )
		{
			return false;
		}
		return true;
	}

	// リストに引数のクリップを追加する
	internal void entry( int no,AudioClip entry_clip )
	{
		_list.Add( no, entry_clip );
		_playData.Add( no, new AudioTimeSupervision( entry_clip ) );
		_entryNum++;
	}

	// 指定されたIDのクリップを返す
	internal AudioClip getClip( int no )
	{
		return _list[no];
	}

	// 指定されたIDのクリップを鳴らす
	internal void play( int no, AudioSource source, MonoBehaviour mono )
	{
		// Both limits must pass: the type's playing count must be under its cap, and this clip
		// must be out of its half-length cooldown. Because of short-circuiting, a call refused by
		// the cap does not start a cooldown.
		if( _playNum < MAX_SE_SOUND_NUM
			&& _playData[no].startSupervision( mono, onEndPlay ) )
		{
			source.PlayOneShot( _list[no] );
			_playNum++;
		}
	}

	/// <summary>
	/// Called by AudioTimeSupervision once the clip's full length has passed, which frees one slot
	/// of the type's cap.
	/// </summary>
	private void onEndPlay()
	{
		_playNum--;
	}
}

/// <summary>
/// Per-clip timer: for a 2-second clip, a replay is refused during the first second after it starts
/// and allowed after that, and the type's slot is released at the 2-second mark.
/// </summary>
internal class AudioTimeSupervision
{
	// clipから取得した再生時間
	private float clip_len;

	internal AudioTimeSupervision( AudioClip clip )
	{
		clip_len = clip.length;
		isCanOverlap = true;
	}

	internal bool isCanOverlap { get; private set; }

	// 重複の監視を開始する
	// start 失敗：false 成功：true
	internal bool startSupervision( MonoBehaviour mono, UnityEngine.Events.UnityAction action )
	{
		if( isCanOverlap )
		{
			isCanOverlap = false;
			mono.StartCoroutine( timer( action ) );
			return true;
		}
		return false;
	}

	private IEnumerator timer( UnityEngine.Events.UnityAction action )
	{
		// 半分の時間を待って再生出来る音の時間帯の監視をやめる
		yield return new WaitForSeconds( clip_len * 0.5f );
		isCanOverlap = true;
		yield return new WaitForSeconds( clip_len * 0.5f );

		// The callback fires after both halves, that is, after the clip's full length, without
		// checking whether the sound was still playing.
		action();
	}
}
