using UnityEngine;

/// <summary>
///■■■ 録画用データクラス.
/// </summary>
public class RecordingData : Singleton<RecordingData>
{
	public enum RECORDING_TYPE
	{
		NONE,
		MOVIE,				//─── 動画.
		MOVIE_VOICE,		//─── 動画＋音声.
	}


    //╋━┥プロパティ
	/// <summary>
	/// 録画タイプ.
	/// </summary>
	private RECORDING_TYPE _recordingType = RECORDING_TYPE.NONE;
	public RECORDING_TYPE RecordingType
	{
		get{ return _recordingType; }
		set{ _recordingType = value; }
	}


    //╋━┥初期化処理.
	/// <summary>
	/// 初期化.
	/// </summary>
	public void Init()
	{
		// Puts the recording type back to NONE so a previous choice does not carry over.
		_recordingType = RECORDING_TYPE.NONE;	// キャプチャタイプをリセット.
	}
}
