/*
 * Lets the user pick an .aph archive or a plain apk and reads the app's package name and
 * certificate info through ApkHelper. The two values are written into a new row of a
 * one-dimensional table. An .aph file is first verified by CheckAphFile, then unpacked into a Temp
 * folder under the application's base directory so its apk can be read, and the folder is removed
 * afterwards. Any other file is read directly once it passes the name-length and size limits in
 * AppContract.
 */
using System;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using System.IO;
using DotNet.Language;
using WELRITO.DataManager;
using Microsoft.Win32;
using ApkHelper;
using ICSharpCode.SharpZipLib.Zip;
using CommonBase.CommonLib;
using DBService;
using CommonLibrary.Zip;

namespace WELRITO.Special.Imports
{
    public class ImportAPHAPK
    {
        static int _APPPackageName = 4529;
        static int _APPThumbprint = 4530;

        /// <summary>
        /// Returns true after adding the row, and also when the user cancels. Returns false when
        /// the block is missing or not one-dimensional, or when no package name or certificate info
        /// could be read.
        /// </summary>
        public static bool Import(TemplateBase template, int blockId)
        {
            var block = BlockDataFactory.Instance.FindBlockData(blockId, template);
            if (block == null)
                return false;
            if (!BlockTypeBase.IsBlockOneDimen(block.BlockType))
                return false;

            bool? isCancel;
            ApkModel apkModel = GetAPKInfo(out isCancel);

            if (isCancel.HasValue && isCancel.Value == true)
                return true;
            if (apkModel == null || apkModel.AppPackageName==null || apkModel.CertInfo == null)
                return false;

            //写入到表
            var row = block.Table.AddEmptyRow();
            // Each value is written only if the new row has that parameter. The row stays added
            // and the method returns true either way.
            var appPackageNameParam = row.GetParamByParamId(_APPPackageName);
            var appThumbprintParam = row.GetParamByParamId(_APPThumbprint);

            if (appPackageNameParam != null)
            {
                appPackageNameParam.Value = apkModel.AppPackageName;
            }

            if (appThumbprintParam != null)
            {
                appThumbprintParam.Value = apkModel.CertInfo;
            }

            return true;
        }

        /// <summary>
        /// The extension test ignores case, so ".APH" also takes the archive path; every other
        /// extension is treated as an apk.
        /// </summary>
        static ApkModel GetAPKInfo(out bool? isCancel)
        {
            isCancel = false;
            string FilesName = "";
            ApkModel item = null;

            

            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = LanguagePackage.FindKey("AppFileFilter");
            var result = fileDialog.ShowDialog();
            if (result == null || result == false)
            {

                isCancel = true;
                return item;
            }
            FilesName = fileDialog.FileName;
            string extension = Path.GetExtension(FilesName);
            if (!string.IsNullOrEmpty(extension) && extension.ToLower() == ".aph")
            {
                item = ExtractAPHFile(FilesName);
            }
            else
            {
                item = ExtractFile(FilesName);
            }

            return item;

        }

