using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DotNet.Log4Net.LogBuilder;
using Ionic.Zip;
using WELRITO.Archives;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataManager
{
    /// <summary>
    /// The template header list: FileManager.TemplateHeaderXmlPath holds the headers of all saved
    /// templates (a List of TemplateBase as XML) so that the program need not open every .tpl at
    /// start. DataCenter.TemplateHeaderFiles is its copy in memory.
    /// </summary>
    public static class TemplateHeaderFile
    {
        /// <summary>
        /// Writes DataCenter's headers to the header XML.
        /// </summary>
        public static bool IntialHeaderXML()
        {
            Directory.CreateDirectory(FileManager.TemplateFolder);
            List<TemplateBase> headers;
            lock (DataCenter.Instance.TemplateHeaderFiles)
            {
                headers = DataCenter.Instance.TemplateHeaderFiles.ToList();
            }
            return TemplateFile.SerialObjectFile(FileManager.TemplateHeaderXmlPath, headers);
        }

        /// <summary>
        /// True when the header list in memory is out of step with the saved templates: a
        /// template file without a header, or a header without its file.
        /// </summary>
        public static bool IsNeedInitialHeaderXML()
        {
            var fileGuids = GetTemplateFiles().Select(Path.GetFileNameWithoutExtension).ToList();
            List<string> headerGuids;
            lock (DataCenter.Instance.TemplateHeaderFiles)
            {
                headerGuids = DataCenter.Instance.TemplateHeaderFiles
                    .Select(x => (x.Guid ?? string.Empty).Replace(" ", "_")).ToList();
            }
            return fileGuids.Count != headerGuids.Count || fileGuids.Except(headerGuids).Any();
        }

        /// <summary>
        /// The headers read from every saved template file; files without a readable header are
        /// left out.
        /// </summary>
        public static List<TemplateBase> LoadAllHeaders()
        {
            return GetTemplateFiles().Select(LoadHeadFileFromFilePath).Where(x => x != null).ToList();
        }

        /// <summary>
        /// Reads only the header entry of a .tpl; null when it has none.
        /// </summary>
        public static TemplateBase LoadHeadFileFromFilePath(string filePath)
        {
            var tempFolder = ZipFileHelper.GetTempPath();
            try
            {
                using (var zip = ZipFile.Read(filePath))
                {
                    var entry = zip[FileNames.TemplateHeaderFile];
                    if (entry == null)
                    {
                        return null;
                    }
                    entry.Extract(tempFolder, ExtractExistingFileAction.OverwriteSilently);
                }
                return TemplateFile.DeserialObjectFile<TemplateBase>(Path.Combine(tempFolder, FileNames.TemplateHeaderFile));
            }
            catch (Exception ex)
            {
                Logger.Error("LoadHeadFileFromFilePath error : " + filePath + " " + ex.Message, ex);
                return null;
            }
            finally
            {
                try
                {
                    Directory.Delete(tempFolder, true);
                }
                catch (Exception)
                {
                }
            }
        }

        private static string[] GetTemplateFiles()
        {
            if (!Directory.Exists(FileManager.TemplateFolder))
            {
                return new string[0];
            }
            return Directory.GetFiles(FileManager.TemplateFolder, "*" + FileExtension.Template);
        }
    }
}
