using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The cipher of the client-server protocol: AES-256-CBC, key = SHA-256 of the key string, a
/// random IV put before the cipher text, the whole as Base64. Kept free of engine types so that
/// the server stand-in can use the same file.
/// </summary>
public static class Crypto
{
	// The development key, used when the setting GAME_CIPHER_KEY is not given.
	public const string DEV_KEY = "dev-cipher-key-change-me";

	/// <summary>The key string from the setting GAME_CIPHER_KEY, or the development key.</summary>
	public static string SettingKey()
	{
		string key = Environment.GetEnvironmentVariable("GAME_CIPHER_KEY");
		return string.IsNullOrEmpty(key) ? DEV_KEY : key;
	}

	static byte[] KeyBytes(string key)
	{
		using (SHA256 sha = SHA256.Create())
			return sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? string.Empty));
	}

	public static string Encrypt(string plainText, string key)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = KeyBytes(key);
			aes.GenerateIV();
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			byte[] plain = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
			byte[] cipher;
			using (ICryptoTransform enc = aes.CreateEncryptor())
				cipher = enc.TransformFinalBlock(plain, 0, plain.Length);
			byte[] all = new byte[aes.IV.Length + cipher.Length];
			Buffer.BlockCopy(aes.IV, 0, all, 0, aes.IV.Length);
			Buffer.BlockCopy(cipher, 0, all, aes.IV.Length, cipher.Length);
			return Convert.ToBase64String(all);
		}
	}

	/// <summary>Reverses Encrypt. Text that is not a cipher text of this key gives string.Empty.</summary>
	public static string Decrypt(string cipherText, string key)
	{
		try
		{
			byte[] all = Convert.FromBase64String(cipherText.Trim());
			using (Aes aes = Aes.Create())
			{
				int ivLength = aes.BlockSize / 8;
				if (all.Length <= ivLength)
					return string.Empty;
				byte[] iv = new byte[ivLength];
				Buffer.BlockCopy(all, 0, iv, 0, ivLength);
				aes.Key = KeyBytes(key);
				aes.IV = iv;
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.PKCS7;
				using (ICryptoTransform dec = aes.CreateDecryptor())
				{
					byte[] plain = dec.TransformFinalBlock(all, ivLength, all.Length - ivLength);
					return Encoding.UTF8.GetString(plain);
				}
			}
		}
		catch (Exception)
		{
			return string.Empty;
		}
	}
}
