/*
 * Static helpers for the dashboard's storage and platform access: folder paths, a string key/value
 * store kept as an XML app data file, generic XML file and string serialization, service option
 * lines read from My Documents, hex and MD5 conversions, simulated mouse clicks and launching a
 * process tied to a chart. All app data and service file access goes through one static lock, so
 * the dictionary methods can read the whole file, change it and write it back without another
 * thread in this process interleaving. Failures are mostly reported as an int code or a null
 * result rather than thrown: 0 means success, 1 a missing file or folder, and 2 any other error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

using Com.CalriNo.Util;
using Com.AuctionDashboard.Resources;

using NinjaTrader.Cbi;
using ManagedLogger=Com.CalriNo.Util.ManagedLogger;

namespace Com.AuctionDashboard {
	internal static class AdPlatformHub {

		/// <summary>
		/// Guards every app data and service file access in this class. C# lock is reentrant, so
		/// methods that already hold it can call GetPersistedDictionary, which locks again, without
		/// deadlocking.
		/// </summary>
		private static readonly object StaticLock = new object();

		/////////////////////////
		// Directories Helpers //
		/////////////////////////

		internal static string AdAppDataStorageRootFolder { get { return "AuctionDashboard"; } }

		/// <summary>
		/// Builds the bin\Custom folder under the platform's user data folder, e.g.
		/// UserDataDir\bin\Custom.
		/// </summary>
		internal static string NtBinCustomDir {
			get {
				return Path.Combine(Path.Combine(Core.UserDataDir, "bin"), "Custom");
			}
		}

		internal static string MyDocumentsFolder {
			get {
				return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}
		}

		/// <summary>
		/// Resolves to My Documents\AuctionDashboard. The XML store methods below do not use this
		/// path; they pass AdAppDataStorageRootFolder as the root subfolder of roaming storage.
		/// </summary>
		internal static string AdDataRootFolder {
			get {
				return Path.Combine(MyDocumentsFolder, AdAppDataStorageRootFolder);
			}
		}

		///////////////////////////////
		// XML App Data File Helpers //
		///////////////////////////////

		internal static string PersistDictionaryValue(string fileName, string key,
			string value, out int errorCode) {
			
			if(string.IsNullOrEmpty(fileName)) {
				throw new NullReferenceException(
					"AdPlatformHub.PersistDictionaryValue: fileName may not be null or empty.");
			}
			if(string.IsNullOrEmpty(key)) {
				throw new NullReferenceException(
					"AdPlatformHub.PersistDictionaryValue: key may not be null or empty.");
			}
			// There are three outcomes. If the key is present and value is null, the key is
			// removed and the file rewritten. Any non-null value sets the key and rewrites the
			// file. If the key is absent and value is null, nothing is written. Each path returns
			// the previous value, or null.
			lock(AdPlatformHub.StaticLock) {
				int readErrorCode;
				// The whole file is loaded here. When the read fails the dictionary is empty, and
				// the later write then replaces the file with just this call's change.
				var dictionary = AdPlatformHub.GetPersistedDictionary(fileName, out readErrorCode);
				string oldValue;
				if(dictionary.TryGetValue(key, out oldValue) && value == null) {
					dictionary.Remove(key);
					// A write failure code takes precedence; the read code is passed on only when
					// the write returned 0. So a failed read (2) followed by a successful write
					// still reports 2.
					errorCode = AdPlatformHub.writeAppDataXmlPersisted(fileName, dictionary);
					if(errorCode == 0) {
						errorCode = readErrorCode;
					}
					return oldValue;
				} else if(value != null) {
					dictionary[key] = value;
					errorCode = AdPlatformHub.writeAppDataXmlPersisted(fileName, dictionary);
					if(errorCode == 0) {
						errorCode = readErrorCode;
					}
					return oldValue;
				}
				// There is nothing to remove and nothing to set, so the file is left untouched.
				errorCode = readErrorCode;
				return oldValue;
			}
		}

		internal static string ReadPersistedDictionaryValue(string fileName,
			string key, out int errorCode) {

			if(string.IsNullOrEmpty(fileName)) {
				throw new NullReferenceException(
					"AdPlatformHub.ReadPersistedDictionaryValue: fileName may not be null or empty.");
			}
			if(string.IsNullOrEmpty(key)) {
				throw new NullReferenceException(
					"AdPlatformHub.ReadPersistedDictionaryValue: key may not be null or empty.");
			}
			// A missing file and a missing key both give null. A missing file leaves errorCode at
			// 0, because GetPersistedDictionary clears code 1.
			lock(AdPlatformHub.StaticLock) {
				var dictionary = AdPlatformHub.GetPersistedDictionary(fileName, out errorCode);
				string value;
				dictionary.TryGetValue(key, out value);
				return value;
			}
		}

		internal static List<string> SearchPersistedDictionary(string fileName,
			string keyStartsWith, out int errorCode) {

			if(string.IsNullOrEmpty(fileName)) {
				throw new NullReferenceException(
					"AdPlatformHub.SearchPersistedDictionary: fileName may not be null or empty.");
			}
			if(string.IsNullOrEmpty(keyStartsWith)) {
				throw new NullReferenceException(
					"AdPlatformHub.SearchPersistedDictionary: keyStartsWith may not be null or empty.");
			}
			lock(AdPlatformHub.StaticLock) {
				var dictionary = AdPlatformHub.GetPersistedDictionary(fileName, out errorCode);
				var list = new List<string>();
				foreach(var key in dictionary.Keys) {
					// string.StartsWith with one string argument compares using the current
					// culture. Matching keys are returned in the dictionary's enumeration order,
					// or an empty list if none match.
					if(key.StartsWith(keyStartsWith)) {
						list.Add(key);
					}
				}
				return list;
			}
		}

		/// <summary>
		/// This method will return an empty Dictionary, never null.
		/// If fileName does not exist, an empty Dictionary will be returned.
		/// If there is an error reading it, an empty Dictionary will be
		/// returned and the errorCode will be non-zero.
		/// </summary>
		internal static SerializableDictionary<string,string> GetPersistedDictionary(string fileName, out int errorCode) {
			SerializableDictionary<string,string> persistedDictionary;
			lock(AdPlatformHub.StaticLock) {
				persistedDictionary = AdPlatformHub.readAppDataXmlPersisted(fileName,
					typeof(SerializableDictionary<string,string>), out errorCode)
						as SerializableDictionary<string,string>;
			}
			// Turning code 1 into 0 means callers see a missing file as an empty store rather than
			// an error; code 2 is kept.
			if(errorCode == 1) {
				// 1 is the indicator for file not found.
				errorCode = 0;
			}
			if(persistedDictionary != null) {
				return persistedDictionary;
			}
			return new SerializableDictionary<string,string>();
		}

		/// <summary>
		/// The non-zero error codes of the app data xml file methods.
		/// </summary>
		internal enum AppDataFileError {
			DeserializeFileError = 2,
			SerializeFileError = 2
		}

		/// <summary>
		/// This method returns 0 to indicate that fileName was written successfully.
		/// It returns 2 to indicate that some error occured trying to write fileName.
		/// </summary>
		internal static int PersistXmlAppDataFile(string fileName, object value) {
			if(string.IsNullOrEmpty(fileName)) {
				throw new NullReferenceException(
					"AdPlatformHub.PersistXmlAppDataFile: fileName may not be null or empty.");
			}
			lock(AdPlatformHub.StaticLock) {
				return AdPlatformHub.writeAppDataXmlPersisted(fileName, value);
			}
		}

		internal static Object RestoreXmlAppDataPersistedFile(string fileName, Type type, out int errorCode) {
			if(string.IsNullOrEmpty(fileName)) {
				throw new NullReferenceException(
					"AdPlatformHub.RestoreXmlAppDataPersistedFile: fileName may not be null or empty.");
			}
			// Unlike GetPersistedDictionary, this passes code 1 for a missing file or folder
			// through unchanged, and the result is null whenever errorCode is non-zero.
			lock(AdPlatformHub.StaticLock) {
				return readAppDataXmlPersisted(fileName, type, out errorCode);
			}
		}

		// This is our app data xml file persist method.
		// To get some object of type T use:
		// T myObject = readAppDataXmlPersisted(fileName, typeof(T), out errorCode) as T;
		// This method will return null to indicate that some kind of error
		// occured including fileName not existing.  Only null will be returned on
		// error.
		private static Object readAppDataXmlPersisted(string fileName, Type type,
			out int errorCode) {
			
			errorCode = 0;
			try {
				return DataStorageHelper.RestoreXmlObjectFromAppDataFile(
					true, // useRoamingStorage
					type, // type
					AdPlatformHub.AdAppDataStorageRootFolder, // rootSubDir
					null, // subFolderPath
					fileName, // fileName
					new Type[0] // extraTypes
					);
			} catch(FileNotFoundException) {
				// A missing file or folder is recorded as 1 without logging; only other exceptions
				// are logged, as 2.
				errorCode = 1;
			} catch(DirectoryNotFoundException) {
				errorCode = 1;
			} catch(Exception ex) {
				errorCode = 2;
				AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Warning, ex,
					"AdPlatformHub: Caught exception trying to read persisted Xml file. fileName=",
					fileName, ", type=", type
				);
			}
			return null;
		}
	
		/// <summary>
		/// Every exception from serialization is caught and logged, so callers only ever see 0 or 2
		/// from this method.
		/// </summary>
		private static int writeAppDataXmlPersisted(string fileName, object ser) {
			try {
				DataStorageHelper.SerializeXmlObjectToAppDataFile(
					true, // useRoamingStorage
					ser, // serializableObject
					AdPlatformHub.AdAppDataStorageRootFolder, // rootSubDir
					null, // subFolderPath
					fileName, // fileName
					new Type[0] // extraTypes
					);
				return 0;
			} catch(Exception ex) {
				AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Warning, ex,
					"AdPlatformHub: Caught exception trying to persist Xml file. fileName=",
					fileName, ", object=", ser
				);
				return 2;
			}
		}

		//////////////////
		// XML Helpers  //
		//////////////////

		/// <summary>
		/// NEVER pass a Type as a generic argument to this method.
		/// It will cause a subsequent XmlSerializer.Serialize call
		/// to fail.
		/// </summary>
		internal static string XmlSerializeObject<T>(T obj) {
			// A null object throws before any serializer is built; everything after this point
			// returns null on failure instead of throwing.
			if(obj == null) {
				throw new ArgumentNullException("AdPlatformHub.XmlSerializeObject: got null obj argument.");
			}
			using(var writer = new StringWriter()) {
				try {
					// The serializer is built for the static type T, not obj.GetType(). An object
					// whose runtime type is a subclass not declared to the serializer therefore
					// makes Serialize throw, which is caught below and yields null.
					var serializer = new XmlSerializer(typeof(T));
					serializer.Serialize(writer, obj);
					writer.Flush();
					return writer.ToString();
				} catch(Exception ex) {
					AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Warning,
						ex, "AdPlatformHub.XmlSerializeObject: caught exception trying to serialize an object of type ",
						typeof(T), ".");
					return null;
				}
			}
		}

		/// <summary>
		/// May return null.  Be careful.
		/// </summary>
		internal static T XmlDeSerializeObject<T>(string serializedObject) where T : class {
			if(string.IsNullOrEmpty(serializedObject)) {
				throw new ArgumentException(
					"AdPlatformHub.XmlDeSerializeObject: serializedObject argument is null or empty.");
			}
			// The serializer is built outside the try, so an exception from creating it for T
			// propagates to the caller rather than being logged.
			var serializer = new XmlSerializer(typeof(T));
			using(var reader = new StringReader(serializedObject)) {
				try {
					// The as cast gives null when the deserialized object is not a T, and that
					// case is logged the same way as a null result.
					var obj = serializer.Deserialize(reader) as T;
					if(obj == null) {
						AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Warning,
							"AdPlatformHub.XmlDeSerializeObject: got null result from XmlSerializer",
							" while deserializing an object of type ", typeof(T), ". serializedObject = ",
							serializedObject, ".");
						return default(T);
					}
					return obj;
				} catch(Exception ex) {
					AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Warning, ex,
						"AdPlatformHub.XmlDeSerializeObject: caught exception trying to deserialize an object of type ",
						typeof(T), ". serializedObject = ", serializedObject, ".");
					return default(T);
				}
			}
		}

		internal static readonly string AdServiceFileName = "AuctionDashboardService";
		internal static List<string> GetServiceOptions() {
			lock(AdPlatformHub.StaticLock) {
				try {
					// Looks in My Documents for the service file under three names in turn: no
					// extension, then .txt, then .txt.txt. The first one that exists is read.
					var fullFileName = Path.Combine(AdPlatformHub.MyDocumentsFolder, AdPlatformHub.AdServiceFileName);
					if(!File.Exists(fullFileName)) {
						fullFileName = Path.Combine(AdPlatformHub.MyDocumentsFolder, AdPlatformHub.AdServiceFileName + ".txt");
						if(!File.Exists(fullFileName)) {
							fullFileName = Path.Combine(AdPlatformHub.MyDocumentsFolder, AdPlatformHub.AdServiceFileName + ".txt.txt");
							if(!File.Exists(fullFileName)) {
								fullFileName = null;
							}
						}
					}
					if(fullFileName != null) {
						// Each UTF-8 line becomes one entry, blank lines included; e.g. a file
						// with lines "a", "" and "b" gives a list of three strings.
						var serviceOptions = File.ReadAllLines(fullFileName, Encoding.UTF8);
						if(serviceOptions != null) {
							return new List<string>(serviceOptions);
						}
					}
				} catch(FileNotFoundException) {
				} catch(DirectoryNotFoundException) {
				} catch(Exception ex) {
					AdClientDebugger.StaticLogger.LogAndPrint(ManagedLogger.LogLevel.Warning, ex,
						"AdPlatformHub: Caught exception trying to read ServiceOptions file.");
				}
				// No file found, or any read error, gives an empty list, never null.
				return new List<string>(0);
			}
		}

		/// <summary>
		/// Writes two uppercase hex digits per byte via "X2", e.g. {10, 255} becomes "0AFF". An
		/// empty array gives an empty string, and a null array throws.
		/// </summary>
		internal static string ByteArrayToHexString(byte[] arrInput) {
			StringBuilder sOutput = new StringBuilder(arrInput.Length * 2);
			for(int i = 0; i < arrInput.Length; i++) {
				sOutput.Append(arrInput[i].ToString("X2"));
			}
			return sOutput.ToString();
		}

		internal static byte[] HexStringToByteArray(string hexString) {
			// Odd lengths are rejected up front because each byte needs exactly two characters.
			if(hexString.Length % 2 != 0) {
				throw new ArgumentException(
					"HexStringToByteArray: hexString is expected to have an even number of characters (Length="
						+ hexString.Length + ").", "hexString");
			}
			Byte[] bytes = new Byte[hexString.Length / 2];
			// Reads character pairs, e.g. "0AFF" gives bytes 0x0A and 0xFF. A pair that is not hex
			// makes Byte.Parse throw FormatException.
			for(int i = 0, j = 0; i < hexString.Length - 1; i = i + 2, j++) {
				bytes[j] = Byte.Parse(hexString.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);
			}
			return bytes;
		}

		//////////////////
		// Hash Helpers //
		//////////////////
		
		internal static byte[] CreateMd5Hash(string input) {
			// Returns the 16-byte MD5 digest of the UTF-8 bytes of input; ByteArrayToHexString
			// turns that into 32 hex characters.
			using(var md5Hash = MD5.Create()) {
				return md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));		
			}
		}
		
		internal static class ClickSendEvent {
			
			/// <summary>
			/// Each click sends a button-down event and then the matching button-up, both with zero
			/// coordinate and data arguments, so together they form one complete click.
			/// </summary>
			internal static void LeftClick() {
				UnsafeNativeMethods.mouse_event(UnsafeNativeMethods.MOUSEEVENTF_LEFTDOWN, 0, 0, 0, new IntPtr(0));
				UnsafeNativeMethods.mouse_event(UnsafeNativeMethods.MOUSEEVENTF_LEFTUP,   0, 0, 0, new IntPtr(0));
			}

			internal static void RightClick() {
				UnsafeNativeMethods.mouse_event(UnsafeNativeMethods.MOUSEEVENTF_RIGHTDOWN, 0, 0, 0, new IntPtr(0));
				UnsafeNativeMethods.mouse_event(UnsafeNativeMethods.MOUSEEVENTF_RIGHTUP,   0, 0, 0, new IntPtr(0));
			}

			internal static void MiddleClick() {
				UnsafeNativeMethods.mouse_event(UnsafeNativeMethods.MOUSEEVENTF_MIDDLEDOWN, 0, 0, 0, new IntPtr(0));
				UnsafeNativeMethods.mouse_event(UnsafeNativeMethods.MOUSEEVENTF_MIDDLEUP,   0, 0, 0, new IntPtr(0));
			}
		}
		
		internal static class AdProcessHelper {
			/// <summary>
			/// The ad argument must have a chart form, because its handle becomes the parent of any
			/// shell error dialog.
			/// </summary>
			internal static void Start(string path, NinjaTrader.Indicator.AuctionDashboard ad) {
				var process = new Process();
				process.StartInfo.FileName = path;
				process.StartInfo.UseShellExecute = true;
				process.StartInfo.ErrorDialog = true;
				process.StartInfo.ErrorDialogParentHandle = ad.AdChartForm.Handle;
				// Needed for Exited to be raised when the started process ends.
				process.EnableRaisingEvents = true;
				EventHandler exitedHandler = null;
				// Runs on exit or on disposal. It unhooks itself from both events first, so the
				// Disposed event raised by the Dispose call below does not run it a second time.
				exitedHandler = (sender, e) => {
					process.Exited -= exitedHandler;
					process.Disposed -= exitedHandler;
					process.Dispose();
					ad.AdDisposeOnTermination(process, false);
				};
				process.Exited += exitedHandler;
				process.Disposed += exitedHandler;
				// Called with true before Start and with false from the handler, so the two calls
				// bracket the process's lifetime.
				ad.AdDisposeOnTermination(process, true);
				process.Start();
			}
		}
	}
}
