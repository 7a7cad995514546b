/*
 * Runs each CryptoStore job in turn and prints what it returns, using three command-line
 * arguments: the text, a date read with the invariant culture, and a pass taken as UTF-8 bytes.
 * One settings object is filled from those values and reused for the byte, document and file
 * steps. The settings file goes into a fresh temporary folder, which is deleted at the end.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using App.Security;

namespace Example
{
	// The start: runs each job of CryptoStore once on the text, date and pass given on the
	// command line and on the WMI data file named by WMI_DATA_FILE, and prints each result.
	internal static class Program
	{
		private static void Main(string[] args)
		{
			// Fewer than three arguments throw IndexOutOfRangeException here or on the next two
			// lines, before any folder is made.
			string text = args[0];
			DateTime date = DateTime.Parse(args[1], CultureInfo.InvariantCulture);
			byte[] pass = Encoding.UTF8.GetBytes(args[2]);
			string folder = Directory.CreateTempSubdirectory().FullName;

			string fingerprint = new CryptoStore().ToDigitString();
			Console.WriteLine("1 fingerprint: " + fingerprint + "\n  decoded: " + CryptoStore.DecodeDigitsToString(fingerprint));

			Console.WriteLine("2 hardware entries:");
			// HardwareEntryList.Write flushes the writer, so the entries reach standard output
			// before the next Console line.
			CryptoStore.CollectHardwareInfo().Write(new StreamWriter(Console.OpenStandardOutput()));

			string dateCode = CryptoStore.EncodeDate(date);
			Console.WriteLine("3 date code: " + dateCode + " -> " + CryptoStore.DecodeDate(dateCode).ToString("yyyy-MM-dd"));

			string digits = CryptoStore.EncodeStringToDigits(text);
			Console.WriteLine("4 digits: " + CryptoStore.BytesToDigits(Encoding.Latin1.GetBytes(text)) + "\n  encoded bytes: " + CryptoStore.EncodeBytes(Encoding.Latin1.GetBytes(text)));
			Console.WriteLine("  text code: " + digits + " -> " + CryptoStore.DecodeDigitsToString(digits));

			string base64 = CryptoStore.EncryptToBase64(text, pass);
			Console.WriteLine("5 base64: " + base64 + " -> " + CryptoStore.DecryptFromBase64(base64, pass) + "\n  hashed: " + CryptoStore.EncryptString(text, pass));

			CryptoStore.ClientSettings settings = new CryptoStore.ClientSettings();
			settings.CreatedDate = date;
			settings.Comment = text;
			settings.Salt = pass;
			settings.DataPath = Path.Combine(folder, "data", "store.db");
			Console.WriteLine("6 bytes: ToBytes " + settings.ToBytes().Length + ", compressed " + settings.ToBytesCompressed().Length + ", signed " + settings.ToBytesSigned().Length
				+ ", serialized document " + CryptoStore.ClientSettings.SerializeDocument(settings.BuildDocument()).Length + "; full document:");
			// ToBytesFull is encrypted on the inner layer, so it is opened with DecryptStream and
			// the flag true.
			Console.WriteLine(Encoding.UTF8.GetString(new CryptoStore().DecryptStream(new MemoryStream(settings.ToBytesFull()), true)));

			string file = Path.Combine(folder, "settings.cfg");
			// The same file is overwritten three times: first with two encrypted layers, then with
			// one layer, then as plain text with relative paths.
			settings.SaveEncrypted(file);
			Console.WriteLine("7 saved encrypted: " + new FileInfo(file).Length + " bytes");
			settings.SaveToFile(file);
			Console.WriteLine("  saved: " + new FileInfo(file).Length + " bytes");
			settings.SaveWithRelativePaths(file, false);
			Console.WriteLine("  saved with relative paths:\n" + File.ReadAllText(file) + "  DataPath after: " + settings.DataPath);
			Console.WriteLine("  relative: " + settings.GetRelativePath(file, settings.DataPath) + ", resolved: " + settings.ResolvePath(file, "data/store.db"));

			Console.WriteLine("8 literal: " + CryptoStore.ColorFormatter.GetLiteral());
			Directory.Delete(folder, true);
		}
	}
}
