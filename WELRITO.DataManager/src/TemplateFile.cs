/*
 * Saves and loads templates as zip archives. Save writes the header as XML and each parameter
 * store as an .hps into a temporary folder, then zips them to the target path. Loading reverses
 * this: it unzips to a temporary folder, reads the header, reads every .hps back into stores
 * ordered by numeric key, and rebuilds the 2D table link data. The temporary folder is removed in
 * a finally block on both paths. The XML helpers log errors and return false or null instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Archives;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DataParseService;

namespace WELRITO.DataManager
{
    /// <summary>
    /// A template on disk (.tpl): a zip of the template's header (tpHeader.data, the TemplateBase
    /// as XML) and one .hps per parameter store (see ParamStoreFile). Saved templates live in
    /// FileManager's Templates folder under their Guid.
    /// </summary>
    public static class TemplateFile
    {
        public static bool Save(TemplateBase template)
        {
            // The zip is created inside this folder, and CreateDirectory does nothing when the
            // folder already exists.
            Directory.CreateDirectory(FileManager.TemplateFolder);
            return Save(template, FileManager.GetTemplateFilePath(template.Guid));
        }

        public static bool Save(TemplateBase template, string filePath)
        {
            var tempFolder = ZipFileHelper.GetTempPath();
            try
            {
                var files = new List<string>();
                var header = Path.Combine(tempFolder, FileNames.TemplateHeaderFile);
                // The header goes first, so a template whose header cannot be serialized yields no
                // archive; the finally block still clears the temporary folder.
                if (!SerialObjectFile(header, template))
                {
                    return false;
                }
                files.Add(header);

                // Same order as ParamStore.DeepNBClone: the 2D table link data goes back into the
                // linked tables before the files are encoded.
                var productFiles = template.ParamStores.SelectMany(x => x.ProductFiles).ToList();
                // The update runs only when some product file has both a 2D table and tables. It
                // passes false, where LoadParamStores passes true after reading.
                if (productFiles.Any(x => x.Table2D != null && x.Tables != null))
                {
                    DataParserService.Instance.UpdateTable2DLinkData(productFiles, false);
                }

                foreach (var store in template.ParamStores)
                {
                    // One store that fails to save ends the whole save before anything at filePath
                    // is touched, so an existing .tpl stays as it was.
                    var hps = ParamStoreFile.Save(store, tempFolder);
                    if (hps == null)
                    {
                        return false;
                    }
                    files.Add(hps);
                }

                // The old archive is removed only after every part has been written, just before
                // the new zip is created.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                return ZipFileHelper.CreateZipFile(files, filePath);
            }
            catch (Exception ex)
            {
                Logger.Error("TemplateFile.Save error : " + ex.Message, ex);
                return false;
            }
            finally
            {
                DeleteFolder(tempFolder);
            }
        }

        public static TemplateBase Load(string guid, TemplateOperatePermission permission)
        {
            return LoadFromFilePath(FileManager.GetTemplateFilePath(guid), permission);
        }

        /// <summary>
        /// The whole template, header and parameter stores; null when the file cannot be read.
        /// </summary>
        public static TemplateBase LoadFromFilePath(string filePath, TemplateOperatePermission permission)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }
            var tempFolder = ZipFileHelper.GetTempPath();
            try
            {
                // A failed unzip returns null, and the finally block still deletes the temporary
                // folder.
                if (!ZipFileHelper.UnZipFile(filePath, tempFolder))
                {
                    return null;
                }
                var template = DeserialObjectFile<TemplateBase>(Path.Combine(tempFolder, FileNames.TemplateHeaderFile));
                if (template == null)
                {
                    return null;
                }
                // The permission is not read from the file; the caller sets it on each load.
                template.OperatePermission = permission;
                template.ParamStores = LoadParamStores(tempFolder);
                return template;
            }
            finally
            {
                DeleteFolder(tempFolder);
            }
        }

        /// <summary>
        /// Fills the parameter stores of a template header from its saved file.
        /// </summary>
        public static bool LoadParamStorFromFilePath(TemplateBase template)
        {
            // The whole file is read again, header included, but only the stores are copied onto
            // the given template, so its in-memory header fields are kept.
            var loaded = LoadFromFilePath(FileManager.GetTemplateFilePath(template.Guid), template.OperatePermission);
            if (loaded == null)
            {
                return false;
            }
            template.ParamStores = loaded.ParamStores;
            return true;
        }

        public static bool Delete(TemplateBase template)
        {
            var path = FileManager.GetTemplateFilePath(template.Guid);
            try
            {
                // A template whose file is already missing counts as deleted and returns true.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("TemplateFile.Delete error : " + ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// Writes the template's product files as plain RCDB files into the folder, one per file,
        /// named by the file's id.
        /// </summary>
        public static bool SaveRCDB(TemplateBase template, string folder)
        {
            Directory.CreateDirectory(folder);
            // All stops at the first product file that fails, so later files are not written. A
            // template with no product files returns true.
            return template.ParamStores.SelectMany(x => x.ProductFiles)
                .All(x => ParamStoreFile.SaveRCDBFile(x, Path.Combine(folder, x.Id.ToString())));
        }

        /// <summary>
        /// A template made from the RCDB files of a folder, one parameter store per file.
        /// </summary>
        public static TemplateBase LoadRCDBFile(string rcdbDir)
        {
            if (!Directory.Exists(rcdbDir))
            {
                return null;
            }
            var template = new TemplateBase();
            // Every file in the folder is passed on without an extension filter. The template's
            // model number, name and type are left unset.
            template.ParamStores = ParamStoreFile.LoadRCDBFiles(Directory.GetFiles(rcdbDir).ToList());
            return template;
        }

        public static bool SerialObjectFile<T>(string filePath, T data)
        {
            try
            {
                // FileMode.Create truncates an existing file, so an older, longer XML leaves no
                // tail behind.
                using (var fs = new FileStream(filePath, FileMode.Create))
                {
                    new XmlSerializer(typeof(T)).Serialize(fs, data);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("SerialObjectFile error : " + ex.Message, ex);
                return false;
            }
        }

        public static T DeserialObjectFile<T>(string filePath) where T : class
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    return null;
                }
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    // The "as T" cast gives null when the root does not deserialize to T. Like a
                    // missing file, this reaches the caller's null check.
                    return new XmlSerializer(typeof(T)).Deserialize(fs) as T;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("DeserialObjectFile error : " + ex.Message, ex);
                return null;
            }
        }

        private static List<ParamStore> LoadParamStores(string folder)
        {
            // Stores are sorted by numeric key with non-numeric keys last, then by ordinal key.
            // For example, keys "12", "3" and "abc" come out as 3, 12, abc.
            var stores = Directory.GetFiles(folder, "*" + FileExtension.ParamStore)
                .Select(x => ParamStoreFile.Load(x, folder))
                .Where(x => x != null)
                .OrderBy(x => int.TryParse(x.Key, out var id) ? id : int.MaxValue)
                .ThenBy(x => x.Key, StringComparer.Ordinal)
                .ToList();
            var productFiles = stores.SelectMany(x => x.ProductFiles).ToList();
            // The link data is rebuilt with true once all stores are read, mirroring Save's false
            // before encoding.
            DataParserService.Instance.UpdateTable2DLinkData(productFiles, true);
            return stores;
        }

        private static void DeleteFolder(string folder)
        {
            try
            {
                if (Directory.Exists(folder))
                {
                    // A failed delete is logged and swallowed, so cleanup cannot replace the
                    // result that Save or LoadFromFilePath returns.
                    Directory.Delete(folder, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("DeleteFolder error : " + ex.Message, ex);
            }
        }
    }
}
