/*
 * Builds a machine fingerprint from System.Management (WMI) queries and converts byte data to and
 * from digit strings through this class's stream encryption methods. Each hardware getter reads a
 * management class and property, both named through StringTable.KX0HrYNeb, and stores the text in
 * a static cache string with a matching loaded flag, so each lookup is attempted once per process.
 * GetEncryptedHardwareIds joins the cached parts in a fixed order, turns each character into one
 * byte and passes the bytes to EncryptStream, and ToDigitString formats the result as digits. The
 * static helpers rewind a MemoryStream and hand it to a new CryptoStore's EncryptStream,
 * DecryptStream or their keyed variants, using either three-character digit groups or Base64 as
 * the text form. CollectHardwareInfo separately gathers a few properties into a HardwareEntryList.
 * Most lookups swallow exceptions and fall back to empty text.
 */
using System;
using System.Collections;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Common;

namespace App.Security
{
	internal sealed partial class CryptoStore
	{
		/// <summary>
		/// Starts the cache strings as "" rather than null, so a getter, a concatenation or an `==
		/// string.Empty` test sees empty text before any lookup has run.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static CryptoStore()
		{
			CryptoStore.cachedTextAlpha = "";
			CryptoStore.cachedFlagAlpha = false;
			CryptoStore.cachedTextBeta = "";
			CryptoStore.cachedFlagBeta = false;
			CryptoStore.cachedTextGamma = "";
			CryptoStore.cachedFlagGamma = false;
			CryptoStore.cachedTextDelta = "";
			CryptoStore.cachedFlagDelta = false;
			CryptoStore.macAddressCache = "";
			CryptoStore.macAddressLoaded = false;
			CryptoStore.boardSerialCache = "";
			CryptoStore.boardSerialLoaded = false;
			CryptoStore.biosSerialCache = "";
			CryptoStore.biosSerialLoaded = false;
			CryptoStore.processorIdCache = "";
			CryptoStore.processorIdLoaded = false;
			CryptoStore.systemUuidCache = "";
			CryptoStore.systemUuidLoaded = false;
			CryptoStore.combinedIdCache = "";
			CryptoStore.combinedIdLoaded = false;
			CryptoStore.fullCombinedIdCache = "";
			CryptoStore.fullCombinedIdLoaded = false;
			CryptoStore.cpuIdCache = "";
			CryptoStore.cpuIdLoaded = false;
			CryptoStore.motherboardIdCache = "";
			CryptoStore.motherboardIdLoaded = false;
			CryptoStore.diskIdCache = "";
			CryptoStore.diskIdLoaded = false;
		}

		/// <summary>
		/// For the mac address through disk id lookups, each cache string pairs with a Loaded flag
		/// below; a getter queries only while its flag is false, and afterwards returns the cache
		/// even when it is empty.
		/// </summary>
		private static string cachedTextAlpha, cachedTextBeta, cachedTextGamma, cachedTextDelta, macAddressCache, boardSerialCache, biosSerialCache,
			processorIdCache, systemUuidCache, combinedIdCache, fullCombinedIdCache, cpuIdCache, motherboardIdCache, diskIdCache;

		private static bool cachedFlagAlpha, cachedFlagBeta, cachedFlagGamma, cachedFlagDelta, macAddressLoaded, boardSerialLoaded, biosSerialLoaded,
			processorIdLoaded, systemUuidLoaded, combinedIdLoaded, fullCombinedIdLoaded, cpuIdLoaded, motherboardIdLoaded, diskIdLoaded;

