using UnityEngine;
using System.Collections;
using UnityEngine.Events;

/// <summary>
/// Turns the PCM samples of WAV bytes into an AudioClip, a slice per frame on the given
/// MonoBehaviour, then hands the clip to action and tells the owner it has finished.
/// </summary>
public class AudioClipMaker
{
	// samples converted per frame
	private const int SAMPLES_PER_FRAME = 16384;

	private string _name;
	private byte[] _raw;
	private int _dataStartIdx;
	private int _bytePerSample;
	private int _samples;
	private int _channels;
	private int _frequency;
	private bool _stream;
	private MonoBehaviour _mono;
	private UnityAction<int, int, AudioClip> _action;
	private int _actionData0;
	private int _actionData1;
	private AudioClipMakeManage _owner;
	private Coroutine _coroutine;

	public AudioClipMaker(string name, byte[] raw, int dataStartIdx, int bitPerSample, int samples, int channels, int frequency,
		bool is3D, bool stream, MonoBehaviour mono, UnityAction<int, int, AudioClip> action, int actionData0, int actionData1,
		AudioClipMakeManage owner)
	{
		_name = name;
		_raw = raw;
		_dataStartIdx = dataStartIdx;
		_bytePerSample = bitPerSample / 8;
		_samples = samples;
		_channels = channels;
		_frequency = frequency;
		_stream = stream;
		_mono = mono;
		_action = action;
		_actionData0 = actionData0;
		_actionData1 = actionData1;
		_owner = owner;
		_coroutine = _mono.StartCoroutine(make());
	}

	/// <summary>
	/// Stops the conversion; no clip is made.
	/// </summary>
	public void stop()
	{
		if (_coroutine != null) {
			_mono.StopCoroutine(_coroutine);
			_coroutine = null;
		}
	}

	private IEnumerator make()
	{
		// starts next frame, so the owner has listed this maker before it ends
		yield return null;

		int total = _samples * _channels;
		float[] data = new float[total];
		for (int i = 0; i < total; ++i) {
			data[i] = toFloat(_dataStartIdx + i * _bytePerSample);
			if ((i + 1) % SAMPLES_PER_FRAME == 0) {
				yield return null;
			}
		}
		AudioClip clip = AudioClip.Create(_name, _samples, _channels, _frequency, _stream);
		clip.SetData(data, 0);
		_coroutine = null;
		_action(_actionData0, _actionData1, clip);
		_owner.endCreat(this, _name);
	}

	/// <summary>
	/// One sample as -1..1: 8 bit is unsigned, wider samples are signed little-endian.
	/// </summary>
	private float toFloat(int idx)
	{
		if (_bytePerSample == 1) {
			return (_raw[idx] - 128) / 128f;
		}
		int value = 0;
		for (int b = 0; b < _bytePerSample; ++b) {
			value |= _raw[idx + b] << (8 * b);
		}
		int shift = 32 - 8 * _bytePerSample;
		value = (value << shift) >> shift;
		return value / (float)(1L << (8 * _bytePerSample - 1));
	}
}
