/*
 * xUnit tests that drive CryptoStore through its public methods and check each result against
 * known values. A module initializer writes one WMI data file and points WMI_DATA_FILE at it
 * before any test runs. Two helpers turn encrypted bytes or a document back into text for the
 * checks.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using App.Security;
using Xunit;

namespace App.Security.Tests
{
	public class CryptoStoreTests
	{
		// The getters cache per process, so one WMI data file serves every test; it is written
		// before any test runs. Its first instances are the ones the getters must skip.
		[ModuleInitializer]
		internal static void WriteWmiData()
		{
			string fileName = Path.GetTempFileName();
			File.WriteAllText(fileName, string.Join("\n",
				"S60588\tS60624=Contoso\tS60652=Desktop-9",
				"S60708\tS60624=MB-1",
				"S60708\tS61450=CPU-1\tS60624=MB-2\tS61150=DISK-1",
				"S60756\tS60624=Contoso\tS39256=Board-X\tS60812=",
				"S60756\tS60624=Contoso\tS39256=Board-Y\tS60812=BSN-2",
				"S61034\tS61096=1\tS60982=S61012",
				"S61034\tS61096=2\tS60982=Ethernet",
				"S61178\tS61248=1\tS61150=00:00:00:00:00:01",
				"S61178\tS61248=2\tS61150=00:00:00:00:00:02",
				"S61292\tS61150=BIOS-1",
				"S61334\tS61404=False\tS61426=cpu-idle",
				"S61334\tS61404=True\tS61426=cpu-S10682-42"));
			Environment.SetEnvironmentVariable("WMI_DATA_FILE", fileName);
		}

		/// <summary>
		/// Decrypts with the class key on the layer the flag picks and reads the result as UTF-8.
		/// </summary>
		private static string Open(byte[] data, bool innerLayer)
		{
			return Encoding.UTF8.GetString(new CryptoStore().DecryptStream(new MemoryStream(data), innerLayer));
		}

		private static string Text(CryptoStore.HardwareEntryList list)
		{
			MemoryStream stream = new MemoryStream();
			// The writer is not closed, but Write flushes, so the stream already holds the text.
			list.Write(new StreamWriter(stream));
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		[Fact]
		public void FingerprintDecodesToTheHardwareIdsInFixedOrder()
		{
			string digits = new CryptoStore().ToDigitString();
			// The last expected part depends on whether /etc/machine-id exists, so the test holds
			// on machines with and without it. The second check shows the digits stay the same
			// between instances.
			string[] parts = CryptoStore.DecodeDigitsToString(digits).Split("S94");
			string machineId = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
			Assert.Equal(new[] { "CPU-1", "MB-1", "DISK-1", "00:00:00:00:00:02", "BSN-2", "BIOS-1", "cpu--42", machineId.Length > 0 ? machineId : "CPU--42" }, parts);
			Assert.Equal(digits, new CryptoStore().ToDigitString());
		}

		[Fact]
		public void HardwareInfoKeepsFirstInstanceOfEachClassAndDropsAClassMissingAProperty()
		{
			// The expected text is two entries in this order, each a name line followed by its
			// key=value lines.
			Assert.Equal("S60742\nS60624=MB-1\nS60790\nS60624=Contoso\nS39256=Board-X\nS60812=\n", Text(CryptoStore.CollectHardwareInfo()));
		}

		[Fact]
		public void DateCodeRoundTripsAndRejectsAChunkAbove255()
		{
			// The 14:00 time is dropped, so decoding gives midnight; putting 256 in place of the
			// first three-digit chunk overflows a byte.
			string code = CryptoStore.EncodeDate(new DateTime(2005, 3, 9, 14, 0, 0));
			Assert.Matches("^([0-9]{3})+$", code);
			Assert.Equal(new DateTime(2005, 3, 9), CryptoStore.DecodeDate(code));
			Assert.Throws<OverflowException>(() => CryptoStore.DecodeDate("256" + code.Substring(3)));
		}

		[Fact]
		public void DigitCodesKeepThreeDigitsPerByteAndRoundTrip()
		{
			// Bytes 7, 255 and 0 give 007, 255 and 000.
			Assert.Equal("007255000", CryptoStore.BytesToDigits(new byte[] { 7, 255, 0 }));
			string code = CryptoStore.EncodeStringToDigits("Grüße 42");
			Assert.Equal(CryptoStore.EncodeBytes(Encoding.Latin1.GetBytes("Grüße 42")), code);
			Assert.Equal("Grüße 42", CryptoStore.DecodeDigitsToString(code));
			// U+0100 does not fit in one byte, so encoding it throws.
			Assert.Throws<OverflowException>(() => CryptoStore.EncodeStringToDigits("\u0100"));
		}

		[Fact]
		public void Base64CipherRoundTripsUnderItsKeyOnly()
		{
			byte[] pass = Encoding.UTF8.GetBytes("pass");
			string base64 = CryptoStore.EncryptToBase64("Grüße 42", pass);
			Assert.Equal("Grüße 42", CryptoStore.DecryptFromBase64(base64, pass));
			// ThrowsAny also accepts exception types derived from CryptographicException.
			Assert.ThrowsAny<CryptographicException>(() => CryptoStore.DecryptFromBase64(base64, Encoding.UTF8.GetBytes("other")));
			// This equality needs EncryptToBase64 to give the same text on each call with the same
			// pass.
			Assert.Equal(CryptoStore.HashStringToBase64(base64), CryptoStore.EncryptString("Grüße 42", pass));
		}

		[Fact]
		public void ClassKeyIsTheLiteralAndTheFlagPicksTheLayer()
		{
			MemoryStream stream = new MemoryStream(new byte[] { 1, 2, 3 });
			// Position 3 is the end of the stream; the round trip still works because Transform
			// reads from position zero.
			stream.Position = 3L;
			CryptoStore store = new CryptoStore();
			byte[] inner = store.EncryptStream(stream, true);
			Assert.Equal(inner, store.EncryptStreamWithKey(stream, Encoding.UTF8.GetBytes(CryptoStore.ColorFormatter.GetLiteral()), true));
			// The same key and content under the other flag give different bytes.
			Assert.NotEqual(inner, store.EncryptStream(stream, false));
			Assert.Equal(new byte[] { 1, 2, 3 }, store.DecryptStream(new MemoryStream(inner), true));
		}

		[Fact]
		public void SettingsBytesHoldTheDocumentAndTheEntriesTheirFlagsAskFor()
		{
			CryptoStore.ClientSettings settings = new CryptoStore.ClientSettings();
			settings.CreatedDate = new DateTime(2024, 5, 7);
			settings.Comment = "note";
			settings.ExtraValues["k"] = "v";
			CryptoStore.HardwareEntryList document = settings.BuildDocument();
			Assert.Equal(Text(document), Open(CryptoStore.ClientSettings.SerializeDocument(document), true));
			string plain = Open(settings.ToBytes(), true);
			Assert.Contains("S69822=20240507\n", plain);
			Assert.Contains("S71738=note\n", plain);
			// One extra pair k and v shows as key, delimiter, value, delimiter.
			Assert.Contains("S68820=kS62276vS62276\n", plain);
			string compressed = Open(settings.ToBytesCompressed(), true);
			// ToBytesCompressed asks for neither the fingerprint nor the hardware entries, so
			// neither name appears.
			Assert.DoesNotContain("ToDigitString", compressed);
			Assert.DoesNotContain("S60790", compressed);
			Assert.Contains("ToDigitString=" + new CryptoStore().ToDigitString() + "\n", Open(settings.ToBytesSigned(), true));
			Assert.Contains("S60790\n", Open(settings.ToBytesFull(), true));
		}

		[Fact]
		public void SavedFilesHoldTheirLayersAndRelativePaths()
		{
			string folder = Directory.CreateTempSubdirectory().FullName;
			string file = Path.Combine(folder, "settings.cfg");
			string data = Path.Combine(folder, "Data", "store.db");
			CryptoStore.ClientSettings settings = new CryptoStore.ClientSettings();
			settings.DataPath = data;
			settings.OutputPath = "/elsewhere/out.txt";
			// With Salt null, Encrypt throws before the file is opened.
			Assert.Throws<ArgumentNullException>(() => settings.SaveEncrypted(file));
			settings.Salt = new byte[] { 9, 8 };
			settings.SaveEncrypted(file);
			string outer = Open(File.ReadAllBytes(file), false);
			Assert.StartsWith("S71906\nS71954=", outer);
			Assert.EndsWith("\nS71984=CQg=\n", outer);
			// The second line of the outer text is the Base64 entry, and Substring(7) skips its
			// seven-character key and equals sign.
			Assert.Contains("S71738=\n", Open(Convert.FromBase64String(outer.Split('\n')[1].Substring(7)), true));
			settings.SaveToFile(file);
			Assert.Contains("DataPath=" + data + "\n", Open(File.ReadAllBytes(file), true));
			settings.SaveWithRelativePaths(file, true);
			// DataPath lies below the settings file's folder, so it is saved relative to it.
			Assert.Contains("DataPath=" + Path.Combine("Data", "store.db") + "\n", Open(File.ReadAllBytes(file), true));
			settings.SaveWithRelativePaths(file, false);
			string text = File.ReadAllText(file);
			Assert.Contains("DataPath=" + Path.Combine("Data", "store.db") + "\n", text);
			Assert.Contains("OutputPath=/elsewhere/out.txt\n", text);
			// The absolute path is back in the field after the save.
			Assert.Equal(data, settings.DataPath);
			// No Data folder exists, so opening the file throws, and DataPath is still restored.
			Assert.Throws<DirectoryNotFoundException>(() => settings.SaveWithRelativePaths(Path.Combine(folder, "Data", "x.cfg"), true));
			Assert.Equal(data, settings.DataPath);
			// An upper-cased base still matches, because GetRelativePath compares in upper case.
			Assert.Equal(Path.Combine("Data", "store.db"), settings.GetRelativePath(file.ToUpper(), data));
			Assert.Equal(data, settings.ResolvePath(file, Path.Combine("Data", "store.db")));
			Assert.Equal("<Data>", settings.ResolvePath(file, "<Data>"));
			Assert.Equal("/elsewhere", settings.ResolvePath(file, "/elsewhere"));
			Directory.Delete(folder, true);
		}
	}
}
