using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Common;

namespace App.Security
{
	internal sealed partial class CryptoStore
	{
		private static string cachedTextAlpha, cachedTextBeta, cachedTextGamma, cachedTextDelta, macAddressCache, boardSerialCache, biosSerialCache,
			processorIdCache, systemUuidCache, combinedIdCache, fullCombinedIdCache, cpuIdCache, motherboardIdCache, diskIdCache;

		private static bool cachedFlagAlpha, cachedFlagBeta, cachedFlagGamma, cachedFlagDelta, macAddressLoaded, boardSerialLoaded, biosSerialLoaded,
			processorIdLoaded, systemUuidLoaded, combinedIdLoaded, fullCombinedIdLoaded, cpuIdLoaded, motherboardIdLoaded, diskIdLoaded;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] GetEncryptedHardwareIds()
		{
			// The fixed order of the parts is part of the fingerprint; DecodeDigitsToString of
			// ToDigitString gives this joined text back.
			string text = string.Join(StringTable.KX0HrYNeb(94), new string[]
			{
				CryptoStore.GetFullCombinedId(), CryptoStore.GetMacAddress(), CryptoStore.GetBoardSerial(), CryptoStore.GetBiosSerial(), CryptoStore.GetProcessorId(), CryptoStore.GetSystemUuid()
			});
			byte[] array = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				array[i] = Convert.ToByte(text[i]);
			}
			return this.EncryptStream(new MemoryStream(array), true);
		}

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

		internal static class PrimaryIdProvider
		{
			// The operating system's own id of the machine; empty text where it has none.
			internal static string GetPrimaryId()
			{
				return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
			}
		}

		internal sealed class HardwareEntry
		{
			private readonly string name;

			private readonly ArrayList items = new ArrayList();

			public HardwareEntry(string name)
			{
				this.name = name;
			}

			public void AddValue(string key, string value, string third)
			{
				this.items.Add(key + "=" + value + (string.IsNullOrEmpty(third) ? "" : "=" + third));
			}

			internal void Write(StreamWriter writer)
			{
				writer.WriteLine(this.name);
				foreach (string item in this.items)
				{
					writer.WriteLine(item);
				}
			}
		}

		internal sealed class HardwareEntryCollection : ArrayList
		{
			public void AddEntry(HardwareEntry entry)
			{
				this.Add(entry);
			}
		}

		internal sealed class HardwareEntryList
		{
			private readonly HardwareEntryCollection entries = new HardwareEntryCollection();

			public HardwareEntryCollection GetEntries()
			{
				return this.entries;
			}

			// Writes the document as text and flushes, since callers read the underlying stream next.
			public void Write(StreamWriter writer)
			{
				foreach (HardwareEntry entry in this.entries)
				{
					entry.Write(writer);
				}
				writer.Flush();
			}

			public void Save(string fileName)
			{
				using (StreamWriter writer = new StreamWriter(fileName))
				{
					this.Write(writer);
				}
			}
		}

		internal sealed class Encryptor
		{
			private readonly byte[] key = RandomNumberGenerator.GetBytes(32);

			public byte[] GetKey()
			{
				return this.key;
			}
		}

		internal sealed partial class ClientSettings
		{
			public bool IsCompact, IsDirty, IsEnabled, IsLocked2, IsHidden, IsReadOnly2, fAPOxWwhod, HasChecksum, IsCompressed, IsEncrypted;

			public int LogLevel, Priority, MajorVersion, MinorVersion;

			public DateTime CreatedDate;

			public string Comment = "";

			public byte[] Payload, Salt;

			public CryptoStore.HardwareEntryList Document = new CryptoStore.HardwareEntryList();

			public IDictionary ExtraValues = new Hashtable();

			public string ClientVersion = "", HostName = "", OutputPath = "", ConfigPath = "", DataPath = "", RootPath = "";

			public Encryptor EncodedKey = new Encryptor();

			// The settings document, with the paths that SaveWithRelativePaths makes relative, this
			// machine's fingerprint when signed, and its hardware entries when full.
			public CryptoStore.HardwareEntryList BuildReport(bool signed, bool full)
			{
				CryptoStore.HardwareEntryList list = BuildDocument();
				CryptoStore.HardwareEntry paths = new CryptoStore.HardwareEntry(nameof(RootPath));
				paths.AddValue(nameof(ClientVersion), ClientVersion, "");
				paths.AddValue(nameof(HostName), HostName, "");
				paths.AddValue(nameof(OutputPath), OutputPath, "");
				paths.AddValue(nameof(ConfigPath), ConfigPath, "");
				paths.AddValue(nameof(DataPath), DataPath, "");
				paths.AddValue(nameof(RootPath), RootPath, "");
				list.GetEntries().AddEntry(paths);
				if (signed)
				{
					CryptoStore.HardwareEntry signature = new CryptoStore.HardwareEntry(nameof(CryptoStore.ToDigitString));
					signature.AddValue(nameof(CryptoStore.ToDigitString), new CryptoStore().ToDigitString(), "");
					list.GetEntries().AddEntry(signature);
				}
				if (full)
				{
					foreach (CryptoStore.HardwareEntry entry in CryptoStore.CollectHardwareInfo().GetEntries())
					{
						list.GetEntries().AddEntry(entry);
					}
				}
				return list;
			}
		}
	}
}
