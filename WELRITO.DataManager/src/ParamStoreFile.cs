using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DotNet.Log4Net.LogBuilder;
using Rcdb2CLR;
using WELRITO.Archives;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DataConvertService;
using WELRITO.Data.DataParseService;
using WELRITO.Data.ProductDataService;

namespace WELRITO.DataManager
{
    /// <summary>
    /// A parameter store on disk: "&lt;Key&gt;.hps", a zip of the store's header (psHeader.data, the
    /// ParamStore as XML) and one RCDB file per product file, named by the file's id. A store made
    /// from one database file has that file's id as its Key, so its data file has the same name as
    /// the unpacked folder.
    /// </summary>
    public static class ParamStoreFile
    {
        /// <summary>
        /// Writes the store into folder and returns the path of the .hps, or null on failure.
        /// </summary>
        public static string Save(ParamStore store, string folder)
        {
            var storeFolder = Path.Combine(folder, store.Key);
            Directory.CreateDirectory(storeFolder);

            var files = new List<string>();
            var header = Path.Combine(storeFolder, FileNames.ParamStoreHeaderFile);
            if (!TemplateFile.SerialObjectFile(header, store))
            {
                return null;
            }
            files.Add(header);

            foreach (var productFile in store.ProductFiles)
            {
                var path = Path.Combine(storeFolder, productFile.Id.ToString());
                if (!SaveRCDBFile(productFile, path))
                {
                    return null;
                }
                files.Add(path);
            }

            var hpsPath = Path.Combine(folder, store.Key + FileExtension.ParamStore);
            if (File.Exists(hpsPath))
            {
                File.Delete(hpsPath);
            }
            return ZipFileHelper.CreateZipFile(files, hpsPath) ? hpsPath : null;
        }

        /// <summary>
        /// Reads a .hps written by Save, unpacking it under tempFolder. Returns null when the file
        /// cannot be unpacked or has no header.
        /// </summary>
        public static ParamStore Load(string hpsPath, string tempFolder)
        {
            var storeFolder = Path.Combine(tempFolder, Path.GetFileNameWithoutExtension(hpsPath));
            if (!ZipFileHelper.UnZipFile(hpsPath, storeFolder))
            {
                return null;
            }

            var store = TemplateFile.DeserialObjectFile<ParamStore>(Path.Combine(storeFolder, FileNames.ParamStoreHeaderFile));
            if (store == null)
            {
                return null;
            }

            var dataFiles = Directory.GetFiles(storeFolder)
                .Where(x => Path.GetFileName(x) != FileNames.ParamStoreHeaderFile)
                .OrderBy(x => x, StringComparer.Ordinal);
            foreach (var path in dataFiles)
            {
                var productFile = LoadRCDBFile(path);
                if (productFile != null)
                {
                    store.ProductFiles.Add(productFile);
                }
            }
            return store;
        }

        /// <summary>
        /// One store per RCDB file that parses, keyed by its file id, with the 2D table link data
        /// applied across all of them.
        /// </summary>
        public static List<ParamStore> LoadRCDBFiles(List<string> rcdbFiles)
        {
            var productFiles = rcdbFiles.Select(LoadRCDBFile).Where(x => x != null).ToList();
            DataParserService.Instance.UpdateTable2DLinkData(productFiles, true);

            return productFiles.Select(x =>
            {
                var store = new ParamStore(ParamBase.ModelNumber, x.Id.ToString());
                store.ProductFiles.Add(x);
                return store;
            }).ToList();
        }

        /// <summary>
        /// The product file as RCDB bytes (ParamDataConverter, then Rcdb2.Serialize).
        /// </summary>
        public static bool SaveRCDBFile(ProductFile productFile, string path)
        {
            try
            {
                var rcdb = ParamDataConverter.ConvertProductFile(productFile);
                if (rcdb == null)
                {
                    Logger.Error("SaveRCDBFile: file " + productFile.Id + " could not be converted.");
                    return false;
                }
                using (rcdb)
                {
                    byte[] data = null;
                    var size = rcdb.Serialize(ref data);
                    if (data == null || size <= 0)
                    {
                        return false;
                    }
                    File.WriteAllBytes(path, data.Take(size).ToArray());
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("SaveRCDBFile error : " + ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// Parses one RCDB file against the model database; null when it does not parse.
        /// </summary>
        public static ProductFile LoadRCDBFile(string path)
        {
            try
            {
                var rcdb = new Rcdb2();
                if (rcdb.LoadRcdb(File.ReadAllBytes(path)) != 0)
                {
                    Logger.Error("LoadRCDBFile: " + path + " is no RCDB file.");
                    return null;
                }
                return DataParserService.Instance.ParseRcdb(rcdb);
            }
            catch (Exception ex)
            {
                Logger.Error("LoadRCDBFile error : " + path + " " + ex.Message, ex);
                return null;
            }
        }
    }
}
