/*
 * Encrypts and decrypts strings with Rijndael in CBC mode, using a 256-bit key, a 256-bit block
 * size, zero padding and Base64 text. The static Encrypt and Decrypt wrappers both go through
 * GetInstance. Before each call, GetInstance copies any non-empty CryptKey and CryptIv from the
 * UserData singleton into the shared static key and IV, so both directions use the same pair.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System;
using System.IO;

class AES
{
	public const string SECRET_KEY = "REPLACE_WITH_32_CHAR_SECRET_KEY_";
	public const string SECRET_IV  = "REPLACE_WITH_32_CHAR_SECRET_IV__";


	static AES _inst = null;
	//key
	private static string _secretKey = SECRET_KEY;
	//iv
	private static string _secretIV = SECRET_IV;

	/// <summary>
	/// Creates the instance lazily and refreshes the static key and IV on every call. An empty
	/// UserData value leaves the previous key in place, which may be the constant default or an
	/// earlier user value.
	/// </summary>
	public static AES GetInstance()
	{
		if(_inst == null)
		{
			_inst = new AES();
		}

		var userData = Singleton<UserData>.GetInstance();
		if(userData.CryptKey != "")
		{
			_secretKey = userData.CryptKey;
		}

		if(userData.CryptIv != "")
		{
			_secretIV = userData.CryptIv;
		}
		return _inst;
	}


	public static string Encrypt(string a_text)
	{
		// GetInstance runs before the arguments are read, so _secretKey and _secretIV already hold
		// the refreshed values.
		return GetInstance().EncryptRJ256(_secretKey, _secretIV, a_text);
	}

	public static string Decrypt(string a_text)
	{
		return GetInstance().DecryptRJ256(_secretKey, _secretIV, a_text);
	}

	public string EncryptRJ256(string prm_key, string prm_iv, string prm_text_to_encrypt)
	{
		var RijndaelCipher = new RijndaelManaged();
		RijndaelCipher.Padding = PaddingMode.Zeros;
		RijndaelCipher.Mode = CipherMode.CBC;

		// Setting is AES-256-CBC
		RijndaelCipher.KeySize = 256;
		RijndaelCipher.BlockSize = 256;

		// KeySize and BlockSize are both 256 bits, so the key and IV strings must each encode to
		// exactly 32 UTF-8 bytes or the setters throw.
		RijndaelCipher.Key = System.Text.Encoding.UTF8.GetBytes(prm_key);
		RijndaelCipher.IV = System.Text.Encoding.UTF8.GetBytes(prm_iv);

		var transform = RijndaelCipher.CreateEncryptor(RijndaelCipher.Key, RijndaelCipher.IV);

		var memStream = new MemoryStream();
		var cryptStream = new CryptoStream(memStream, transform, CryptoStreamMode.Write);
		byte[] encBytes = System.Text.Encoding.UTF8.GetBytes(prm_text_to_encrypt);
		cryptStream.Write(encBytes, 0, encBytes.Length);
		cryptStream.FlushFinalBlock();

		// 暗号化したものをbyte[]で取得
		byte[] cipherTextBytes = memStream.ToArray();

		// byteを文字列に戻す
		return Convert.ToBase64String(cipherTextBytes);
	}

	public string DecryptRJ256(string prm_key, string prm_iv, string prm_text_to_decrypt)
	{
		var RijndaelCipher = new RijndaelManaged();

		// 復号に必要な情報をセットする
		RijndaelCipher.Padding = PaddingMode.Zeros;
		RijndaelCipher.Mode = CipherMode.CBC;

		// Setting is AES-256-CBC
		RijndaelCipher.KeySize = 256;
		RijndaelCipher.BlockSize = 256;

		// Get the bytes of the string
		var passwordBytes = System.Text.Encoding.UTF8.GetBytes(prm_key);
		var initVectorBytes = System.Text.Encoding.UTF8.GetBytes(prm_iv);

		var transform = RijndaelCipher.CreateDecryptor(passwordBytes, initVectorBytes);

		var encBytes = Convert.FromBase64String(prm_text_to_decrypt);
		// With zero padding the plaintext is never longer than the ciphertext, so a buffer of the
		// cipher length is enough; its unused tail stays zero.
		byte[] tempDecBytes = new byte[encBytes.Length];

		var memStream = new MemoryStream(encBytes);
		var cryptStream = new CryptoStream(memStream, transform, CryptoStreamMode.Read);
		cryptStream.Read(tempDecBytes, 0, tempDecBytes.Length);

		// Trimming strips the zero padding, but it also strips any NUL characters the original
		// text ended with.
		return System.Text.Encoding.UTF8.GetString(tempDecBytes).TrimEnd('\0');
	}
}
