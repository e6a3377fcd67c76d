/*
 * Saves objects as XML files and reads them back, either under the user's roaming or local
 * application-data folder or under a folder the caller gives. Each save and restore pair builds
 * the same path, <folder>\<fileName>.xml, so a restore must get the same roaming flag, root,
 * folder and name as the save did. Saving null deletes the file instead of writing it. Restoring a
 * zero-length file yields null, and restoring a missing file throws FileNotFoundException.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Com.CalriNo.Util
{
    internal static class DataStorageHelper
    {
        /// <summary>
        /// Picks ApplicationData when roaming is true and LocalApplicationData otherwise, then
        /// appends the root and, unless folderPath is null, the folder; e.g. roaming false, root
        /// "App", folder null gives &lt;LocalApplicationData&gt;\App.
        /// </summary>
        internal static string GetAppDataFolderPath (bool roaming, string applicationRootPath, string folderPath)
        {
            return (folderPath == null) 
                    ? Path.Combine (Environment.GetFolderPath (roaming ? Environment.SpecialFolder.ApplicationData : Environment.SpecialFolder.LocalApplicationData),
                                    applicationRootPath)
                    : Path.Combine (Environment.GetFolderPath (roaming ? Environment.SpecialFolder.ApplicationData : Environment.SpecialFolder.LocalApplicationData),
                                    applicationRootPath, folderPath);
        }

        // Note: the AppData folder can get a bit convoluted, such as C:\Users\<user>\AppData\Roaming\<application>\AccountInfo,
        // so we want to create the directory path if there's an object to serialize

        internal static void SerializeXmlObjectToAppDataFile (bool roaming, object xmlSerializableObject, 
                                                                string applicationRootPath, string folderPath, string fileName, params Type[] extraTypes)
        {
            // Only the folder path is built here; the directory is created only when there is an
            // object to write, so deleting never creates empty folders.
            string pathName = GetAppDataFolderPath (roaming, applicationRootPath, folderPath);

            if (xmlSerializableObject != null)
                Directory.CreateDirectory (pathName);

            pathName = Path.Combine (pathName, fileName + ".xml");

            // A null object means delete: File.Delete does not throw for a missing file, and the
            // catch clauses absorb a missing folder, so clearing absent data does not throw.
            if (xmlSerializableObject == null)
            {
                try { File.Delete (pathName); } catch (FileNotFoundException) { } catch (DirectoryNotFoundException) { }   // delete serialized info file, ignore if not found
            }
            else
                using (FileStream fs = File.Create (pathName))
                {
                    // File.Create truncates any existing file; the serializer is built from the
                    // object's runtime type, and extraTypes must list any further types it has to
                    // know, such as derived types held in base-typed members.
                    new XmlSerializer (xmlSerializableObject.GetType (), extraTypes).Serialize (fs, xmlSerializableObject);
                    fs.Flush();
                }
        }

        internal static object RestoreXmlObjectFromAppDataFile (bool roaming, Type returnedType, string applicationRootPath, string folderPath, 
                                                                    string fileName, params Type[] extraTypes)
        {
            string pathName = Path.Combine (GetAppDataFolderPath (roaming, applicationRootPath, folderPath), fileName + ".xml");

            if (!File.Exists (pathName))
                throw new FileNotFoundException ("DataStorageHelper.RestoreXmlObjectFromAppDataFile: file not found: " + pathName);

            if (new FileInfo (pathName).Length == 0)    // file is empty
                return null;

            object obj = null;
            using (FileStream fs = File.OpenRead (pathName))
            {
                // DTDs are prohibited, so a document containing one makes the reader throw
                // XmlException, and with no resolver no external resources are fetched;
                // returnedType must match the type that was written.
                using (XmlReader reader = XmlReader.Create (fs, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    obj = new XmlSerializer (returnedType, extraTypes).Deserialize (reader);
                fs.Flush();
            }
            return obj;
        }


        /// <summary>
        /// Works like the AppData variant but uses folderPath as given; the folder is created only
        /// in the write branch.
        /// </summary>
        internal static void SerializeXmlObjectToFile (object xmlSerializableObject, string folderPath, string fileName, params Type[] extraTypes)
        {
            string pathName = Path.Combine (folderPath, fileName + ".xml");

            if (xmlSerializableObject == null)
            {
                try { File.Delete (pathName); } catch (FileNotFoundException) { } catch (DirectoryNotFoundException) { }    // delete serialized info file, ignore if not found
            }
            else
            {
                Directory.CreateDirectory (folderPath);
                using (FileStream fs = File.Create (pathName))
                {
                    new XmlSerializer (xmlSerializableObject.GetType(), extraTypes).Serialize (fs, xmlSerializableObject);
                    fs.Flush();
                }
            }
        }

        /// <summary>
        /// Reads from a folder the caller gives, with the same results as the AppData restore: a
        /// missing file throws, an empty file returns null, otherwise the deserialized object,
        /// which the caller casts to returnedType.
        /// </summary>
        internal static object RestoreXmlObjectFromFile (Type returnedType, string folderPath, string fileName, params Type[] extraTypes)
        {                                                                          
            string pathName = Path.Combine (folderPath, fileName + ".xml");

            if (!File.Exists (pathName))
                throw new FileNotFoundException ("DataStorageHelper.RestoreXmlObjectFromFile: file not found: " + pathName);

            if (new FileInfo (pathName).Length == 0)    // file is empty
                return null;

            object obj = null;
            using (FileStream fs = File.OpenRead (pathName))
            {
                using (XmlReader reader = XmlReader.Create (fs, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    obj = new XmlSerializer (returnedType, extraTypes).Deserialize (reader);
                fs.Flush();
            }
            return obj;
        }
    }
}
