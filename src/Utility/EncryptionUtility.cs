using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Eltatra.Utility
{
	/// <summary>
	/// Password hashing, and reversible encryption of the challenge answers and of the user tokens
	/// that reset and invitation links carry. The key is derived from the Key passphrase.
	/// </summary>
	public class EncryptionUtility
	{
		/// <summary>
		/// Passphrase of the reversible encryption; changing it makes stored answers and sent
		/// links unreadable.
		/// </summary>
		public string Key { get; set; }

		/// <summary>
		/// Lower-case hex SHA-256 of the UTF-8 text (64 characters), as stored for passwords.
		/// </summary>
		public string OneWayHash(string text)
		{
			using (var sha = SHA256.Create())
			{
				var sb = new StringBuilder(64);
				foreach (byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(text)))
					sb.Append(b.ToString("x2", CultureInfo.InvariantCulture));
				return sb.ToString();
			}
		}

		/// <summary>
		/// Triple-DES encryption of the UTF-8 text, as Base64.
		/// </summary>
		public string TripleDESEncrypt(string text)
		{
			return Convert.ToBase64String(Transform(Encoding.UTF8.GetBytes(text), true));
		}

		/// <summary>
		/// Reverses TripleDESEncrypt.
		/// </summary>
		public string TripleDESDecrypt(string cipherText)
		{
			return Encoding.UTF8.GetString(Transform(Convert.FromBase64String(cipherText), false));
		}

		/// <summary>
		/// A token for a link path that carries the user id: encrypted, in URL-safe Base64.
		/// </summary>
		public string EncryptTokenForUrl(int userId)
		{
			return TripleDESEncrypt(userId.ToString(CultureInfo.InvariantCulture)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		/// <summary>
		/// The user id a token of EncryptTokenForUrl carries; a token that was not made with this
		/// key throws.
		/// </summary>
		public int DecryptTokenFromUrl(string token)
		{
			string base64 = token.Replace('-', '+').Replace('_', '/');
			base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
			return int.Parse(TripleDESDecrypt(base64), NumberStyles.None, CultureInfo.InvariantCulture);
		}

		private byte[] Transform(byte[] input, bool encrypt)
		{
			byte[] hash;
			using (var sha = SHA256.Create())
			{
				hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Key));
			}
			byte[] key = new byte[24];
			byte[] iv = new byte[8];
			Array.Copy(hash, 0, key, 0, 24);
			Array.Copy(hash, 24, iv, 0, 8);

			using (var des = TripleDES.Create())
			using (var output = new MemoryStream())
			{
				ICryptoTransform transform = encrypt ? des.CreateEncryptor(key, iv) : des.CreateDecryptor(key, iv);
				using (var stream = new CryptoStream(output, transform, CryptoStreamMode.Write))
				{
					stream.Write(input, 0, input.Length);
				}
				return output.ToArray();
			}
		}
	}
}