		/// <summary>
		/// Uses two queries: the first selects identifying values of suitable objects, and the
		/// second finds the object matching each of those values and reads its property 61150.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetMacAddress()
		{
			string result;
			if (CryptoStore.macAddressLoaded)
			{
				result = CryptoStore.macAddressCache;
			}
			else
			{
				// The flag is set before querying, so an exception or a run with no match still
				// counts as loaded and later calls return the cache, which stays "".
				CryptoStore.macAddressLoaded = true;
				try
				{
					// Only objects with both properties present, and whose 60982 text is neither
					// of the two excluded strings, contribute their 61096 text.
					ArrayList arrayList = new ArrayList();
					foreach (ManagementObject managementObject in new System.Management.ManagementObjectSearcher(StringTable.KX0HrYNeb(61034)).Get())
					{
						if (managementObject[StringTable.KX0HrYNeb(61096)] != null && managementObject[StringTable.KX0HrYNeb(60982)] != null && managementObject[StringTable.KX0HrYNeb(60982)].ToString() != StringTable.KX0HrYNeb(61012) && managementObject[StringTable.KX0HrYNeb(60982)].ToString() != StringTable.KX0HrYNeb(61022))
						{
							arrayList.Add(managementObject[StringTable.KX0HrYNeb(61096)].ToString());
						}
					}
					ManagementObjectCollection instances = new ManagementObjectSearcher(StringTable.KX0HrYNeb(61178)).Get();
					// Collected values are tried in order; for each one, the first object whose
					// 61248 text equals it decides the outcome, either returning a usable value or
					// breaking out to try the next collected value.
					foreach (string text in arrayList)
					{
						foreach (ManagementObject managementObject2 in instances)
						{
							if (managementObject2[StringTable.KX0HrYNeb(61248)] != null && managementObject2[StringTable.KX0HrYNeb(61248)].ToString() == text && managementObject2[StringTable.KX0HrYNeb(61150)] != null)
							{
								object obj2 = managementObject2[StringTable.KX0HrYNeb(61150)];
								// A usable value is non-empty and does not start with the
								// character of code 31; it is trimmed before caching, so " X " is
								// cached as "X".
								if (obj2 != null && !(obj2.ToString() == string.Empty) && obj2.ToString()[0] != Convert.ToChar(31))
								{
									CryptoStore.macAddressCache = obj2.ToString().Trim();
									return CryptoStore.macAddressCache;
								}
								break;
							}
						}
					}
				}
				catch
				{
					CryptoStore.macAddressCache = "";
				}
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Takes the first instance of class 60756 whose property 60812 gives non-empty text; an
		/// instance whose Value is null throws inside the inner try and is skipped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetBoardSerial()
		{
			if (!CryptoStore.boardSerialLoaded)
			{
				try
				{
					string text = string.Empty;
					ManagementClass managementClass = new ManagementClass(StringTable.KX0HrYNeb(60756));
					ManagementObjectCollection instances = managementClass.GetInstances();
					foreach (ManagementObject managementObject in instances)
					{
						if (text == string.Empty)
						{
							try
							{
								text = managementObject.Properties[StringTable.KX0HrYNeb(60812)].Value.ToString();
								if (text.Length == 0)
								{
									text = string.Empty;
								}
								else
								{
									break;
								}
							}
							catch
							{
							}
						}
						else
						{
							break;
						}
					}
					// When creating the class or enumerating it throws, this assignment is skipped
					// and the cache keeps its "" from the static constructor; the flag is still
					// set afterwards, so there is no retry.
					CryptoStore.boardSerialCache = text;
				}
				catch
				{
				}
				CryptoStore.boardSerialLoaded = true;
			}
			if (CryptoStore.boardSerialCache == string.Empty)
			{
				CryptoStore.boardSerialCache = "";
			}
			return CryptoStore.boardSerialCache;
		}

		/// <summary>
		/// Follows the same first-non-empty scan as GetBoardSerial over class 61292 and property
		/// 61150, but writes the cache outside the try.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetBiosSerial()
		{
			if (!CryptoStore.biosSerialLoaded)
			{
				string text = string.Empty;
				try
				{
					if (text == string.Empty)
					{
						ManagementClass managementClass = new ManagementClass(StringTable.KX0HrYNeb(61292));
						ManagementObjectCollection instances = managementClass.GetInstances();
						foreach (ManagementObject managementObject in instances)
						{
							if (text == string.Empty)
							{
								try
								{
									text = managementObject.Properties[StringTable.KX0HrYNeb(61150)].Value.ToString();
									if (text.Length == 0)
									{
										text = string.Empty;
									}
									else
									{
										break;
									}
								}
								catch
								{
								}
							}
							else
							{
								break;
							}
						}
					}
				}
				catch
				{
				}
				CryptoStore.biosSerialCache = text;
				CryptoStore.biosSerialLoaded = true;
			}
			if (CryptoStore.biosSerialCache == string.Empty)
			{
				CryptoStore.biosSerialCache = "";
			}
			return CryptoStore.biosSerialCache;
		}

		/// <summary>
		/// Picks the first instance of class 61334 whose boolean property 61404 is true and whose
		/// property 61426 is present, then removes every occurrence of the 10682 string from that
		/// text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetProcessorId()
		{
			if (!CryptoStore.processorIdLoaded)
			{
				try
				{
					string text = string.Empty;
					ManagementClass managementClass = new ManagementClass(StringTable.KX0HrYNeb(61334));
					ManagementObjectCollection instances = managementClass.GetInstances();
					foreach (ManagementObject managementObject in instances)
					{
						// The scan stops only once text is non-empty, so a matching instance whose
						// text becomes empty after the removal lets the next instance be tried.
						if (!(text == string.Empty))
						{
							break;
						}
						try
						{
							// If property 61404 holds a non-boolean value, the cast throws
							// InvalidCastException, which the inner catch absorbs before moving
							// on.
							if (managementObject[StringTable.KX0HrYNeb(61404)] != null && (bool)managementObject[StringTable.KX0HrYNeb(61404)] && managementObject[StringTable.KX0HrYNeb(61426)] != null)
							{
								text = managementObject[StringTable.KX0HrYNeb(61426)].ToString();
								text = text.Replace(StringTable.KX0HrYNeb(10682), "");
							}
						}
						catch
						{
						}
					}
					CryptoStore.processorIdCache = text;
				}
				catch
				{
				}
				CryptoStore.processorIdLoaded = true;
			}
			if (CryptoStore.processorIdCache == string.Empty)
			{
				CryptoStore.processorIdCache = "";
			}
			return CryptoStore.processorIdCache;
		}

		/// <summary>
		/// Prefers the operating system id from PrimaryIdProvider and queries management data only
		/// when that id is empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetSystemUuid()
		{
			if (!CryptoStore.systemUuidLoaded)
			{
				try
				{
					// If reading the id throws, control jumps to the outer catch, skipping the
					// fallback, and the cache stays "".
					string text = CryptoStore.PrimaryIdProvider.GetPrimaryId();
					if (text.Length == 0)
					{
						text = string.Empty;
						ManagementClass managementClass = new ManagementClass(StringTable.KX0HrYNeb(61334));
						ManagementObjectCollection instances = managementClass.GetInstances();
						foreach (ManagementObject managementObject in instances)
						{
							if (!(text == string.Empty))
							{
								break;
							}
							try
							{
								// Reads the same class and properties as GetProcessorId, but also
								// requires non-empty raw text and upper-cases it before the 10682
								// string is removed.
								if (managementObject[StringTable.KX0HrYNeb(61404)] != null && (bool)managementObject[StringTable.KX0HrYNeb(61404)] && managementObject[StringTable.KX0HrYNeb(61426)] != null && managementObject[StringTable.KX0HrYNeb(61426)].ToString().Length > 0)
								{
									text = managementObject[StringTable.KX0HrYNeb(61426)].ToString().ToUpper();
									text = text.Replace(StringTable.KX0HrYNeb(10682), "");
								}
							}
							catch
							{
							}
						}
					}
					CryptoStore.systemUuidCache = text;
				}
				catch
				{
				}
				CryptoStore.systemUuidLoaded = true;
			}
			if (CryptoStore.systemUuidCache == string.Empty)
			{
				CryptoStore.systemUuidCache = "";
			}
			return CryptoStore.systemUuidCache;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetCombinedId()
		{
			if (!CryptoStore.combinedIdLoaded)
			{
				try
				{
					CryptoStore.combinedIdCache = CryptoStore.GetCpuId() + StringTable.KX0HrYNeb(94) + CryptoStore.GetMotherboardId();
				}
				catch
				{
				}
				CryptoStore.combinedIdLoaded = true;
			}
			if (CryptoStore.combinedIdCache == string.Empty)
			{
				CryptoStore.combinedIdCache = "";
			}
			return CryptoStore.combinedIdCache;
		}

		/// <summary>
		/// Joins the cpu, motherboard and disk ids with separator 94. The parts come from Query
		/// methods that catch their own exceptions, so the result always holds two separators; with
		/// all three parts empty it is the two separators alone.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetFullCombinedId()
		{
			if (!CryptoStore.fullCombinedIdLoaded)
			{
				try
				{
					CryptoStore.fullCombinedIdCache = string.Concat(new string[]
					{
						CryptoStore.GetCpuId(), StringTable.KX0HrYNeb(94), CryptoStore.GetMotherboardId(), StringTable.KX0HrYNeb(94), CryptoStore.GetDiskId()
					});
				}
				catch
				{
				}
				CryptoStore.fullCombinedIdLoaded = true;
			}
			if (CryptoStore.fullCombinedIdCache == string.Empty)
			{
				CryptoStore.fullCombinedIdCache = "";
			}
			return CryptoStore.fullCombinedIdCache;
		}

		/// <summary>
		/// QueryCpuId catches everything it throws, so after the first call the flag is set and the
		/// cached value is final.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetCpuId()
		{
			if (!CryptoStore.cpuIdLoaded)
			{
				CryptoStore.cpuIdCache = CryptoStore.QueryCpuId();
				CryptoStore.cpuIdLoaded = true;
			}
			return CryptoStore.cpuIdCache;
		}

		/// <summary>
		/// Returns the first non-null, non-empty value of property 61450 across the instances of
		/// class 60708. QueryMotherboardId and QueryDiskId scan that same class, reading properties
		/// 60624 and 61150.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string QueryCpuId()
		{
			string result;
			try
			{
				string text = string.Empty;
				ManagementClass managementClass = new ManagementClass(StringTable.KX0HrYNeb(60708));
				ManagementObjectCollection instances = managementClass.GetInstances();
				foreach (ManagementObject managementObject in instances)
				{
					try
					{
						// The Properties indexer throws when the class lacks the named property;
						// the per-instance catch turns that into skipping the instance.
						if (managementObject.Properties[StringTable.KX0HrYNeb(61450)] != null && managementObject.Properties[StringTable.KX0HrYNeb(61450)].Value != null && text == string.Empty)
						{
							text = managementObject.Properties[StringTable.KX0HrYNeb(61450)].Value.ToString();
							if (text.Length == 0)
							{
								text = string.Empty;
							}
							else
							{
								break;
							}
						}
					}
					catch
					{
					}
				}
				if (text == string.Empty)
				{
					text = "";
				}
				result = text;
			}
			catch
			{
				// Reached when the class cannot be created or enumerated, giving "" instead of an
				// exception.
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetMotherboardId()
		{
			if (!CryptoStore.motherboardIdLoaded)
			{
				CryptoStore.motherboardIdCache = CryptoStore.QueryMotherboardId();
				CryptoStore.motherboardIdLoaded = true;
			}
			return CryptoStore.motherboardIdCache;
		}

		/// <summary>
		/// Reads property 60624 with the same first-non-empty rule; CollectHardwareInfo's second
		/// entry reads this same class and property.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string QueryMotherboardId()
		{
			string result;
			try
			{
				string text = string.Empty;
				ManagementClass managementClass = new ManagementClass(StringTable.KX0HrYNeb(60708));
				ManagementObjectCollection instances = managementClass.GetInstances();
				foreach (ManagementObject managementObject in instances)
				{
					try
					{
						if (text == string.Empty && managementObject.Properties[StringTable.KX0HrYNeb(60624)] != null && managementObject.Properties[StringTable.KX0HrYNeb(60624)].Value != null)
						{
							text = managementObject.Properties[StringTable.KX0HrYNeb(60624)].Value.ToString();
							if (text.Length == 0)
							{
								text = string.Empty;
							}
							else
							{
								break;
							}
						}
					}
					catch
					{
					}
				}
				if (text == string.Empty)
				{
					text = "";
				}
				result = text;
			}
			catch
			{
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetDiskId()
		{
			if (!CryptoStore.diskIdLoaded)
			{
				CryptoStore.diskIdCache = CryptoStore.QueryDiskId();
				CryptoStore.diskIdLoaded = true;
			}
			return CryptoStore.diskIdCache;
		}

		/// <summary>
		/// Reads property 61150 of class 60708 with the same first-non-empty rule.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string QueryDiskId()
		{
			string result;
			try
			{
				string text = string.Empty;
				ManagementClass managementClass = new ManagementClass(StringTable.KX0HrYNeb(60708));
				ManagementObjectCollection instances = managementClass.GetInstances();
				foreach (ManagementObject managementObject in instances)
				{
					try
					{
						if (text == string.Empty && managementObject.Properties[StringTable.KX0HrYNeb(61150)] != null && managementObject.Properties[StringTable.KX0HrYNeb(61150)].Value != null)
						{
							text = managementObject.Properties[StringTable.KX0HrYNeb(61150)].Value.ToString();
							if (text.Length == 0)
							{
								text = string.Empty;
							}
							else
							{
								break;
							}
						}
					}
					catch
					{
					}
				}
				if (text == string.Empty)
				{
					text = "";
				}
				result = text;
			}
			catch
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Returns a list of up to three entries, each built from only the first instance of one
		/// class. Each section has its own try, so a failure in one drops only that section's
		/// entry.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static HardwareEntryList CollectHardwareInfo()
		{
			HardwareEntryList hardwareEntryList = new HardwareEntryList();
			ManagementObjectCollection managementObjectCollection = null;
			ManagementClass managementClass = null;
			try
			{
				managementClass = new ManagementClass(StringTable.KX0HrYNeb(60588));
				managementObjectCollection = managementClass.GetInstances();
				foreach (ManagementObject managementObject in managementObjectCollection)
				{
					HardwareEntry hardwareEntry = new HardwareEntry(StringTable.KX0HrYNeb(60612));
					// An indexer that throws for a missing property abandons the whole entry,
					// because AddEntry comes after all of its values; a property that exists but
					// is null is recorded as "".
					if (managementObject.Properties[StringTable.KX0HrYNeb(60624)].Value != null)
					{
						hardwareEntry.AddValue(StringTable.KX0HrYNeb(60624), managementObject.Properties[StringTable.KX0HrYNeb(60624)].Value.ToString(), "");
					}
					else
					{
						hardwareEntry.AddValue(StringTable.KX0HrYNeb(60624), "", "");
					}
					if (managementObject.Properties[StringTable.KX0HrYNeb(60652)].Value != null)
					{
						hardwareEntry.AddValue(StringTable.KX0HrYNeb(60652), managementObject.Properties[StringTable.KX0HrYNeb(60652)].Value.ToString(), "");
					}
					else
					{
						hardwareEntry.AddValue(StringTable.KX0HrYNeb(60652), "", "");
					}
					if (managementObject.Properties[StringTable.KX0HrYNeb(60670)].Value != null)
					{
						hardwareEntry.AddValue(StringTable.KX0HrYNeb(60670), managementObject.Properties[StringTable.KX0HrYNeb(60670)].Value.ToString(), "");
					}
					else
					{
						hardwareEntry.AddValue(StringTable.KX0HrYNeb(60670), "", "");
					}
					hardwareEntryList.GetEntries().AddEntry(hardwareEntry);
					// The break keeps only the first instance even when the class has several.
					break;
				}
			}
			catch
			{
			}
			try
			{
				// This is the class the Query methods scan, and property 60624 matches what
				// QueryMotherboardId returns when that value is non-empty.
				managementClass = new ManagementClass(StringTable.KX0HrYNeb(60708));
				managementObjectCollection = managementClass.GetInstances();
				foreach (ManagementObject managementObject2 in managementObjectCollection)
				{
					HardwareEntry hardwareEntry2 = new HardwareEntry(StringTable.KX0HrYNeb(60742));
					if (managementObject2.Properties[StringTable.KX0HrYNeb(60624)].Value != null)
					{
						hardwareEntry2.AddValue(StringTable.KX0HrYNeb(60624), managementObject2.Properties[StringTable.KX0HrYNeb(60624)].Value.ToString(), "");
					}
					else
					{
						hardwareEntry2.AddValue(StringTable.KX0HrYNeb(60624), "", "");
					}
					hardwareEntryList.GetEntries().AddEntry(hardwareEntry2);
					break;
				}
			}
			catch
			{
			}
			try
			{
				// Reads the same class and property 60812 as GetBoardSerial, but unlike that
				// getter it records the first instance even when its value is empty.
				managementClass = new ManagementClass(StringTable.KX0HrYNeb(60756));
				managementObjectCollection = managementClass.GetInstances();
				foreach (ManagementObject managementObject3 in managementObjectCollection)
				{
					HardwareEntry hardwareEntry3 = new HardwareEntry(StringTable.KX0HrYNeb(60790));
					if (managementObject3.Properties[StringTable.KX0HrYNeb(60624)].Value != null)
					{
						hardwareEntry3.AddValue(StringTable.KX0HrYNeb(60624), managementObject3.Properties[StringTable.KX0HrYNeb(60624)].Value.ToString(), "");
					}
					else
					{
						hardwareEntry3.AddValue(StringTable.KX0HrYNeb(60624), "", "");
					}
					if (managementObject3.Properties[StringTable.KX0HrYNeb(39256)].Value != null)
					{
						hardwareEntry3.AddValue(StringTable.KX0HrYNeb(39256), managementObject3.Properties[StringTable.KX0HrYNeb(39256)].Value.ToString(), "");
					}
					else
					{
						hardwareEntry3.AddValue(StringTable.KX0HrYNeb(39256), "", "");
					}
					if (managementObject3.Properties[StringTable.KX0HrYNeb(60812)].Value != null)
					{
						hardwareEntry3.AddValue(StringTable.KX0HrYNeb(60812), managementObject3.Properties[StringTable.KX0HrYNeb(60812)].Value.ToString(), "");
					}
					else
					{
						hardwareEntry3.AddValue(StringTable.KX0HrYNeb(60812), "", "");
					}
					hardwareEntryList.GetEntries().AddEntry(hardwareEntry3);
					break;
				}
			}
			catch
			{
			}
			return hardwareEntryList;
		}

		/// <summary>
		/// Builds the fingerprint text from the six cached lookups and encrypts it; the parts are
		/// cached, so every call within a process starts from the same text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] GetEncryptedHardwareIds()
		{
			// The fixed order of the parts is part of the fingerprint; DecodeDigitsToString of
			// ToDigitString gives this joined text back.
			string text = string.Join(StringTable.KX0HrYNeb(94), new string[]
			{
				CryptoStore.GetFullCombinedId(), CryptoStore.GetMacAddress(), CryptoStore.GetBoardSerial(), CryptoStore.GetBiosSerial(), CryptoStore.GetProcessorId(), CryptoStore.GetSystemUuid()
			});
			// Each character becomes one byte, so the array length equals the text length; a
			// character above code 255 makes Convert.ToByte throw OverflowException, which nothing
			// here catches.
			byte[] array = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				array[i] = Convert.ToByte(text[i]);
			}
			return this.EncryptStream(new MemoryStream(array), true);
		}

		/// <summary>
		/// Formats each encrypted byte as BytesToDigits does. The bytes are encrypted again on
		/// every call, although the hardware text comes from caches.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ToDigitString()
		{
			byte[] bytesFromEncrString = this.GetEncryptedHardwareIds();
			string text = "";
			for (int i = 0; i < bytesFromEncrString.Length; i++)
			{
				text += bytesFromEncrString[i].ToString(StringTable.KX0HrYNeb(61468));
			}
			return text;
		}

		/// <summary>
		/// Packs a date into four bytes, splits the formatted year into two two-character halves,
		/// and encodes the bytes as digits through EncodeBytes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string EncodeDate(DateTime date)
		{
			byte[] array = new byte[4];
			// Substring(2, 2) requires the formatted year to have at least four characters; with a
			// four-digit year such as 2024 the halves give bytes 20 and 24.
			array[0] = Convert.ToByte(date.Year.ToString(StringTable.KX0HrYNeb(61476)).Substring(0, 2));
			array[1] = Convert.ToByte(date.Year.ToString(StringTable.KX0HrYNeb(61476)).Substring(2, 2));
			array[2] = Convert.ToByte(date.Month);
			array[3] = Convert.ToByte(date.Day);
			return CryptoStore.EncodeBytes(array);
		}

		/// <summary>
		/// Reverses EncodeDate by turning three-character digit groups into bytes, decrypting them
		/// and rebuilding the year from the first two bytes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DateTime DecodeDate(string encryptDateTime)
		{
			// Integer division drops a trailing partial group, so a length of 12 gives 4 bytes and
			// a length of 13 ignores the last character; each group must parse as 0 to 255, or
			// Convert.ToByte throws.
			byte[] array = new byte[encryptDateTime.Length / 3];
			int i;
			for (i = 0; i < encryptDateTime.Length / 3; i++)
			{
				array[i] = Convert.ToByte(encryptDateTime.Substring(i * 3, 3));
			}
			MemoryStream memoryStream = new MemoryStream();
			memoryStream.Write(array, 0, array.Length);
			memoryStream.Position = 0L;
			byte[] array2 = new CryptoStore().DecryptStream(memoryStream, true);
			// The year is rejoined as text, so with two-digit formatting bytes 20 and 24 give
			// 2024; fewer than four decrypted bytes, or an invalid month or day, make this line
			// throw.
			return new DateTime(Convert.ToInt32(array2[0].ToString(StringTable.KX0HrYNeb(61484)) + array2[1].ToString(StringTable.KX0HrYNeb(61484))), array2[2], array2[3]);
		}

		/// <summary>
		/// An empty array gives "". DecodeDate and DecodeDigitsToString read their input in
		/// three-character groups, so they can parse this output only if the 61468 format yields
		/// three characters per byte.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string BytesToDigits(byte[] bytesBuff)
		{
			string text = "";
			for (int i = 0; i < bytesBuff.Length; i++)
			{
				text += bytesBuff[i].ToString(StringTable.KX0HrYNeb(61468));
			}
			return text;
		}

		/// <summary>
		/// The static helpers create a fresh CryptoStore because EncryptStream is an instance
		/// method. The stream is rewound after writing, because writing leaves its position at the
		/// end.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string EncodeBytes(byte[] bytesBuff)
		{
			MemoryStream memoryStream = new MemoryStream();
			memoryStream.Write(bytesBuff, 0, bytesBuff.Length);
			memoryStream.Position = 0L;
			byte[] array = new CryptoStore().EncryptStream(memoryStream, true);
			return CryptoStore.BytesToDigits(array);
		}

		/// <summary>
		/// Differs from EncryptToBase64 only in passing the Base64 text through HashStringToBase64
		/// before returning it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string EncryptString(string encryptString, byte[] passBuff)
		{
			byte[] array = new byte[encryptString.Length];
			for (int i = 0; i < encryptString.Length; i++)
			{
				array[i] = Convert.ToByte(encryptString[i]);
			}
			MemoryStream memoryStream = new MemoryStream();
			memoryStream.Write(array, 0, array.Length);
			memoryStream.Position = 0L;
			byte[] array2 = new CryptoStore().EncryptStreamWithKey(memoryStream, passBuff, true);
			return CryptoStore.HashStringToBase64(Convert.ToBase64String(array2));
		}

		/// <summary>
		/// Turns each character into one byte, so characters above code 255 throw; the output is
		/// the Base64 form of EncryptStreamWithKey's result.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string EncryptToBase64(string encryptString, byte[] passBuff)
		{
			byte[] array = new byte[encryptString.Length];
			for (int i = 0; i < encryptString.Length; i++)
			{
				array[i] = Convert.ToByte(encryptString[i]);
			}
			MemoryStream memoryStream = new MemoryStream();
			memoryStream.Write(array, 0, array.Length);
			memoryStream.Position = 0L;
			byte[] array2 = new CryptoStore().EncryptStreamWithKey(memoryStream, passBuff, true);
			return Convert.ToBase64String(array2);
		}

		/// <summary>
		/// Convert.FromBase64String throws FormatException on malformed input; each decrypted byte
		/// becomes the character with the same code, mirroring the one-byte-per-character input of
		/// EncryptToBase64.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string DecryptFromBase64(string encryptString, byte[] passBuff)
		{
			byte[] array = Convert.FromBase64String(encryptString);
			MemoryStream memoryStream = new MemoryStream();
			memoryStream.Write(array, 0, array.Length);
			memoryStream.Position = 0L;
			byte[] array2 = new CryptoStore().DecryptStreamWithKey(memoryStream, passBuff, true);
			string text = "";
			for (int i = 0; i < array2.Length; i++)
			{
				text += (char)array2[i];
			}
			return text;
		}

		/// <summary>
		/// Turns each character into one byte, so any character above code 255 throws, and then
		/// encodes the bytes through the same path as EncodeBytes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string EncodeStringToDigits(string encryptString)
		{
			byte[] array = new byte[encryptString.Length];
			for (int i = 0; i < encryptString.Length; i++)
			{
				array[i] = Convert.ToByte(encryptString[i]);
			}
			return CryptoStore.EncodeBytes(array);
		}

		/// <summary>
		/// Uses the same three-character grouping as DecodeDate, dropping a trailing partial group,
		/// and maps each decrypted byte back to one character.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string DecodeDigitsToString(string encryptString)
		{
			byte[] array = new byte[encryptString.Length / 3];
			int i;
			for (i = 0; i < encryptString.Length / 3; i++)
			{
				array[i] = Convert.ToByte(encryptString.Substring(i * 3, 3));
			}
			MemoryStream memoryStream = new MemoryStream();
			memoryStream.Write(array, 0, array.Length);
			memoryStream.Position = 0L;
			array = new CryptoStore().DecryptStream(memoryStream, true);
			string text = "";
			for (int j = 0; j < array.Length; j++)
			{
				text += Convert.ToChar(array[j]);
			}
			return text;
		}

		internal static class PrimaryIdProvider
		{
			// The operating system's own id of the machine; empty text where it has none.
			internal static string GetPrimaryId()
			{
				// Trim removes surrounding whitespace such as a trailing newline, so a file
				// holding only whitespace yields empty text, which makes GetSystemUuid use its
				// fallback.
				return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
			}
		}

		internal partial class ColorFormatter
		{
			/// <summary>
			/// Returns the table string for 61492 on each call, with no caching.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static string GetLiteral()
			{
				return StringTable.KX0HrYNeb(61492);
			}

			internal static string resourceText;

			internal static bool resourceTextLoaded;

			internal static bool resourceFlag1;

			internal static bool resourceFlag2;

			internal static bool resourceFlag3;

			private static string cachedKey;

			private static string cachedSalt;

			private static ArrayList pendingKeys;

			private static ArrayList pendingValues;

			private static bool resourcesLoaded;
		}
	}
}
