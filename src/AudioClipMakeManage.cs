/*
 * Turns sound file names into download requests and tracks which clips are pending and which are
 * finished. The dictionary overload of Create sends each not-yet-created name to DataLoaderMgr,
 * and onEndLoadEe hands the loaded clip to the caller's action with its type and number. The
 * raw-data overload of Create instead parses a wav header and queues an AudioClipMaker, which
 * reports back through endCreat. endCreat moves the name from the pending lists to the created
 * list that isCreated checks, and stop halts pending makers and clears the pending names.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// RAWファイルをきちんと切って、AudioClipを生成するためのクラス
/// </summary>
public class AudioClipMakeManage : Singleton<AudioClipMakeManage>
{

	/// <summary>
	/// The pending maker list itself is not emptied here; makers leave it only through endCreat.
	/// </summary>
	public void stop()
	{
		if (_mono != null)
		{
			_mono.StopCoroutine ("WaiteRangedRawData");
		}

		if (_createList != null) 
		{
			int max = _createList.Count;
			for (int i = 0; i < max; ++i) 
			{
				_createList[i].stop();
			}
		}

		if (_creatNameList != null) 
		{
			_creatNameList.Clear ();
		}
	}

	public class ResourceRequestSeData
    {
        public ResourceRequest req;
        public int type;
        public int no;
        public bool end;


        public ResourceRequestSeData(ResourceRequest request, int se_type, int se_no)
        {
            req = request;
            type = se_type;
            no = se_no;
            end = false;
        }
    }

	List<AudioClipMaker> _createList = null; //生成待ちリスト
	List<string> _creatNameList = null; //生成待ちリスト
	List<string> _createdNameList = null; //生成済みリスト
	WavFileInfo _wavInfo = new WavFileInfo();
	MonoBehaviour _mono;

	/// <summary>
	/// 一度に複数の効果音に対応するための関数
	/// </summary>
	public void Create(Dictionary<int, Dictionary<int, string>> load_dic,
				UnityEngine.Events.UnityAction<
	                   int,
	                   int, 
	                   UnityEngine.AudioClip> action, MonoBehaviour mono)
    {
		_mono = mono;

		var loader = Singleton<DataLoaderMgr>.GetInstance ();

        foreach (KeyValuePair<int, Dictionary<int, string>> p in load_dic)
        {
			int audio_type = p.Key;
            foreach (KeyValuePair<int, string> pp in p.Value)
            {
				int audio_no = pp.Key;
				string file_name = pp.Value;

				if (isCreated (file_name)) {
					continue;
				}

				// Example: "se_battle_12" splits into se, battle and 12 and requests
				// load_sound/se/battle/ plus the padded 12 and .wav. "se_battle_boss_7" has four
				// parts, so the directory becomes battle_boss. With five or more parts, the parts
				// between the second and the last are dropped. Fewer than two parts throws, and a
				// non-numeric last part makes int.Parse throw.
				string[] split = file_name.Split (new string[] { "_" }, StringSplitOptions.RemoveEmptyEntries);

				int idx = split.Length - 1;
				string sound_type = split [0];
				string sound_dir_name = split [1];
				if (idx == 3) {
					sound_dir_name = sound_dir_name + "_" + split [2];
				}

				string file_no = Common.fillZero (int.Parse (split [idx]), 3);

				string uri = Common.GetDataSoundServerNoExtensionURL (
					"load_sound/" + sound_type + "/"
					+ sound_dir_name + "/" + file_no + ".wav");


				// The loader passes this dictionary back as cbParam, so its keys must match those
				// read in onEndLoadEe. isLocal false routes the result to the AudioClip branch.
				Dictionary<string, object> data = new Dictionary<string, object> ();
				data.Add ("file_name", file_name);
				data.Add ("mono", mono);
				data.Add ("action", action);
				data.Add ("audio_type", audio_type);
				data.Add ("no", audio_no);
				data.Add ("isLocal", false);
			
				loader.requestLoad(DataLoaderMgr.EDataType.DATA_TYPE_SOUND_SE,file_name,uri, data, onEndLoadEe);

				continue;
            }
        }
    }


	bool isCreated(string name)
	{
		if (_createdNameList != null) 
		{
			if (_createdNameList.Contains (name)) 
			{
				return true;
			}
		}

		return false;
	}

	// ロードを待つコルーチン
	IEnumerator LoadWait(List<ResourceRequestSeData> req_list, UnityAction< int, int, AudioClip> action)
    {
        // ロード数
        int req_num = req_list.Count;
         // ロードが完了した数
        int done_num = 0;

        while (true)
        {
            for (int i = 0; i < req_num; ++i)
            {
                // The end flag keeps each finished request from firing the action again on later
                // frames.
                if (req_list[i].req.isDone == true && req_list[i].end == false)
                {
                    req_list[i].end = true;
                    ++done_num;

					action ( req_list[i].type, req_list[i].no, (AudioClip)req_list[i].req.asset );

                }
            }

            if (done_num < req_num)
            {
                yield return null;
            }
            else
            {
                break;
            }
        }

    }

	private void onEndLoadEe(bool isSuccess, DataLoaderMgr.EDataType type, string url, object loadingData, object cbParam)
	{
		// A failed load is dropped and the action is not called.
		if (isSuccess) {
			Dictionary<string, object> param = (Dictionary<string, object>)cbParam;

			bool isLocal = (bool)param ["isLocal"];
			UnityEngine.Events.UnityAction< int, int,AudioClip> action = param ["action"] as UnityEngine.Events.UnityAction<int, int, AudioClip>;

			int audio_type = (int)param ["audio_type"];
			int audio_no = (int)param ["no"];


			if (isLocal) {

				byte[] audioData = loadingData as byte[];

				Create (
					(string)param ["file_name"],
					audioData, 
					(MonoBehaviour)param ["mono"],
					action,
					audio_type,
					audio_no
				);
			} else {
				AudioClip clip = (AudioClip)loadingData;
				action (audio_type,
					audio_no,
					clip
				);
			}
		}
	}



	public void Create(
		string name,
		byte[] raw_data, 
		MonoBehaviour mono,
	    UnityEngine.Events.UnityAction<
	int,
	int, 
	UnityEngine.AudioClip> action, 
		int action_data0, 
		int action_data1
	)
	{
		//wavファイルの形式を見て、波形データ部の開始位置とデータ長を求める。
		DebugLogger.Log ("AudioClipMakeManage Create");
		if (_createList == null) 
		{
			_createList = new List<AudioClipMaker> ();
			_creatNameList = new List<string> ();
		}


		// The single _wavInfo is reused, so its fields are read right after Analyze, before
		// another call can overwrite them.
		_wavInfo.Analyze(raw_data);
		_createList.Add (
			new AudioClipMaker(
				name, raw_data,
	                _wavInfo.TrueWavBufIdx,
	                _wavInfo.BitPerSample,
	                _wavInfo.TrueSamples,
	                _wavInfo.Channels,
	                _wavInfo.Frequency,
	                false,
	                false,
					mono, action, action_data0, action_data1,
					this
			) 
		);
		_creatNameList.Add (name);
	}

	/// <summary>
	/// 作成終了. AudioClipMakerから呼ばれます
	/// </summary>
	public void endCreat(AudioClipMaker maker, string name)
	{
		if (_createdNameList == null) 
		{
			_createdNameList = new List<string> ();
		}

		// Recording the name here is what makes later Create calls skip it through isCreated.
		_createdNameList.Add (name);

		_createList.Remove (maker);
		_creatNameList.Remove (name);

		DebugLogger.Log ("audio criate \nname=" + name + "\ncnt = " + _createList.Count );
	}

	/// <summary>
	/// 未作成のクリップがあるか
	/// </summary>
	public bool isAllEndCreat()
	{
		// This also returns true when the raw-data Create was never called.
		if (_createList == null) 
		{
			return true;
		}

		if (_createList.Count == 0) 
		{
			return true;
		}

		return false;
	}

}
