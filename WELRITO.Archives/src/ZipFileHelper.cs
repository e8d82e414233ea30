using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using LogBuilder = DotNet.Log4Net.LogBuilder;

namespace WELRITO.Archives
{
    public static class ZipFileHelper
    {
        #region Zip file check
        private static bool CheckZip(string filePath)
        {
            return ZipFile.CheckZip(filePath);
        }
        #endregion

        /// <summary>
        /// Check Password of the zip file
        /// </summary>
        /// <param name="filePath">Full path of the zip file</param>
        /// <param name="unZipPassword">The password of zip file.</param>
        /// <returns>true: correct, false: incorrect</returns>
        public static bool CheckZipPassword(string filePath, string unZipPassword = null)
        {
            return ZipFile.CheckZipPassword(filePath, unZipPassword);
        }

        #region Create Zip File

        /// <summary>
        /// Create a new zip file
        /// With all files placed at the root of the zip file
        /// </summary>
        /// <param name="filesPath">Files will be included within the new zip file</param>
        /// <param name="zipFilePath">Full path to create the new zip file</param>
        /// <returns>true if the created zip file is valid</returns>
        public static bool CreateZipFile(List<string> filesPath, string zipFilePath)
        {
            // The target folder is created first, because saving into a missing folder fails. A
            // bare file name gives an empty folder, which CreateDirectory ignores.
            var zipFileFolder = Path.GetDirectoryName(zipFilePath);
            CreateDirectory(zipFileFolder);

            using (ZipFile zipFile = new ZipFile(zipFilePath))
            {
                zipFile.ZipError += zipFile_ZipError;
                // An empty archive path puts every file at the zip root, so input files need
                // distinct file names.
                zipFile.AddFiles(filesPath, String.Empty);
                zipFile.Save(zipFilePath);
            }

            // The written file is reopened and validated. A failed check or an exception here
            // returns false, while exceptions from Save itself propagate to the caller.
            try
            {
                if (!ZipFile.CheckZip(zipFilePath))
                {
                    LogBuilder.Logger.Error(string.Format("{0} is an invalid zip file.", zipFilePath));
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.ErrorFormat("file checkzip failed error ", ex);
                return false;
            }
        }
        #endregion

        #region UnZip Zip file
        public static bool UnZipFile(string filePath, string tempFolder)
        {
            CreateDirectory(tempFolder);
            bool unzipResult = false;
            using (ZipFile zip = new ZipFile(filePath))
            {
                zip.ZipError += zipFile_ZipError;
                try
                {
                    // Every entry path is checked before anything is written. An entry resolving
                    // outside tempFolder, such as "../x", stops extraction so nothing is written,
                    // and the method returns false.
                    CheckEntriesInFolder(zip, tempFolder);
                    zip.ExtractAll(tempFolder);
                    unzipResult = true;
                }
                catch (Exception ex)
                {
                    LogBuilder.Logger.ErrorFormat("file extract failed error ", ex);
                }
            }
            if (!unzipResult)
                return false;
            return true;
        }
        #endregion

        #region Additional methods
        /// <summary>
        /// Ensure every entry of the zip file resolves to a path within the extract folder.
        /// </summary>
        private static void CheckEntriesInFolder(ZipFile zip, string folder)
        {
            string baseFolder = Path.GetFullPath(folder);
            // The trailing separator makes the prefix test match whole folder names, so
            // "C:\Temp\a\" does not accept "C:\Temp\ab\x".
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseFolder += Path.DirectorySeparatorChar;
            foreach (ZipEntry entry in zip)
            {
                string target = Path.GetFullPath(Path.Combine(baseFolder, entry.FileName));
                // Case is ignored, as on Windows file systems.
                if (!target.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                    throw new IOException(string.Format("entry {0} lies outside the extract folder.", entry.FileName));
            }
        }
        /// <summary>
        /// 建立目录文件夹
        /// 支持多级目录创建
        /// </summary>
        /// <param name="dir">目录路径</param>
        public static void CreateDirectory(string dir)
        {
            // A null or empty dir is ignored. A creation failure is only logged, so callers find
            // out when they later write into the folder.
            if (String.IsNullOrEmpty(dir))
                return;
            if (!Directory.Exists(dir))
            {
                try
                {
                    Directory.CreateDirectory(dir);
                }
                catch (Exception ex)
                {
                    LogBuilder.Logger.ErrorFormat("create directory failed error ", ex);
                }
            }
        }
        /// <summary>
        /// Zip Library Error Event.
        /// </summary>
        private static void zipFile_ZipError(object sender, ZipErrorEventArgs e)
        {
            LogBuilder.Logger.ErrorFormat("file {0} extract failed.error message: {1}", e.Exception, e.FileName, e.Exception.Message);
        }
        /// <summary>
        /// 获得新建临时文件夹的完整路径，创建失败时记录日志
        /// </summary>
        /// <returns>完整路径的临时文件夹路径</returns>
        public static string GetTempPath()
        {
            // A new GUID name makes a clash unlikely. The delete only clears a leftover folder
            // with the same name. On failure the path is still returned, though the folder may not
            // exist.
            string tempFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            try
            {
                if (Directory.Exists(tempFolder))
                    Directory.Delete(tempFolder, true);
                Directory.CreateDirectory(tempFolder);
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.ErrorFormat("create GetTempPath error ", ex);
            }
            return tempFolder;
        }
        #endregion
    }
}
