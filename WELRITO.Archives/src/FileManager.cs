/*
 * Builds the on-disk locations of templates, parameter stores, tasks and temporary data from one
 * static root directory. If the root is never set, it defaults lazily to the application's base
 * directory. Every folder and file path is recomputed on each read, so changing
 * FileManagerDirectory affects all later calls. The file-path helpers replace spaces in the name
 * and append the matching FileExtension suffix. Nothing here creates folders or checks that they
 * exist.
 */
using System;
using System.IO;

namespace WELRITO.Archives
{
    /// <summary>
    /// File Manager,
    /// Define directory struct of specific folder.
    /// </summary>
    public static class FileManager
    {
        #region Folder Path
        /// <summary>
        /// This static backing field is shared across the whole process.
        /// </summary>
        private static string _fileManagerDirectory;

        /// <summary>
        /// root folder full name,
        /// Return AppDomain.CurrentDomain.BaseDirectory If didn't set manually
        /// </summary>
        public static string FileManagerDirectory
        {
            get
            {
                // A null, empty or whitespace value all trigger the fallback, so setting the root
                // to whitespace reverts it to the base directory on the next read.
                if (String.IsNullOrWhiteSpace(_fileManagerDirectory))
                {
                    // The fallback is stored, so later reads return it without asking the
                    // AppDomain again.
                    _fileManagerDirectory = AppDomain.CurrentDomain.BaseDirectory;
                }
                return _fileManagerDirectory;
            }

            set
            {
                _fileManagerDirectory = value;
            }
        }

        //Parameter template Folder
        private static readonly string _templateFolder = "Templates";
        private static readonly string _xml = "TemplatesXML.xml";

        //Parameter templates header info
        public static string TemplateHeaderXmlPath
        {
            get
            {
                // For example, a root of C:\App gives C:\App\Templates\TemplatesXML.xml.
                return Path.Combine(FileManagerDirectory, _templateFolder, _xml);
            }
        }

        //Parameter store Folder
        private static readonly string _paramStoreFolder = "ParamStores";

        //Task Folder
        private static readonly string _taskFolder = "Tasks";

        //Temp Folder
        private static readonly string _temp = "Temp";
        /// <summary>
        /// The Temp subfolder under the current root.
        /// </summary>
        public static string TempFolder
        {
            get
            {
                return Path.Combine(FileManagerDirectory, _temp);
            }
        }
        public static string TemplateFolder
        {
            get
            {
                return Path.Combine(FileManagerDirectory, _templateFolder);
            }
        }
        public static string ParamStoreFolder
        {
            get
            {
                return Path.Combine(FileManagerDirectory, _paramStoreFolder);
            }
        }

        public static string TaskFolder
        {
            get
            {
                return Path.Combine(FileManagerDirectory, _taskFolder);
            }
        }
        #endregion

        #region File Path
        //Params Template ".tpl"
        public static string GetTemplateFilePath(string fileName)
        {
            var templateFolder = TemplateFolder;
            // Only space characters are replaced, so "My Tpl" becomes C:\App\Templates\My_Tpl.tpl
            // for a root of C:\App. A null name throws here.
            fileName = fileName.Replace(" ", "_");
            return Path.Combine(templateFolder, fileName + FileExtension.Template);
        }

        //Param store ".hps"
        public static string GetParamStoreFilePath(string fileName)
        {
            var paramStoreFolder = ParamStoreFolder;
            // The same space rule as templates applies, but the file goes under ParamStores with
            // the .hps suffix.
            fileName = fileName.Replace(" ", "_");
            return Path.Combine(paramStoreFolder, fileName + FileExtension.ParamStore);
        }

        //Task ".tsk"
        public static string GetTaskFilePath(string fileName)
        {
            var taskFolder = TaskFolder;
            // The same space rule applies, with the Tasks folder and the .tsk suffix.
            fileName = fileName.Replace(" ", "_");
            return Path.Combine(taskFolder, fileName + FileExtension.Task);
        }

        #endregion
    }
}
