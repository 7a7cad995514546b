/*
 * Turns a settings object into a text document of name and key=value lines, and writes that
 * document as encrypted bytes or as files. BuildDocument lays out the fields in a fixed order, and
 * BuildReport adds the path entry and, when asked, the machine fingerprint and the hardware
 * entries. Each byte-producing method writes its list through a StreamWriter into a MemoryStream
 * and passes it to CryptoStore.EncryptStream. SaveEncrypted wraps that result in a second entry
 * with Salt and encrypts it again on the other layer. SaveWithRelativePaths rewrites the path
 * fields for the save and puts them back in a finally block.
 */
using System;
using System.Collections;
using System.IO;
using Common;

namespace App.Security
{
	internal sealed partial class CryptoStore
	{

		internal sealed partial class ClientSettings
		{
			/// <summary>
			/// Builds a list with one entry whose values come in the order below. Calling it has a
			/// side effect: Payload gets fresh random bytes, so two builds of the same object
			/// differ in that value and in the encrypted bytes made from them.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			public CryptoStore.HardwareEntryList BuildDocument()
			{
				CryptoStore.HardwareEntryList list = new
					CryptoStore.HardwareEntryList();

				CryptoStore.HardwareEntry entry = new
					CryptoStore.HardwareEntry(StringTable.KX0HrYNeb(71782));
				string keyHex = "";

				int
					index;

				// EncodedKey is made once per object, so these digits stay the same across builds
				// of one object and differ between objects. Each byte uses the format string from
				// KX0HrYNeb(61468), D3 here, so byte 7 gives 007 and the 32 bytes give 96 digits.
				for (index = 0; index < EncodedKey.GetKey().Length; index++)
					keyHex += EncodedKey.GetKey()[ index ].ToString( StringTable.KX0HrYNeb(61468) );

				entry.AddValue( StringTable.KX0HrYNeb(68618), keyHex, "" );

				entry.AddValue( StringTable.KX0HrYNeb(69780), IsCompact.ToString(), "" );

				// Year, month and day are zero-padded and joined, so 7 May 2024 gives 20240507;
				// the time of day is dropped.
				entry.AddValue( StringTable.KX0HrYNeb(69822), 
					CreatedDate.Year.ToString( StringTable.KX0HrYNeb(61476) ) +
					CreatedDate.Month.ToString( StringTable.KX0HrYNeb(61484) ) + 
					CreatedDate.Day.ToString( StringTable.KX0HrYNeb(61484) ), "" );

				entry.AddValue( StringTable.KX0HrYNeb(70834), IsDirty.ToString(), "" );

				entry.AddValue( StringTable.KX0HrYNeb(69624), IsEnabled.ToString(), "" );

				entry.AddValue( StringTable.KX0HrYNeb(69662), IsLocked2.ToString(), "" );

				entry.AddValue( StringTable.KX0HrYNeb(69700), IsHidden.ToString(), "" );

				entry.AddValue( StringTable.KX0HrYNeb(69742), IsReadOnly2.ToString(), "" );

				entry.AddValue( StringTable.KX0HrYNeb(70884), fAPOxWwhod.ToString(), "" );

				entry.AddValue( StringTable.KX0HrYNeb(70938), LogLevel.ToString(), "" );

				entry.AddValue( StringTable.KX0HrYNeb(70988), Priority.ToString(), "" );

				entry.AddValue( StringTable.KX0HrYNeb(70620), HasChecksum.ToString(), "" );

				// Payload is replaced with new Encryptor output every time the document is built,
				// and the entry stores its Base64 form.
				Payload=new Encryptor().GetKey();

				// The 32 random bytes give 44 Base64 characters.
				entry.AddValue( StringTable.KX0HrYNeb(71818), Convert.ToBase64String(Payload), "" );

				entry.AddValue( StringTable.KX0HrYNeb(70682), IsCompressed.ToString(), "" );

				entry.AddValue( StringTable.KX0HrYNeb(70754), IsEncrypted.ToString(), "" );

				entry.AddValue( StringTable.KX0HrYNeb(70310), MajorVersion.ToString(), "" );

				entry.AddValue( StringTable.KX0HrYNeb(70358), MinorVersion.ToString(), "" );

				MemoryStream documentStream = new
					MemoryStream();
				StreamWriter
					documentWriter = 
					new
					StreamWriter( documentStream );
				// This writes the Document field, not the list being built, and an empty Document
				// leaves documentHex empty. Write flushes, so ToArray below already holds all of
				// the text.
				Document.Write( documentWriter );
				byte [] 
					documentBytes =
					documentStream.ToArray();

				string documentHex = "";
				int
					position;
				// Each byte of the written text becomes three digits, so 'A' (65) gives 065, and
				// the value is three times as long as the text in bytes.
				for (position = 0; position < documentBytes.Length; position++) documentHex += documentBytes[position].ToString( StringTable.KX0HrYNeb(61468));

				documentWriter.Close();
				documentStream.Close();

				entry.AddValue( StringTable.KX0HrYNeb(71866), documentHex, "" );

				entry.AddValue( StringTable.KX0HrYNeb(71738), Comment, "" );


				string
					extraText = "";
				IDictionaryEnumerator	
					enumerator = ExtraValues.GetEnumerator();
				// Each key and value is followed by the KX0HrYNeb(62276) delimiter, after any
				// occurrence of it or of KX0HrYNeb(27388) inside them has been swapped for another
				// string. Key k with value v gives kS62276vS62276, as the tests expect. A null
				// value throws at ToString. Hashtable has no fixed order, so several pairs appear
				// in the order its enumeration gives.
				while( enumerator.MoveNext() )
					extraText+=enumerator.Key.ToString().Replace( StringTable.KX0HrYNeb(27388),StringTable.KX0HrYNeb(68782) ).Replace( StringTable.KX0HrYNeb(62276),StringTable.KX0HrYNeb(68798) )+
						StringTable.KX0HrYNeb(62276) +	
						enumerator.Value.ToString().Replace( StringTable.KX0HrYNeb(27388),StringTable.KX0HrYNeb(68782) ).Replace( StringTable.KX0HrYNeb(62276),StringTable.KX0HrYNeb(68798) ) +
						StringTable.KX0HrYNeb(62276);

				// This replacement runs on the joined text, after the per-item replacements and
				// delimiters have been added.
				extraText=extraText.Replace( StringTable.KX0HrYNeb(68814),StringTable.KX0HrYNeb(7440) );

				entry.AddValue( StringTable.KX0HrYNeb(68820), extraText, "" );
				list.GetEntries().AddEntry( entry );
				
				return list;
			}

			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			public byte [] ToBytesCompressed()
			{
				// The three ToBytes variants differ only in the flags passed to BuildReport. The
				// write and encrypt steps are the same in each.
				CryptoStore.HardwareEntryList
					list = BuildReport( false, false );							
				// No rewind is needed after writing, because Transform sets the stream position to
				// zero before reading.
				MemoryStream
					stream = new 
					MemoryStream();
				StreamWriter 
					writer =new
					StreamWriter( stream );
				list.Write( writer );
				CryptoStore
					store =	new 
					CryptoStore();
				// The flag true picks the inner layer, which DecryptStream with true reverses.
				return store.EncryptStream( stream,true);
			}
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			public byte [] ToBytesSigned()
			{
				// The first flag true adds an entry holding this machine's fingerprint from
				// ToDigitString.
				CryptoStore.HardwareEntryList
					list = BuildReport( true, false );
				MemoryStream
					stream = new 
					MemoryStream();
				StreamWriter 
					writer =new
					StreamWriter( stream );
				list.Write( writer );
				CryptoStore
					store =	new 
					CryptoStore();
				return store.EncryptStream( stream,true);
			}
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			public byte [] ToBytesFull()
			{
				// The second flag true appends every entry that CollectHardwareInfo returns.
				CryptoStore.HardwareEntryList
					list = BuildReport( false,true );
				MemoryStream
					stream = new 
					MemoryStream();
				StreamWriter 
					writer =new
					StreamWriter( stream );
				list.Write( writer );
				CryptoStore
					store =	new 
					CryptoStore();
				return store.EncryptStream( stream,true);
			}
			/// <summary>
			/// 生成設置文件
			/// </summary>
			/// <returns></returns>
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			public byte [] ToBytes()
			{
				// Uses BuildDocument alone, so these bytes carry no path entry, unlike the three
				// variants above.
				CryptoStore.HardwareEntryList
					list = BuildDocument();						

				MemoryStream
					stream = new 
					MemoryStream();
				StreamWriter 
					writer =new
					StreamWriter( stream );
				list.Write( writer );
				CryptoStore
					store =	new 
					CryptoStore();
				return store.EncryptStream( stream,true);				
			}
			/// <summary>
			/// Runs the same pipeline as ToBytes on any given list, without using the settings
			/// fields; decrypting on the inner layer gives back the list's text.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			public static byte [] SerializeDocument( CryptoStore.HardwareEntryList list)
			{
				MemoryStream
					stream = new 
					MemoryStream();
				StreamWriter 
					writer =new
					StreamWriter( stream );
				list.Write( writer );
				CryptoStore
					store =	new 
					CryptoStore();
				return store.EncryptStream( stream,true);				
			}
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			public void SaveEncrypted( string fileName)
			{
				byte [] 
					data = ToBytes();
				// The file holds two layers. ToBytes is encrypted once with the flag true, and
				// Encrypt then wraps that result together with Salt and encrypts it again with the
				// flag false.
				data = Encrypt(data);
				// FileMode.Create truncates an existing file, and a missing folder throws
				// DirectoryNotFoundException.
				FileStream 
					file = new
					FileStream( fileName,FileMode.Create,FileAccess.ReadWrite);
				file.Write( data, 0, data.Length);
				file.Close();
			}
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			public byte [] Encrypt(byte [] data)
			{
				// The wrapper entry carries the inner bytes and Salt as Base64, so a Salt of 9 and
				// 8 is stored as CQg=.
				CryptoStore.HardwareEntryList list=new CryptoStore.HardwareEntryList();
				CryptoStore.HardwareEntry entry = new
						CryptoStore.HardwareEntry(StringTable.KX0HrYNeb(71906));
                entry.AddValue(StringTable.KX0HrYNeb(71954), Convert.ToBase64String(data), "");
                // Convert.ToBase64String throws ArgumentNullException if Salt is null.
                entry.AddValue(StringTable.KX0HrYNeb(71984), Convert.ToBase64String(Salt), "");
                list.GetEntries().AddEntry(entry);
				MemoryStream
					stream = new 
					MemoryStream();
				StreamWriter 
					writer =new
					StreamWriter( stream );

				list.Write( writer );
				CryptoStore
					store =	new 
					CryptoStore();
				// The flag false picks the outer layer. To open a saved file, call DecryptStream
				// with false, then Base64-decode the data value, then call DecryptStream with
				// true.
				return store.EncryptStream( stream,false);							
			}
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			public void SaveToFile( string fileName)
			{				
				// Only one layer is written here, which differs from the two layers written by
				// SaveEncrypted.
				byte [] 
					data = ToBytesCompressed();

				FileStream 
					file = new
					FileStream( fileName,FileMode.Create,FileAccess.ReadWrite);
				// Writes the same bytes as ToBytesCompressed, with the paths as they stand and not
				// made relative.
				file.Write( data, 0, data.Length);
				file.Close();
			}
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			public string GetRelativePath(string basePath,string fullPath)
			{
				try
				{												
					
					// Both sides are upper-cased, which makes the match ignore case, and both get
					// the same suffix before comparing. Any exception, including a null fullPath,
					// returns fullPath unchanged.
					if( 
						(Path.GetDirectoryName(fullPath.Replace(StringTable.KX0HrYNeb(37944),"").Replace(StringTable.KX0HrYNeb(37962),"")).ToUpper()+StringTable.KX0HrYNeb(292)).IndexOf(
						(Path.GetDirectoryName(basePath)+StringTable.KX0HrYNeb(292)).ToUpper())>=0)
					{
                        // Example: base "C:\a\b\s.cfg" and full "C:\a\b\x\y.txt" give Substring(6)
                        // = "\x\y.txt", and trimming the directory separator gives "x\y.txt".
                        return fullPath.Substring(Path.GetDirectoryName(basePath).Length).Trim(new char[]{Path.DirectorySeparatorChar});
					}
					// When the full path's folder does not contain the base folder, the path is
					// kept, so /elsewhere/out.txt stays absolute beside a settings file in a
					// temporary folder.
					return fullPath;
				}
				catch
				{
					return fullPath;
				}					
			}			
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			public string ResolvePath(string basePath,string path)
			{
				try
				{				
					// A value starting with '<' is returned as it is and is never joined with the
					// base folder.
					if(null!=path && path.Length>0)
						if(path[0]=='<')
							return path;				
					// The rooted check runs on the path with the two strings removed, but the path
					// that is returned still contains them.
					if(
						Path.IsPathRooted(path.Replace(StringTable.KX0HrYNeb(37944),"").Replace(StringTable.KX0HrYNeb(37962),""))==false)
						return Path.GetDirectoryName(basePath)+Path.DirectorySeparatorChar+path;
					// A relative path is joined to the base file's folder, so base /t/settings.cfg
					// and data/store.db give /t/data/store.db. A rooted path such as /elsewhere
					// comes back as it is. A null path skips the first check and throws at
					// Replace, and the catch returns null.
					return path;
				}
				catch
				{
					return path;
				}
			}
			/// <summary>
			/// The path fields change only inside the try block, and the finally block restores
			/// them. They therefore hold their earlier values after the call even when the save
			/// throws, for example when the folder does not exist. A null RootPath throws at Trim
			/// before anything changes.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			public	void SaveWithRelativePaths( string fileName,bool compressed)
			{
				// 先備份絕對路徑
				string
					savedClientVersion=this.ClientVersion,
					savedHostName = this.HostName,
					savedOutputPath = this.OutputPath,
					savedConfigPath=this.ConfigPath,
					savedDataPath=this.DataPath;				

				// RootPath is trimmed before it is backed up, so the value restored after saving
				// is the trimmed one and not the original.
				this.RootPath=this.RootPath.Trim();
				string
					savedRootPath=this.RootPath;
				try
				{
				// 相對路徑...
				if (ClientVersion.Length > 0) this.ClientVersion = GetRelativePath(fileName, this.ClientVersion);
				if (HostName.Length>0) this.HostName = GetRelativePath(fileName, this.HostName);
				if (OutputPath.Length>0) this.OutputPath = GetRelativePath( fileName,this.OutputPath);
				if (ConfigPath.Length>0) this.ConfigPath = GetRelativePath(fileName,this.ConfigPath);												
				// Empty fields are skipped and stay empty; the others go through GetRelativePath
				// with the settings file as base.
				if( this.RootPath.Length>0 ) 
					this.RootPath = GetRelativePath(fileName,this.RootPath);
				if( this.DataPath.Length>0 ) 
					this.DataPath = GetRelativePath(fileName,this.DataPath);
																			
				// 序列化
				if( compressed==false )
					BuildReport(false,false).Save( fileName);
				else
				{
					// Writes the same encrypted inner layer as SaveToFile, but with relative
					// paths; the other branch writes BuildReport as plain text with no encryption.
					byte[] data = ToBytesCompressed();
					FileStream
						file = new
						FileStream( fileName,FileMode.Create,FileAccess.ReadWrite);
					file.Write( data, 0, 
						data.Length);
					file.Close();
				}
				}
				finally
				{
				// 恢復絕對路徑
				this.ClientVersion=savedClientVersion;
				this.HostName = savedHostName;
				this.DataPath=savedDataPath;
				this.RootPath=savedRootPath;
				this.OutputPath=savedOutputPath;
				this.ConfigPath=savedConfigPath;
				}
            }

