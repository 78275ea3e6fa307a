/// <summary>
/// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320).
/// </summary>
public static class CRC32
{
	/// <summary>
	/// Computes the CRC-32 of a byte array, building the 256-entry lookup table on the first call
	/// and reusing it on later calls.
	/// </summary>
	private static uint[] _table = null;

	public static uint Compute(byte[] data)
	{
		if (_table == null) {
			_table = new uint[256];
			for (uint i = 0; i < 256; ++i) {
				uint c = i;
				for (int k = 0; k < 8; ++k) {
					c = ((c & 1) != 0) ? (0xEDB88320 ^ (c >> 1)) : (c >> 1);
				}
				_table[i] = c;
			}
		}
		uint crc = 0xFFFFFFFF;
		foreach (byte b in data) {
			crc = _table[(crc ^ b) & 0xFF] ^ (crc >> 8);
		}
		// The final inversion undoes the all-ones start, so an empty array gives 0.
		return crc ^ 0xFFFFFFFF;
	}
}
