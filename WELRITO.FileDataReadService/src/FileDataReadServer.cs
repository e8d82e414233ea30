/*
 * Chooses and runs the reader for a file. The constructor creates one instance of every concrete
 * FileDataReaderBase subclass found by reflection and orders them by version. GetFileData takes
 * the first reader in that order whose supported information fits the request and runs it. It then
 * rejects data whose language disagrees with the UI language and stamps the caller's
 * FileInformation onto the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WELRITO.ErrorService;
using WELRITO.FileDataDefine;
using NPOI.SS.UserModel;
using DotNet.Language;

namespace WELRITO.FileDataReadService
{
    public class FileDataReadServer : InstanceBase<FileDataReadServer>
    {
        private List<FileDataReaderBase> _readers = new List<FileDataReaderBase>();

        public FileData GetFileData(string filePath, IList<ISheet> sheets, FileInformation fileInformation)
        {
            if (_readers == null || !_readers.Any() || fileInformation == null)
            {                
                return null;
            }

            FileDataReaderBase reader = null;
            foreach (var item in _readers)
            {
                // A reader fits when all four checks pass: its generation type is equal, it
                // supports every requested data type, IsMatchedVersion accepts the file version,
                // and its own version does not compare above the file's. Example: a reader
                // supporting Definition and Data fits a request for Data alone, but not one that
                // also asks for ActiveDirectoryDomain.
                if (item.SuportFileInformation.GenerationType == fileInformation.GenerationType
                    && !fileInformation.DataTypes.Exists
                        (p =>
                            {
                                if(!item.SuportFileInformation.DataTypes.Contains(p))
                                {
                                    return true;
                                }

                                return false;
                            }
                        )
                    && item.SuportFileInformation.IsMatchedVersion(fileInformation.Version)
                    && FileInformation.CompareVersion(item.SuportFileInformation.Version, fileInformation.Version) <= 0)
                {
                    reader = item;
                    break;
                }
            }

            if(reader == null)
            {
                // If no reader fits, FileDataReadFail is raised with an empty message.
                throw new ErrorCodeException((int)ImportOutportErrorType.FileDataReadFail, "");
            }

            FileData fileData = reader.GetFileData(filePath, sheets);
            // Chinese data needs zh-CN and English data needs en-US; any other language type
            // passes.
            if (fileData.LanguageType == LanguageType.Chinese
                && LanguagePackage.CurrentLanguageType != "zh-CN")
            {
                throw new ErrorCodeException((int)ImportOutportErrorType.DataLanguageMismatch, "");
            }

            if (fileData.LanguageType == LanguageType.English
                && LanguagePackage.CurrentLanguageType != "en-US")
            {
                throw new ErrorCodeException((int)ImportOutportErrorType.DataLanguageMismatch, "");
            }

            // Replaces whatever FileInformation the reader set with the caller's.
            fileData.FileInformation = fileInformation;

            return fileData;
        }

        public FileDataReadServer()
        {
            LoadReaders();
        }

        private void LoadReaders()
        {
            var childTypes = Assembly.GetCallingAssembly().GetTypes().Where(x => x.IsSubclassOf(typeof(FileDataReaderBase)));
            foreach (var item in childTypes)
            {
                if (item.IsAbstract)
                {
                    continue;
                }

                // Activator.CreateInstance needs a public parameterless constructor on each
                // subclass. IsSubclassOf also picks up indirect subclasses.
                FileDataReaderBase reader = Activator.CreateInstance(item) as FileDataReaderBase;
                if (reader == null)
                {
                    continue;
                }

                _readers.Add(reader);
            }

            // The comparison passes n before m, which reverses CompareVersion's order, so
            // GetFileData tries first the reader that CompareVersion ranks highest.
            _readers.Sort(new Comparison<FileDataReaderBase>((m, n) => 
                                                            { 
                                                                return FileInformation.CompareVersion(n.SuportFileInformation.Version, m.SuportFileInformation.Version); 
                                                            }));
        }
    }    
}
