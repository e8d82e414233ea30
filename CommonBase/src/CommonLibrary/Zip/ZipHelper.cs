/*
 * Compresses and extracts zip archives with SharpZipLib, reporting most outcomes through a
 * ZipResult instead of throwing. UnZipFile streams each entry out of a ZipInputStream into a
 * target directory and skips entries whose resolved path leaves that directory. The public
 * CreateZipFile overloads zip the top-level files of a folder, a whole folder tree (through
 * CompressFolder, AddFile and the private CreateZipFile), or an explicit list of files. Paths are
 * joined with backslashes, and trailing backslashes are trimmed first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;

namespace CommonLibrary.Zip
{
    public class ZipHelper
    {
        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="zipFilePath">要解压文件的绝对路径</param>
        /// <param name="unZipDirecotyPath">解压到的目标文件夹的绝对路径</param>
        /// <param name="password">密码</param>
        /// <returns>解压结果对象</returns>
        public static ZipResult UnZipFile(string zipFilePath, string unZipDirecotyPath, string password = null)
        {
            // One 1 MB copy buffer is reused for every entry.
            const int size = 1 * 1024 * 1024;//1M
            ZipResult result = new ZipResult();
            byte[] data = new byte[size];
            // A missing archive returns with Success left false and Msg set to NotFoundZipFile; no
            // exception is thrown.
            if (!File.Exists(zipFilePath))
            {
                result.Msg = ZipMessage.NotFoundZipFile;
                return result;
            }
            try
            {
                // Trims trailing backslashes, so "C:\out\\" becomes "C:\out". The last character
                // is a backslash exactly when LastIndexOf + 1 equals Length. An empty path leads
                // to an exception, which the catch turns into a failed result.
                while ((unZipDirecotyPath.LastIndexOf("\\", StringComparison.Ordinal) + 1) == unZipDirecotyPath.Length)
                {
                    unZipDirecotyPath = unZipDirecotyPath.Substring(0, unZipDirecotyPath.Length - 1);
                }
                // The trailing backslash keeps the prefix test strict: "C:\out\" is not a prefix
                // of "C:\outside\a.txt".
                string baseFullPath = Path.GetFullPath(unZipDirecotyPath + "\\");
                // SharpZipLib
                using (var s = new ZipInputStream(File.OpenRead(zipFilePath)))
                {
                    // The password must be set before the first GetNextEntry, because entries are
                    // decrypted as they are read.
                    if (!string.IsNullOrEmpty(password)) s.Password = password;
                    ZipEntry theEntry;
                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        // FileName holds the latest entry reached, so after a failure it names the
                        // entry being processed.
                        result.FileName = theEntry.Name;
                        // An entry such as "..\a.txt" resolves to a path beside the target
                        // directory rather than inside it, and is skipped without any error.
                        if (!IsInsideDirectory(baseFullPath, unZipDirecotyPath + "\\" + theEntry.Name))
                        {
                            continue;
                        }
                        // Any folder part of the entry name is created under the target directory
                        // before the file is written.
                        string directoryName = Path.GetDirectoryName(theEntry.Name);
                        string fileName = Path.GetFileName(theEntry.Name);
                        // create directory
                        if (!String.IsNullOrEmpty(directoryName))
                        {
                            Directory.CreateDirectory(unZipDirecotyPath + "\\" + directoryName);
                        }

                        // Entries with an empty file name, such as folder entries ending in a
                        // slash, and entries whose compressed size is zero produce no output file.
                        if (!String.IsNullOrEmpty(fileName) && theEntry.CompressedSize != 0)
                        {
                            if (theEntry.IsDirectory)
                            {
                                directoryName = Path.GetDirectoryName(unZipDirecotyPath + "\\" + theEntry.Name);
                                if (directoryName != null) Directory.CreateDirectory(directoryName);
                            }
                            // File.Create overwrites a file that already exists at the same path.
                            using (FileStream streamWriter = File.Create(unZipDirecotyPath + "\\" + theEntry.Name))
                            {
                                // Read returns the decompressed bytes of the current entry only,
                                // and returns 0 at that entry's end.
                                while (true)
                                {
                                    int bytesRead = s.Read(data, 0, data.Length);
                                    if (bytesRead <= 0) break;
                                    streamWriter.Write(data, 0, bytesRead);
                                }
                            }
                        }
                    }
                }
                // Success is set only after every entry has been read.
                result.Success = true;

            }
            catch (Exception ex)
            {
                // Msg holds the full exception text; files already extracted stay on disk.
                result.Msg = ex.ToString();
                result.Success = false;
            }
            return result;
        }

        /// <summary>
        /// GetFullPath collapses "." and ".." segments before the case-insensitive prefix
        /// comparison with the base directory.
        /// </summary>
        private static bool IsInsideDirectory(string baseFullPath, string path)
        {
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase);
        }


        /// <summary>
        /// 创建zip文件
        /// </summary>
        /// <param name="fileFolderPath">要压缩的文件或文件夹的绝对路径</param>
        /// <param name="zipFilePath">生成zip包的保存绝对路径,包含后缀名</param>
        /// <param name="password">密码</param>
        /// <param name="containChildFolder">子目录中的文件是否包含</param>
        /// <returns>压缩结果对象</returns>
        public static ZipResult CreateZipFile(string fileFolderPath, string zipFilePath, string password = null, bool containChildFolder = false)
        {
            // With containChildFolder false, only the files directly inside the folder are zipped.
            return !containChildFolder ? CreateZipNotContainChildFoldFile(fileFolderPath, zipFilePath, password) : CreateZipContainChildFoldFile(fileFolderPath, zipFilePath, password);
        }

        /// <summary>
        /// 创建zip文件,子目录的文件不包含在内
        /// </summary>
        /// <param name="fileFolderPath">要压缩的文件或文件夹的绝对路径</param>
        /// <param name="zipFilePath">生成zip包的保存绝对路径,包含后缀名</param>
        /// <param name="password">密码</param>
        /// <returns>压缩结果对象</returns>
        private static ZipResult CreateZipNotContainChildFoldFile(string fileFolderPath, string zipFilePath, string password = null)
        {
            ZipResult result = new ZipResult();
            // Trailing backslashes are trimmed the same way as in UnZipFile.
            while ((fileFolderPath.LastIndexOf("\\", StringComparison.Ordinal) + 1) == fileFolderPath.Length)
            {
                fileFolderPath = fileFolderPath.Substring(0, fileFolderPath.Length - 1);
            }
            // A missing folder returns NotFoundFolder with Success false.
            if (!Directory.Exists(fileFolderPath))
            {
                result.Msg = ZipMessage.NotFoundFolder;
                return result;
            }
            try
            {
                // GetFiles lists only the top-level files, not subdirectories.
                string[] filenames = Directory.GetFiles(fileFolderPath);
                using (ZipOutputStream s = new ZipOutputStream(File.Create(zipFilePath)))
                {
                    // Level 9 is the strongest deflate compression.
                    s.SetLevel(9);
                    if (!String.IsNullOrEmpty(password))
                    {
                        s.Password = password;
                    }
                    byte[] buffer = new byte[4096];
                    foreach (string file in filenames)
                    {
                        // Skips the archive itself when it is written inside the folder being
                        // zipped; the check is an exact string match, so both paths must be
                        // spelled the same, e.g. "C:\data\out.zip".
                        if (file == zipFilePath)
                        {
                            continue;
                        }
                        // Entries are named by file name alone and stamped with the current time,
                        // not the file's own time.
                        ZipEntry entry = new ZipEntry(Path.GetFileName(file)) { DateTime = DateTime.Now };
                        s.PutNextEntry(entry);
                        using (FileStream fs = File.OpenRead(file))
                        {
                            int sourceBytes;
                            // The final pass reads 0 bytes, writes nothing and ends the loop.
                            do
                            {
                                sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                s.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                        }
                    }
                    // Finish writes the archive's central directory; Success is set only once it
                    // completes.
                    s.Finish();
                    s.Close();
                    result.Success = true;
                }
            }
            catch (Exception ex)
            {
                // Success stays false and Msg holds the exception text.
                result.Msg = ex.ToString();
            }
            return result;
        }
        /// <summary>
        /// 创建zip文件,包含子文件目录的文件
        /// </summary>
        /// <param name="fileFolderPath">要压缩的文件或文件夹的绝对路径</param>
        /// <param name="zipFilePath">生成zip包的保存绝对路径,包含后缀名</param>
        /// <param name="password">密码</param>
        /// <returns>压缩结果对象</returns>
        private static ZipResult CreateZipContainChildFoldFile(string fileFolderPath, string zipFilePath, string password = null)
        {
            ZipResult result = new ZipResult();
            while ((fileFolderPath.LastIndexOf("\\", StringComparison.Ordinal) + 1) == fileFolderPath.Length)
            {
                fileFolderPath = fileFolderPath.Substring(0, fileFolderPath.Length - 1);
            }
            if (!Directory.Exists(fileFolderPath))
            {
                result.Msg = ZipMessage.NotFoundFolder;
                return result;
            }
            try
            {
                using (var s = new ZipOutputStream(File.Create(zipFilePath)))
                {
                    s.SetLevel(9);
                    if (!String.IsNullOrEmpty(password)) s.Password = password;
                    if (fileFolderPath != string.Empty)
                    {
                        // The first three characters are dropped, so "C:\data\in" is passed as
                        // "data\in", which the private CreateZipFile removes from each entry name.
                        CompressFolder(fileFolderPath, s, fileFolderPath.Substring(3), zipFilePath);
                    }
                    s.Finish();
                    s.Close();
                    result.Success = true;
                }
            }
            catch (Exception ex)
            {
                result.Msg = ex.ToString();
            }
            return result;
        }
        /// <summary>
        /// Walks depth-first: the files of a folder are added first, then each subfolder is
        /// visited. Empty folders produce no entries, and the archive's own path is skipped.
        /// </summary>
        private static void CompressFolder(string fileOrFolder, ZipOutputStream zips, string zipfolername, string zipFileFullName)
        {
            if (File.Exists(fileOrFolder))
            {
                AddFile(fileOrFolder, zips, zipfolername);
                return;
            }
            foreach (string file in Directory.GetFiles(fileOrFolder))
            {
                if (file == zipFileFullName)
                {
                    continue;
                }
                AddFile(file, zips, zipfolername);
            }
            foreach (string subfolder in Directory.GetDirectories(fileOrFolder))
            {
                CompressFolder(subfolder, zips, zipfolername, zipFileFullName);
            }
        }
        /// <summary>
        /// Paths that no longer point to an existing file are skipped silently.
        /// </summary>
        private static void AddFile(string fileName, ZipOutputStream zips, string zipfolername)
        {
            if (File.Exists(fileName))
            {
                CreateZipFile(fileName, zips, zipfolername);
            }
        }
        /// <summary>
        /// Writes one file as an entry whose name is relative to the zipped folder.
        /// </summary>
        private static void CreateZipFile(string fileToZip, ZipOutputStream zips, string zipfolername)
        {
            try
            {
                using (var fileStream = new FileStream(fileToZip, FileMode.Open, FileAccess.Read))
                {
                    var fn = fileToZip;
                    var zfn = zipfolername;
                    if (zfn.Length > 0)
                    {
                        // With backslash paths there is no "//", so headlen is 0 and fn stays the
                        // full path.
                        var headlen = zfn.LastIndexOf("//", StringComparison.Ordinal) + 1;
                        var strlen = fn.Length - headlen;
                        fn = fn.Substring(headlen, strlen);
                    }
                    // Tracing "C:\data\in\sub\a.txt" with zipfolername "data\in": Substring(3)
                    // gives "data\in\sub\a.txt", and removing "data\in\" leaves the entry name
                    // "sub\a.txt".
                    var entry = new ZipEntry(fn.Substring(3).Replace(zipfolername + "\\", string.Empty));
                    zips.PutNextEntry(entry);
                    var buffer = new byte[16 * 1024];
                    var size = fileStream.Read(buffer, 0, buffer.Length);
                    zips.Write(buffer, 0, size);
                    try
                    {
                        // Keeps copying 16 KB chunks until the total read reaches the file's
                        // length.
                        while (size < fileStream.Length)
                        {
                            var sizeRead = fileStream.Read(buffer, 0, buffer.Length);
                            zips.Write(buffer, 0, sizeRead);
                            size += sizeRead;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors propagate to CreateZipContainChildFoldFile, whose catch records
                        // them in Msg.
                        throw ex;
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 创建zip文件
        /// </summary>
        /// <param name="filesPath">要添加到zip的文件路径列表,绝对路径</param>
        /// <param name="zipFilePath">生成zip包的保存绝对路径,包含后缀名</param>
        /// <param name="password">密码</param>
        /// <param name="encoding">编码格式,使用时确认使用的tool是否支持该编码</param>
        /// <returns>压缩结果对象</returns>
        public static ZipResult CreateZipFile(List<string> filesPath, string zipFilePath, string password = null, string encoding = "gbk")
        {
            // ZipStrings.CodePage is static in SharpZipLib, so this sets entry-name encoding for every
            // later zip operation in the process. An unknown encoding name throws here, outside
            // the try, rather than returning a ZipResult.
            ZipStrings.CodePage = System.Text.Encoding.GetEncoding(encoding).CodePage;
            // Success stays false unless every listed file has been written and the archive
            // finished.
            ZipResult result = new ZipResult();
            try
            {
                List<string> files = filesPath;
                using (ZipOutputStream s = new ZipOutputStream(File.Create(zipFilePath)))
                {
                    s.SetLevel(9);
                    if (!String.IsNullOrEmpty(password))
                    {
                        s.Password = password;
                    }
                    byte[] buffer = new byte[4096];
                    foreach (string file in files)
                    {
                        // Files are stored flat by name, so two paths with the same file name in
                        // different folders give two entries with the same name.
                        var entry = new ZipEntry(Path.GetFileName(file)) { DateTime = DateTime.Now };
                        s.PutNextEntry(entry);
                        // A missing file throws here, and the catch turns it into a failed result
                        // that keeps the partly written archive.
                        using (FileStream fs = File.OpenRead(file))
                        {
                            int sourceBytes;
                            do
                            {
                                sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                s.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                        }
                    }
                    s.Finish();
                    s.Close();
                    result.Success = true;
                }
            }
            catch (Exception ex)
            {
                result.Msg = ex.ToString();
            }
            return result;
        }
        
    }
}
