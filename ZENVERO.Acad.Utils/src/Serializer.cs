/*
 * Stores a Zoning model in an AutoCAD drawing and reads it back. On save, the model is turned into
 * JSON, and its UTF-8 bytes are split into binary chunks of at most 127 bytes inside a
 * ResultBuffer. That buffer is kept as an Xrecord under a keyword in a named dictionary below the
 * drawing's named objects dictionary. Loading first tries the JSON record under the suffixed
 * keyword; if there is none, it reads the older record under the plain name with BinaryFormatter,
 * or else converts it to JSON through an external decoder process. Each read or write runs in its
 * own transaction, which is committed only on success.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Media.Animation;
using ZENVERO.Models;
using ZENVERO.Models.Models;
using Newtonsoft.Json;
using System;
using System.Text;

namespace ZENVERO.Acad.Utils
{
    public static class Serializer
    {
        /// <summary>
        /// The runtime type's short name becomes the base keyword, so LoadFromDwg must be given
        /// that same name to find the record.
        /// </summary>
        public static void SaveToDwg(Database database, object obj)
        {
            SaveToDwg(database, obj, obj.GetType().Name);
        }
        public static void SaveToDwg(Database db, object obj, string objName)
        {
            const int blockSize = 127; // Xrecord Data contains groups 1004 for up to 127 bytes.

            #region Addition 2025
            // The suffix keeps JSON records apart from older records stored under the bare name,
            // which LoadFromDwg_V1 still reads.
            string keyword = objName + "2025";

            Zoning zoning = obj as Zoning;

            // This is the counterpart of the AfterImport call that both load paths make after
            // deserializing.
            zoning.BeforeExport();

            string serializedZoning = JsonConvert.SerializeObject(zoning);

            // Example: 300 bytes of JSON become one 1001 name entry followed by 1004 chunks of
            // 127, 127 and 46 bytes.
            ResultBuffer result = MemoryStreamToResultBuffer(Encoding.UTF8.GetBytes(serializedZoning), keyword);

            // Any record already stored under this keyword is replaced.
            SetResultBufferInDict(db, keyword, result);
            #endregion
        }

        /// <summary>
        /// tempPath is used only by the older-format fallback.
        /// </summary>
        public static object LoadFromDwg(Database db, string objName, string tempPath)
        {
            string keyword = objName + "2025";


            object obj = null;
            // The fallback runs only when no suffixed record exists; if a suffixed record exists
            // but fails to parse, the exception propagates instead.
            obj = LoadFromDwg_V2025(db, keyword);

            if (obj == null)
                obj = LoadFromDwg_V1(db, objName, tempPath);

            return obj;
        }

        /// <summary>
        /// Reads a record stored under the bare name, trying BinaryFormatter first and then the
        /// external converter.
        /// </summary>
        public static object LoadFromDwg_V1(Database db, string objName, string tempPath)
        {
            object obj = null;
            //Get res buff
            ResultBuffer result = GetResultBufferInDict(db, objName);
            if (result != null)
            {
                var ms = ResultBufferToMemoryStream(result);

                // Any exception here sends the same bytes to the external converter below.
                try
                {
                    BinaryFormatter bw = new BinaryFormatter { Binder = new ZoningBinder() };
                    obj = bw.Deserialize(ms);
                }
                catch (Exception)
                {
                    try
                    {
                        #region Conversion zonage

                        string tempFile = Path.Combine(tempPath, objName + ".in");
                        string tempFileOut = Path.Combine(tempPath, objName + ".out");

                        // Deleting old files first means that if the converter writes nothing, the
                        // later read fails instead of picking up an earlier run's output.
                        File.Delete(tempFile);
                        File.Delete(tempFileOut);

                        using (FileStream fileStream = new FileStream(tempFile, FileMode.Create, FileAccess.Write))
                        {
                            byte[] tabBuffer = new byte[ms.Length];
                            // The stream must be rewound because the failed deserialization
                            // attempt already moved its position.
                            ms.Position = 0;
                            ms.Read(tabBuffer, 0, (int)ms.Length);
                            fileStream.Write(tabBuffer, 0, tabBuffer.Length);
                            ms.Close();
                        }

                        // This resolves to a DecodeZoning folder inside the parent of the folder
                        // that holds this assembly.
                        var decodeZoningExePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"..", @"DecodeZoning", @"DecodeZoning.Exe");



                        // Each path is quoted so that paths containing spaces still reach the
                        // converter as exactly two arguments.
                        string strCmdLine = "\"" + tempFile + "\" \"" + tempFileOut + "\"";

                        // Waiting for exit ensures the output file is fully written before it is
                        // read.
                        Process.Start(new ProcessStartInfo(decodeZoningExePath)
                        {
                            UseShellExecute = true,
                            Arguments = strCmdLine,
                        }).WaitForExit();

                        Zoning zoning = JsonConvert.DeserializeObject<Zoning>(File.ReadAllText(tempFileOut));
                        zoning.AfterImport();
                        #endregion

                        obj = zoning;
                    }
                    catch (Exception)
                    {
                        // The message is shown and the exception is rethrown, so the caller still
                        // sees the failure.
                        MessageBox.Show("Impossible de lire - probleme de compatibilité");
                        throw;
                    }

                }
            }

            return obj;
        }

        /// <summary>
        /// objName must already include the suffix. The method returns null only when no record
        /// exists.
        /// </summary>
        public static object LoadFromDwg_V2025(Database db, string objName)
        {
            object obj = null;

            ResultBuffer result = GetResultBufferInDict(db, objName);
            if (result != null)
            {
                // The chunks are joined back into the original UTF-8 JSON bytes.
                byte[] tabByte = ResultBufferToMemoryStream(result).ToArray();

                Zoning zoning = JsonConvert.DeserializeObject<Zoning>(Encoding.UTF8.GetString(tabByte));
                zoning.AfterImport();
                obj = zoning;
            }
            return obj;
        }

        private static ResultBuffer GetResultBufferInDict(Database db, string keyword)
        {
            ResultBuffer result;
            using (Transaction t = db.TransactionManager.StartTransaction())
            {
                //---get the dictionary id---  
                ObjectId dictId = GetDictionnaryId(db, t, "ZENVERO", true);
                if (dictId.IsNull)
                {
                    //no Dictionary found
                    return null;
                }
                ////---get the dictionary with read access----  
                DBDictionary dict = t.GetObject(dictId, OpenMode.ForRead) as DBDictionary;
                if (dict == null)
                {
                    //no dictionary, yet...
                    return null;
                }
                //---check that the keyword stored in one of the dictionary's sub item---  
                if (!dict.Contains(keyword))
                {
                    //the specified sub keyword does not exist 
                    return null;
                }
                //---get the xrecord that stores the data---  
                Xrecord xRecord = t.GetObject(dict.GetAt(keyword), OpenMode.ForRead) as Xrecord;
                if (xRecord == null)
                {
                    return null;
                }
                //---get the value---  
                result = xRecord.Data;

                // The transaction is committed only when data is found. On every early return it
                // is disposed uncommitted, which aborts it, so a dictionary created by
                // GetDictionnaryId during a read is not kept.
                t.Commit();
            }
            return result;
        }


        private static MemoryStream ResultBufferToMemoryStream(ResultBuffer resBuf)
        {
            MemoryStream ms = new MemoryStream();
            TypedValue[] values = resBuf.AsArray();

            // Index 0 holds the 1001 application-name entry and is skipped. Every later entry must
            // carry a byte array, or the cast throws.
            for (int i = 1; i < values.Length; i++)
            {
                byte[] bytes = (byte[])values[i].Value;
                ms.Write(bytes, 0, bytes.Length);
            }

            ms.Position = 0;
            return ms;
        }

        /// <summary>
        /// This produces the same layout as the byte-array overload below, taking its bytes from
        /// the stream's full contents regardless of the stream's position.
        /// </summary>
        private static ResultBuffer MemoryStreamToResultBuffer(MemoryStream ms, string appName)
        {
            // Create a ResultBuffer object and add the application name to code 1001.
            ResultBuffer resBuf = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appName));

            // Get data from MemoryStream and write them to code 1004 bytes chunks.
            byte[] result = ms.ToArray();
            // Example: 254 bytes give two chunks, covering bytes 0 to 126 and bytes 127 to 253; an
            // empty input gives only the name entry.
            for (int i = 0; i < result.Length; i += 127)
            {
                int byteCount = Math.Min(result.Length - i, 127);
                byte[] bytes = new byte[byteCount];
                for (int j = 0; j < byteCount; j++)
                {
                    bytes[j] = result[i + j];
                }
                resBuf.Add(new TypedValue((int)DxfCode.ExtendedDataBinaryChunk, bytes));
            }

            return resBuf;
        }

        /// <summary>
        /// SaveToDwg uses this overload.
        /// </summary>
        private static ResultBuffer MemoryStreamToResultBuffer(byte[] result, string appName)
        {
            // Create a ResultBuffer object and add the application name to code 1001.
            ResultBuffer resBuf = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appName));

            // Write data to code 1004 bytes chunks.
            for (int i = 0; i < result.Length; i += 127)
            {
                int byteCount = Math.Min(result.Length - i, 127);
                byte[] bytes = new byte[byteCount];
                for (int j = 0; j < byteCount; j++)
                {
                    bytes[j] = result[i + j];
                }
                resBuf.Add(new TypedValue((int)DxfCode.ExtendedDataBinaryChunk, bytes));
            }

            return resBuf;
        }

        private static void SetResultBufferInDict(Database database, string keyword, ResultBuffer resbuf)
        {
            //Create new xrecord and insert a result buffer, which will then be written to the dictionary
            Xrecord xRecord = new Xrecord();
            xRecord.Data = resbuf;
            using (Transaction t = database.TransactionManager.StartTransaction())
            {
                //---get the dictionary id---  
                ObjectId dictId = GetDictionnaryId(database, t, "ZENVERO", true);
                // If the dictionary cannot be found or created, the method returns without
                // committing, so nothing is saved.
                if (dictId.IsNull)
                {
                    //no Dictionary
                    return;
                }
                //---get the dictionary with write access----  
                DBDictionary dict = t.GetObject(dictId, OpenMode.ForWrite) as DBDictionary;
                if (dict == null)
                {
                    //no dictionary, yet...
                    return;
                }
                //---if the keyword exists, remove it---  
                if (dict.Contains(keyword))
                {
                    dict.Remove(keyword);
                }
                dict.SetAt(keyword, xRecord);
                // A newly created object must be registered with the transaction so that it is
                // committed along with the dictionary entry.
                t.AddNewlyCreatedDBObject(xRecord, true);

                t.Commit();
            }
        }

        /// <summary>
        /// Returns ObjectId.Null when the named objects dictionary cannot be opened, when the key
        /// is absent and createIfNotFound is false, or when creation throws; callers treat Null as
        /// having no dictionary.
        /// </summary>
        private static ObjectId GetDictionnaryId(Database database, Transaction transaction, string dictionaryKey, bool createIfNotFound)
        {
            // create a named dictionary under NOD
            ObjectId dictionaryId = ObjectId.Null;
            DBDictionary namedObjectsDict = transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
            if (namedObjectsDict == null)
            {
                // no NOD
                return dictionaryId;
            }
            //---check the dictionary and create it if it does not exist---  
            if (namedObjectsDict.Contains(dictionaryKey))
            {
                dictionaryId = namedObjectsDict.GetAt(dictionaryKey);
            }
            else if (createIfNotFound)
            {
                // create a named dictionary
                DBDictionary dictionary = new DBDictionary();
                try
                {
                    // The named objects dictionary was opened ForRead, so it must be upgraded
                    // before SetAt and is downgraded afterwards.
                    namedObjectsDict.UpgradeOpen();
                    dictionaryId = namedObjectsDict.SetAt(dictionaryKey, dictionary);
                    transaction.AddNewlyCreatedDBObject(dictionary, true);
                    namedObjectsDict.DowngradeOpen();
                }
                catch (Exception)
                {
                    // fail
                    return ObjectId.Null;
                }
            }

            return dictionaryId;
        }
    }
}
