using System;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// Encryption, the save slots' cipher and the package checksums.
///
/// Encrypt/Decrypt: AES (GCM) with a key derived from the password and the iteration count by
/// PBKDF2 (Rfc2898DeriveBytes, SHA-256) over a random salt. The output holds salt, nonce and tag in
/// front of the cipher text (the string form is Base64). A wrong password fails the tag check and
/// throws a CryptographicException; a string that is not Base64 throws a FormatException.
/// CRC16 (CRC-16/ARC: polynomial 0x8005 reflected, initial 0) and CRC32 (IEEE 802.3, as zip) are
/// given as upper-case hex of 4 and 8 characters.
/// </summary>
public static class Encryption
{
	private const int SALT = 16;
	private const int NONCE = 12;
	private const int TAG = 16;
	private const int KEY = 32;

	// Method: 键值派生
	private static byte[] DeriveKey(string password, byte[] salt, int iteration)
	{
		// The callers give small counts (1 to 9); anything below 1 is taken as 1.
		return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password ?? string.Empty), salt,
			Math.Max(1, iteration), HashAlgorithmName.SHA256, KEY);
	}

	public static byte[] Encrypt(byte[] data, string password, int iteration)
	{
		var __salt = RandomNumberGenerator.GetBytes(SALT);
		var __nonce = RandomNumberGenerator.GetBytes(NONCE);
		var __output = new byte[SALT + NONCE + TAG + data.Length];
		using (var __aes = new AesGcm(DeriveKey(password, __salt, iteration), TAG))
		{
			__aes.Encrypt(__nonce, data, new Span<byte>(__output, SALT + NONCE + TAG, data.Length),
				new Span<byte>(__output, SALT + NONCE, TAG));
		}
		Buffer.BlockCopy(__salt, 0, __output, 0, SALT);
		Buffer.BlockCopy(__nonce, 0, __output, SALT, NONCE);
		return __output;
	}

	public static byte[] Decrypt(byte[] data, string password, int iteration)
	{
		if (data == null || data.Length < SALT + NONCE + TAG)
		{
			throw new CryptographicException("Encryption: data too short");
		}
		var __salt = new byte[SALT];
		Buffer.BlockCopy(data, 0, __salt, 0, SALT);
		var __output = new byte[data.Length - SALT - NONCE - TAG];
		using (var __aes = new AesGcm(DeriveKey(password, __salt, iteration), TAG))
		{
			// A wrong password (or altered data) throws AuthenticationTagMismatchException, a
			// CryptographicException.
			__aes.Decrypt(new ReadOnlySpan<byte>(data, SALT, NONCE),
				new ReadOnlySpan<byte>(data, SALT + NONCE + TAG, __output.Length),
				new ReadOnlySpan<byte>(data, SALT + NONCE, TAG), __output);
		}
		return __output;
	}

	public static string Encrypt(string text, string password, int iteration)
	{
		return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(text), password, iteration));
	}

	public static string Decrypt(string text, string password, int iteration)
	{
		return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(text), password, iteration));
	}

	// CRC tables
	private static ushort[] s_Crc16;
	private static uint[] s_Crc32;

	public static string CRC16(byte[] bin)
	{
		return CRC16(bin, 0, bin.Length);
	}

	public static string CRC16(byte[] bin, int offset, int length)
	{
		if (s_Crc16 == null)
		{
			var __table = new ushort[256];
			for (int i = 0; i < 256; ++i)
			{
				ushort __c = (ushort)i;
				for (int k = 0; k < 8; ++k) __c = (ushort)(((__c & 1) != 0) ? ((__c >> 1) ^ 0xA001) : (__c >> 1));
				__table[i] = __c;
			}
			s_Crc16 = __table;
		}
		ushort __crc = 0;
		for (int i = offset; i < offset + length; ++i)
		{
			__crc = (ushort)((__crc >> 8) ^ s_Crc16[(__crc ^ bin[i]) & 0xFF]);
		}
		return __crc.ToString("X4");
	}

	public static string CRC32(byte[] bin)
	{
		return CRC32(bin, 0, bin.Length);
	}

	public static string CRC32(byte[] bin, int offset, int length)
	{
		if (s_Crc32 == null)
		{
			var __table = new uint[256];
			for (uint i = 0; i < 256; ++i)
			{
				uint __c = i;
				for (int k = 0; k < 8; ++k) __c = ((__c & 1) != 0) ? ((__c >> 1) ^ 0xEDB88320u) : (__c >> 1);
				__table[i] = __c;
			}
			s_Crc32 = __table;
		}
		uint __crc = 0xFFFFFFFFu;
		for (int i = offset; i < offset + length; ++i)
		{
			__crc = (__crc >> 8) ^ s_Crc32[(__crc ^ bin[i]) & 0xFF];
		}
		return (__crc ^ 0xFFFFFFFFu).ToString("X8");
	}

	// Method: 密码显示 (each character shown as the mask; null stays null)
	public static string ReplacePassword(string text, string mask)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		var __result = new StringBuilder(text.Length * (mask ?? string.Empty).Length);
		for (int i = 0; i < text.Length; ++i)
		{
			__result.Append(mask);
		}
		return __result.ToString();
	}
}
