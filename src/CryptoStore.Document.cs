/*
 * Holds a report as plain text: a list of entries, each written as its name on one line followed
 * by one key=value line per item, in the order added.
 */
using System.Collections;
using System.IO;

namespace App.Security
{
	internal sealed partial class CryptoStore
	{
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
				// The third part is appended only when it is not empty, so a, b and an empty third
				// give a=b; nothing in keys or values is escaped.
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
				// Overwrites the file; the using block closes the writer after Write has flushed
				// it.
				using (StreamWriter writer = new StreamWriter(fileName))
				{
					this.Write(writer);
				}
			}
		}
	}
}
