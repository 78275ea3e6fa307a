/*
 * Checks the helpers the game flows rest on, one rule per test: URLs built from the GAME_SERVER
 * variable and a domain/get reply, the reported time under an offset and a scale, number
 * formatting, and a WAV file parsed and turned into an audio clip. Tests that touch the engine or
 * the scripts' statics start from GameSession.ResetWorld, so state left by earlier tests does not
 * leak in.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

// Rules of the own infrastructure classes that the game flows rest on.
public class InfrastructureTests
{
	[Fact]
	public void UrlsAreBuiltFromTheStartSettingAndTheDomainGetReply()
	{
		// The variable is restored in the finally block, so a test that fails here does not leave
		// a changed server address for tests that run later.
		string saved = Environment.GetEnvironmentVariable("GAME_SERVER");
		try {
			Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:5123");
			Assert.Equal("http://127.0.0.1:5123/", Common.RequestBeginDomain(2));

			Common.SetDomainInfo(new DomainGetApi.DomainGetApiResponse {
				webDomain = "http://127.0.0.1:5123/", webFolder = "/api/",
				dataDomain = "http://127.0.0.1:5123", dataFolder = "",
			});
			// webDomain ends in a slash and webFolder starts with one, yet the expected URL has a
			// single slash between them.
			Assert.Equal("http://127.0.0.1:5123/api/", Common.RequestWebDomain);
			// dataDomain has no trailing slash and dataFolder is empty, but one slash still
			// separates the host from the path; the image URL gets ".png" appended, while the
			// NoExtension variants keep the name exactly as given.
			Assert.Equal("http://127.0.0.1:5123/common/button/btn_back.png", Common.GetDataImgServerURL("common/button/btn_back"));
			Assert.Equal("http://127.0.0.1:5123/load_image.csv", Common.GetDataImgServerNoExtensionURL("load_image.csv"));
			Assert.Equal("http://127.0.0.1:5123/load_sound/se/ui/001.wav", Common.GetDataSoundServerNoExtensionURL("load_sound/se/ui/001.wav"));
		} finally {
			Environment.SetEnvironmentVariable("GAME_SERVER", saved);
		}
	}

	[Fact]
	public void TheTimeOffsetAndScaleApplyToTheReportedTime()
	{
		GameSession.ResetWorld();
		TimeManager.SetBaseTime("2026-01-01 00:00:00");
		TimeManager.SetTimeOffset(60, 0, 0);
		Assert.Equal("2026-01-01 00:01:00", TimeManager.GetNowTime());

		// Scale 3 from 10 s before the base: those 10 s count three times.
		long baseUnix = new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds();
		// The start point is 10 s before the base and the scale is 3, so those 10 s become 30 s:
		// base − 10 + 30 gives base + 20, which is 00:00:20.
		TimeManager.SetTimeOffset(0, (int)(baseUnix - 10), 3);
		Assert.Equal("2026-01-01 00:00:20", TimeManager.GetNowTime());
	}

	[Fact]
	public void NumbersAreFormattedAsTheScreensShowThem()
	{
		Assert.Equal("1,234,567", Common.getValueCommaStr(1234567L));
		Assert.Equal("999", Common.getValueCommaStr(999));
		Assert.Equal("007", Common.fillZero(7, 3));
		Assert.Equal("0000012", Common.fillZero(12u, 7));
		Assert.Equal("5", Common.fillZero(5, 0));
		// Digit positions count from 1 at the right: in 10006, position 5 holds 1 and position 1
		// holds 6.
		Assert.Equal((byte)1, Common.getDigitValue(10006u, 5));
		Assert.Equal((byte)6, Common.getDigitValue(10006u, 1));
		Assert.Equal(1.5f, Common.ToRoundDown(45f / 30f, 2));
		// The value is truncated, not rounded: 1.239 becomes 1.23, not 1.24.
		Assert.Equal(1.23f, Common.ToRoundDown(1.239f, 2));
		long total = 1234567890L;
		// Clamp works through ref, so 1,234,567,890 is lowered in place to the upper bound
		// 999,999,999.
		Common.Clamp(ref total, 0, 999999999);
		Assert.Equal(999999999L, total);
	}

	[Fact]
	public void DownloadedWavBecomesAnAudioClip()
	{
		// 16-bit stereo 22050 Hz, a LIST chunk of odd size (padded) before the 3 sample frames
		var ms = new MemoryStream();
		var w = new BinaryWriter(ms);
		w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(0); w.Write(Encoding.ASCII.GetBytes("WAVE"));
		w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16);
		// PCM format 1, 2 channels, 22050 Hz, byte rate 22050 × 4, block align 4 (2 channels × 2
		// bytes) and 16 bits per sample.
		w.Write((short)1); w.Write((short)2); w.Write(22050); w.Write(22050 * 4); w.Write((short)4); w.Write((short)16);
		// The chunk declares 3 bytes but writes 4; the parser must skip the pad byte to find
		// "data".
		w.Write(Encoding.ASCII.GetBytes("LIST")); w.Write(3); w.Write(new byte[] { 1, 2, 3, 0 });
		// 12 bytes of data are 3 frames of 4 bytes each, which is why TrueSamples is 3.
		w.Write(Encoding.ASCII.GetBytes("data")); w.Write(12);
		for (int i = 0; i < 6; ++i) w.Write((short)(i * 1000));
		byte[] raw = ms.ToArray();

		var info = new WavFileInfo();
		info.Analyze(raw);
		Assert.Equal(2, info.Channels);
		Assert.Equal(22050, info.Frequency);
		Assert.Equal(16, info.BitPerSample);
		Assert.Equal(3, info.TrueSamples);
		// The samples are the last 12 bytes of the file, so TrueWavBufIdx is the offset just after
		// the padded LIST chunk and the data header.
		Assert.Equal(raw.Length - 12, info.TrueWavBufIdx);

		// Bytes without a RIFF header, such as an HTML error page saved in place of a sound, throw
		// FormatException.
		Assert.Throws<FormatException>(() => info.Analyze(Encoding.ASCII.GetBytes("<html>404</html>")));

		// the saved bytes become a clip of the same samples, handed over with the caller's data
		GameSession.ResetWorld();
		var host = new UnityEngine.GameObject("host").AddComponent<UnityEngine.MonoBehaviour>();
		UnityEngine.AudioClip made = null;
		int type = 0, no = 0;
		var maker = Singleton<AudioClipMakeManage>.GetInstance();
		maker.Create("se_ui_1", raw, host, (t, n, clip) => { type = t; no = n; made = clip; }, 5, 1);
		UnityEngine.EngineHost.Step(3);
		Assert.True(maker.isAllEndCreat());
		Assert.Equal((5, 1), (type, no));
		Assert.Equal((3, 2, 22050), (made.samples, made.channels, made.frequency));
		float[] samples = new float[6];
		made.GetData(samples, 0);
		// samples[5] is the right channel of the third frame, written as 5 × 1000; a 16-bit value
		// is divided by 32768 to give the float.
		Assert.Equal(5000 / 32768f, samples[5]);
	}
}