			public bool IsCompact, IsDirty, IsEnabled, IsLocked2, IsHidden, IsReadOnly2, fAPOxWwhod, HasChecksum, IsCompressed, IsEncrypted;

			public int LogLevel, Priority, MajorVersion, MinorVersion;

			public DateTime CreatedDate;

			public string Comment = "";

			/// <summary>
			/// BuildDocument overwrites Payload on every call, so any value set beforehand is lost.
			/// Salt must be set before SaveEncrypted or Encrypt.
			/// </summary>
			public byte[] Payload, Salt;

			/// <summary>
			/// Starts empty; BuildDocument embeds its written text as a digit string.
			/// </summary>
			public CryptoStore.HardwareEntryList Document = new CryptoStore.HardwareEntryList();

			public IDictionary ExtraValues = new Hashtable();

			public string ClientVersion = "", HostName = "", OutputPath = "", ConfigPath = "", DataPath = "", RootPath = "";

			public Encryptor EncodedKey = new Encryptor();

			// The settings document, with the paths that SaveWithRelativePaths makes relative, this
			// machine's fingerprint when signed, and its hardware entries when full.
			public CryptoStore.HardwareEntryList BuildReport(bool signed, bool full)
			{
				CryptoStore.HardwareEntryList list = BuildDocument();
				// The path entry and each of its keys are named after the fields, so a line reads
				// like DataPath=/t/data/store.db.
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
					// Both the entry name and its key are ToDigitString, which the tests look for
					// in the signed bytes.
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