        /// <summary>
        /// Returns null when the archive fails CheckAphFile, when no apk lies in the unpacked
        /// folder's top level, or when any step throws.
        /// </summary>
        protected static ApkModel ExtractAPHFile(string filename)
        {
            ApkModel result = null;
            try
            {
                if (CheckAphFile(filename))
                {
                    var localTempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");
                    if (!Directory.Exists(localTempPath))
                    {
                        Directory.CreateDirectory(localTempPath);
                    }

                    var localTemp = Path.Combine(localTempPath, Path.GetFileName(filename));

                    // Removes a folder left from an earlier import of a file with the same name,
                    // so its apks are not picked up.
                    if (Directory.Exists(localTemp))
                    {
                        Directory.Delete(localTemp, true);
                    }

                    Directory.CreateDirectory(localTemp);
                    ZipHelper.UnZipFile(filename, localTemp, null);

                    var apks = Directory.GetFiles(localTemp, "*.apk");

                    if (apks.Length > 0)
                    {
                        // Directory.GetFiles searches only the top level here, and the first apk
                        // it lists is used.
                        var apkName = apks[0];
                        var apkPath = Path.Combine(localTemp, apkName);
                        result = ApkHelper.ApkHelper.Instance.GetApkInfo(apkPath, true);

                    }

                    if (Directory.Exists(localTemp))
                    {
                        Directory.Delete(localTemp, true);
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return result;
        }

        /// <summary>
        /// Returns null for file names longer than AppContract.ApkFileNameLimit characters or files
        /// larger than ApkFileSize bytes.
        /// </summary>
        protected static ApkModel ExtractFile(string filename)
        {
            var name = Path.GetFileName(filename);
            if (name != null && name.Length > AppContract.ApkFileNameLimit)
            {
                return null;
            }
            var fi = new FileInfo(filename);
            if (fi.Length > AppContract.ApkFileSize)
            {
                return null;
            }

            return ApkHelper.ApkHelper.Instance.GetApkInfo(filename, true);
        }

        /// <summary>
        /// Returns true only if every check passes. The MD5 of readme.txt must match readme.md5
        /// after StrToRsaMd5, and the archive must hold an entry ending in ".apk". readme.txt must
        /// parse as an AppInfoModel with PackageName, Version and VersionCode, and the model's Md5,
        /// if set, must equal the apk's hash ignoring case. Any exception gives false.
        /// </summary>
        static bool CheckAphFile(string fileName)
        {
            try
            {

                using (FileStream fileStream = new FileStream(fileName, FileMode.Open))
                {
                    ZipFile file = new ZipFile(fileStream);
                    string Aphmd5 = string.Empty;
                    using (var entry = file.GetInputStream(file.GetEntry(@"readme.txt")))
                    {
                        if (entry == null)
                        {

                            return false;
                        }
                        Aphmd5 = Md5Helper.GetMD5HashFromStream(entry);

                    }

                    using (StreamReader readerStream = new StreamReader(file.GetInputStream(file.GetEntry(@"readme.md5"))))
                    {
                        string str = Md5Helper.StrToRsaMd5(readerStream.ReadToEnd().Trim());
                        if (string.IsNullOrEmpty(str) || string.Compare(Aphmd5.ToUpper(), str.ToUpper(), true) != 0)
                        {

                            return false;
                        }
                    }
                    ZipEntry apkEntry = null;

                    // Takes the first entry in archive order whose name ends in ".apk"
                    // (case-sensitive), in any folder.
                    foreach (ZipEntry item in file)
                    {
                        if (item.Name.EndsWith(".apk"))
                        {
                            apkEntry = item;
                            break;
                        }
                    }
                    if (apkEntry == null)
                    {

                        return false;
                    }
                    string md5String = string.Empty;
                    using (var apkEntryStream = file.GetInputStream(apkEntry))
                    {
                        if (apkEntryStream == null)
                        {

                            return false;
                        }
                        md5String = Md5Helper.GetMD5HashFromStream(apkEntryStream);
                    }

                    string readme = string.Empty;

                    // readme.txt is opened again because its first stream was read to the end for
                    // hashing and then disposed.
                    using (StreamReader sr = new StreamReader(file.GetInputStream(file.GetEntry(@"readme.txt"))))
                    {
                        readme = sr.ReadToEnd();
                    }
                    if (string.IsNullOrWhiteSpace(readme))
                    {

                        return false;
                    }
                    AppInfoModel appInfoModel = JsonHelper.DeserializeJsonToObject<AppInfoModel>(readme);
                    if (appInfoModel == null)
                    {

                        return false;
                    }
                    if (string.IsNullOrEmpty(appInfoModel.PackageName) ||
                    string.IsNullOrEmpty(appInfoModel.Version) ||
                    !appInfoModel.VersionCode.HasValue)
                    {

                        return false;
                    }
                    if (!string.IsNullOrWhiteSpace(appInfoModel.Md5) && string.Compare(appInfoModel.Md5.Trim().ToUpper(), md5String.ToUpper(), true) != 0)
                    {

                        return false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {

                return false;
            }
        }
    }

    /// <summary>
    /// Limits ExtractFile applies to plain apks: 200 characters of file name and 2147483648 bytes,
    /// which is 2 GiB.
    /// </summary>
    public static class AppContract
    {
        /// <summary>
        /// apk文件名长度限制200
        /// </summary>
        public const int ApkFileNameLimit = 200;
        /// <summary>
        /// apk文件大小限制2G
        /// </summary>
        public const Int64 ApkFileSize = 2147483648;
    }

}
