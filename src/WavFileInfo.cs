using System;
using System.Text;

/// <summary>
/// Reads the header of a RIFF/WAVE (PCM) file: format and where the samples are.
/// </summary>
public class WavFileInfo
{
	/// <summary>Offset of the first sample byte (start of the data chunk's contents).</summary>
	public int TrueWavBufIdx { get; private set; }
	public int BitPerSample { get; private set; }
	/// <summary>Samples per channel held in the data chunk.</summary>
	public int TrueSamples { get; private set; }
	public int Channels { get; private set; }
	public int Frequency { get; private set; }

	/// <summary>
	/// Walks the chunks after the RIFF header; "fmt " gives the format, "data" the samples.
	/// Throws FormatException when the bytes are not a WAVE file with both chunks.
	/// </summary>
	public void Analyze(byte[] raw)
	{
		if (raw == null || raw.Length < 12 || chunkId(raw, 0) != "RIFF" || chunkId(raw, 8) != "WAVE") {
			throw new FormatException("not a RIFF/WAVE file");
		}
		bool hasFormat = false;
		int idx = 12;
		while (idx + 8 <= raw.Length) {
			string id = chunkId(raw, idx);
			int size = BitConverter.ToInt32(raw, idx + 4);
			int body = idx + 8;
			if (id == "fmt ") {
				Channels = BitConverter.ToInt16(raw, body + 2);
				Frequency = BitConverter.ToInt32(raw, body + 4);
				BitPerSample = BitConverter.ToInt16(raw, body + 14);
				hasFormat = true;
			} else if (id == "data" && hasFormat) {
				TrueWavBufIdx = body;
				int length = Math.Min(size, raw.Length - body);
				TrueSamples = length / (Channels * (BitPerSample / 8));
				return;
			}
			// chunks are padded to an even length
			idx = body + size + (size & 1);
		}
		throw new FormatException("WAVE file without fmt/data chunk");
	}

	private static string chunkId(byte[] raw, int idx)
	{
		return Encoding.ASCII.GetString(raw, idx, 4);
	}
}
