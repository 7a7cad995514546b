using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace App.Security
{
	internal sealed partial class CryptoStore
	{
		public byte[] EncryptStream(Stream stream, bool innerLayer)
		{
			return CryptoStore.Transform(stream, Encoding.UTF8.GetBytes(ColorFormatter.GetLiteral()), innerLayer, true);
		}

		public byte[] DecryptStream(Stream stream, bool innerLayer)
		{
			return CryptoStore.Transform(stream, Encoding.UTF8.GetBytes(ColorFormatter.GetLiteral()), innerLayer, false);
		}

		public byte[] EncryptStreamWithKey(Stream stream, byte[] pass, bool innerLayer)
		{
			return CryptoStore.Transform(stream, pass, innerLayer, true);
		}

		public byte[] DecryptStreamWithKey(Stream stream, byte[] pass, bool innerLayer)
		{
			return CryptoStore.Transform(stream, pass, innerLayer, false);
		}

		// AES over the whole content of the stream, wherever its position stands. Key and IV are
		// derived from the secret; the flag picks one of two layers (inner true, outer false), so
		// the two layers of a saved file are under different keys.
		private static byte[] Transform(Stream stream, byte[] secret, bool innerLayer, bool encrypt)
		{
			MemoryStream content = new MemoryStream();
			stream.Position = 0L;
			stream.CopyTo(content);
			byte[] material = Rfc2898DeriveBytes.Pbkdf2(secret, BitConverter.GetBytes(innerLayer), 1000, HashAlgorithmName.SHA256, 48);
			using (Aes aes = Aes.Create())
			{
				aes.Key = material[..32];
				return encrypt ? aes.EncryptCbc(content.ToArray(), material[32..]) : aes.DecryptCbc(content.ToArray(), material[32..]);
			}
		}

		public static string HashStringToBase64(string text)
		{
			return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(text)));
		}

		internal sealed class Encryptor
		{
			private readonly byte[] key = RandomNumberGenerator.GetBytes(32);

			public byte[] GetKey()
			{
				return this.key;
			}
		}
	}
}
