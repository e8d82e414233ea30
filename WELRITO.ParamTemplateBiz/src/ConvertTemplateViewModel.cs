/*
 * Converts template archives found in the source folder and writes the results to the target
 * folder, flipping one character of each template's model number. Convert checks both folders,
 * then walks the source files on a background task. A .tdcf archive is unpacked into the target
 * folder, its inner .tcf is converted in place, and the result is repacked with any .dcf. A .tcf
 * archive is unpacked, its template and readme are rewritten with the new model number, and both
 * are repacked. Progress goes to ProcessMessage, and each working directory is deleted after
 * repacking.
 */
using WELRITO.Archives;
using WELRITO.ComplexRule;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.ParamControls;
using DotNet.Log4Net.LogBuilder;
using DotNet.Serialize;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml;
using WELRITO.Controls;

namespace WELRITO.ParamTemplateBiz
{
    public class ConvertTemplateViewModel : ViewModelBase
    {
        private string _SourceFolder = string.Empty;
        /// <summary>
        /// Extensions are compared with ==, which is ordinal and case-sensitive, so a file named
        /// "A.TCF" does not match and is reported as unprocessable.
        /// </summary>
        private static readonly string _tcfExtension = ".tcf";
        private static readonly string _tdcfExtension = ".tdcf";
        private static readonly string _tplExtension = ".tpl";
        private static readonly string _dcfExtension = ".dcf";
        /// <summary>
        /// Matched with Contains, so it is case-sensitive but can appear anywhere in the file name,
        /// for example "template_readme.xml".
        /// </summary>
        private static readonly string _readme = "readme";

        public string SourceFolder
        {
            get
            {
                return this._SourceFolder;
            }
            set
            {
                // MvvmLight's Set assigns the value and raises PropertyChanged only when the new
                // value differs from the stored one.
                base.Set<string>(() => this.SourceFolder, ref this._SourceFolder, value);
            }
        }

        private string _TargetFolder = string.Empty;

        public string TargetFolder
        {
            get
            {
                return this._TargetFolder;
            }
            set
            {
                base.Set<string>(() => this.TargetFolder, ref this._TargetFolder, value);
            }
        }

        private string _ProcessMessage = string.Empty;

        public string ProcessMessage
        {
            get
            {
                return this._ProcessMessage;
            }
            set
            {
                base.Set<string>(() => this.ProcessMessage, ref this._ProcessMessage, value);
            }
        }

        public ConvertTemplateViewModel()
        {
            // The commands have no CanExecute predicate, so they are always enabled and validation
            // happens inside Convert.
            this.SelectedSourceFolderCommand = new RelayCommand(new Action(this.SelectedSourceFolder));
            this.SelectedTargetFolderCommand = new RelayCommand(new Action(this.SelectedTargetFolder));
            this.ConvertCommand = new RelayCommand(new Action(this.Convert));
        }

        public ICommand SelectedTargetFolderCommand { get; private set; }

        public ICommand SelectedSourceFolderCommand { get; private set; }

        public ICommand ConvertCommand { get; private set; }

        public void Convert()
        {
            // CheckFolder runs on the calling thread because it may show a dialog; only the file
            // work moves to the background task.
            if (!CheckFolder())
                return;

            Task.Factory.StartNew(() =>
            {
                try
                {
                    ProcessMessage = string.Format("开始转换模板文件。");
                    var di = new DirectoryInfo(SourceFolder);
                    // GetFiles lists only the top level of the source folder, so subfolders are
                    // ignored. The try wraps the whole loop, so an exception on one file stops all
                    // remaining files.
                    foreach (var file in di.GetFiles())
                    {
                        TranslateTemplate(file);
                    }

                    ProcessMessage = string.Format("模板文件已全部转换完成。");
                }
                catch (Exception ex)
                {
                    ProcessMessage = string.Format("转换失败：{0}", ex.Message);
                    Logger.ErrorFormat("转换失败：", ex);
                }
            });
        }

        /// <summary>
        /// Dispatches on extension: a .tdcf goes through the two-level path, a .tcf is written into
        /// TargetFolder, and anything else is only reported and logged.
        /// </summary>
        private void TranslateTemplate(FileInfo file)
        {
            if (file.Extension == _tdcfExtension)
            {
                TranslateTDCFTemplate(file);
            }
            else if (file.Extension == _tcfExtension)
            {
                TranslateTCFTemplate(TargetFolder, file);
            }
            else
            {
                ProcessMessage = string.Format("{0}: 文件无法处理。", file.FullName);
                Logger.FatalFormat("{0} 文件无法处理。", file.FullName);
            }
        }

        private void TranslateTDCFTemplate(FileInfo file)
        {
            ProcessMessage = string.Format("正在处理: {0}", file.Name);
            Logger.Info(ProcessMessage);

            //the unzip releative path in target folder
            string unzipReleativePath = Path.Combine(TargetFolder, Path.GetFileNameWithoutExtension(file.Name));
            string targetFilePath = Path.Combine(TargetFolder, file.Name);

            if (UnZipFile(file.FullName, unzipReleativePath))
            {
                var unzipdi = new DirectoryInfo(unzipReleativePath);
                var tcffile = unzipdi.GetFiles().FirstOrDefault(x => x.Extension == _tcfExtension);
                // Despite its name, this picks the first .dcf file, and it may be absent.
                var readmeFile = unzipdi.GetFiles().FirstOrDefault(x => x.Extension == _dcfExtension);

                // Path.Combine with a single argument returns it unchanged. Passing the .tcf's own
                // folder makes TranslateTCFTemplate unpack it into a nested folder and then
                // overwrite that same .tcf with the converted archive.
                var tcfTargetFolder = Path.Combine(tcffile.DirectoryName);
                TranslateTCFTemplate(tcfTargetFolder, tcffile);

                // Only the converted .tcf and the optional .dcf go into the new archive; any other
                // extracted files are removed with the folder on the next delete.
                List<string> zipFilePathList = new List<string>();
                zipFilePathList.Add(tcffile.FullName);
                if (readmeFile != null)
                {
                    zipFilePathList.Add(readmeFile.FullName);
                }

                // An existing archive with the same name in the target is removed before the new
                // one is created.
                if (File.Exists(targetFilePath))
                {
                    File.Delete(targetFilePath);
                }
                ZipFileHelper.CreateZipFile(zipFilePathList, targetFilePath);

                Directory.Delete(unzipReleativePath, true);

                ProcessMessage = string.Format("{0}: 已经处理完成。", file.Name);
                Logger.Info(ProcessMessage);
            }
            else
            {
                ProcessMessage = string.Format("{0}: 处理失败。", file.Name);
                Logger.FatalFormat("{0} 解压失败。", file.FullName);
            }
        }

        private void TranslateTCFTemplate(string targetFolder, FileInfo file)
        {
            ProcessMessage = string.Format("正在处理: {0}", file.Name);
            Logger.Info(ProcessMessage);

            // Unpacks into a folder named after the archive beside its output path. For "b.tcf"
            // with target T, the files go to T\b and the result to T\b.tcf.
            string unzipReleativePath = Path.Combine(targetFolder, Path.GetFileNameWithoutExtension(file.Name));
            string targetFilePath = Path.Combine(targetFolder, file.Name);

            if (UnZipFile(file.FullName, unzipReleativePath))
            {
                var unzipdi = new DirectoryInfo(unzipReleativePath);
                var templateFile = unzipdi.GetFiles().FirstOrDefault(x => x.Extension == _tplExtension);
                var readmeFile = unzipdi.GetFiles().FirstOrDefault(x => x.Name.Contains(_readme));

                var template = TemplateFile.LoadFromFilePath(templateFile.FullName, TemplateOperatePermission.NONE);
                // The model number is changed first, so Product, the model number rule and both
                // link passes all receive the template with the converted value.
                template.ModelNumber = ConvertModelNumber(template.ModelNumber);
                template.Product = template.ModelNumber;
                ModelNumberAdapter.Instance.ApplyModelNumberRule(template, false);

                LinkRelationHelper.TryApplytTemplateLink(template);
                ComplexLinkService.Instance.TryAppliedLink(template);

                // Writes the modified template over the extracted .tpl so the repacked archive
                // contains the converted version.
                TemplateFile.Save(template, templateFile.FullName);

                // The readme's ModelNumber is kept in step with the template's so both files in
                // the archive agree.
                var readme_data = DeserialObjectFile<Readme>(readmeFile.FullName);
                readme_data.ModelNumber = template.ModelNumber;
                SerialObjectFile<Readme>(readmeFile.FullName, readme_data);

                if (File.Exists(targetFilePath))
                {
                    File.Delete(targetFilePath);
                }

                // Only the .tpl and the readme are repacked. Anything else in the extracted folder
                // is discarded when the folder is deleted.
                ZipFileHelper.CreateZipFile(new List<string>() { templateFile.FullName, readmeFile.FullName }, targetFilePath);
                Directory.Delete(unzipReleativePath, true);

                ProcessMessage = string.Format("{0}: 已经处理完成。", file.Name);
                Logger.Info(ProcessMessage);
            }
            else
            {
                ProcessMessage = string.Format("{0}: 处理失败。", file.Name);
                Logger.FatalFormat("{0} 解压失败。", file.FullName);
            }
        }

        /// <summary>
        /// Toggles the character at position 14 of the model number between P and D.
        /// </summary>
        /// <param name="modelnumber"></param>
        /// <returns></returns>
        private string ConvertModelNumber(string modelnumber)
        {
            // The string must be at least 15 characters long, or Substring throws. Any character
            // other than "P" becomes "P", so both "D" and "X" turn into "P". StringBuilder.Replace
            // is limited to index 14 with a count of 1, so other P characters stay as they are.
            // Example: "ABCDEFGHIJKLMNPQ" becomes "ABCDEFGHIJKLMNDQ".
            string code = modelnumber.Substring(14, 1);
            string conversion = (code.Equals("P")) ? "D" : "P";

            StringBuilder build = new StringBuilder(modelnumber);
            return build.Replace(code, conversion, 14, 1).ToString();
        }

        private bool CheckFolder()
        {
            // Checks run in order, and only the first failure shows a dialog, which closes on its
            // own, before returning false. Both folders must be non-blank and must exist.
            if (string.IsNullOrWhiteSpace(SourceFolder))
            {
                AutoCloseWindow.ShowDialog("源模板文件路径为空，请重新选择。", 100, 300);
                return false;
            }

            if (!Directory.Exists(SourceFolder))
            {
                AutoCloseWindow.ShowDialog("源模板文件路径不存在，请重新选择。", 100, 300);
                return false;
            }

            if (string.IsNullOrWhiteSpace(TargetFolder))
            {
                AutoCloseWindow.ShowDialog("目标模板文件路径为空，请重新选择。", 100, 300);
                return false;
            }

            if (!Directory.Exists(TargetFolder))
            {
                AutoCloseWindow.ShowDialog("目标模板文件不存在，请重新选择。", 100, 300);
                return false;
            }

            return true;
        }

        public void SelectedSourceFolder()
        {
            System.Windows.Forms.FolderBrowserDialog dir = new System.Windows.Forms.FolderBrowserDialog();
            // If the dialog is cancelled, the folder keeps its previous value.
            System.Windows.Forms.DialogResult res = dir.ShowDialog();
            if (res == System.Windows.Forms.DialogResult.OK)
            {
                SourceFolder = dir.SelectedPath;
            }
        }

        public void SelectedTargetFolder()
        {
            System.Windows.Forms.FolderBrowserDialog dir = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult res = dir.ShowDialog();
            if (res == System.Windows.Forms.DialogResult.OK)
            {
                TargetFolder = dir.SelectedPath;
            }
        }

        private bool UnZipFile(string sourceZipFile, string destDirectory)
        {
            // Any existing folder at the destination is removed recursively first, so files left
            // from an earlier run do not mix with the freshly extracted ones. The helper's result
            // decides between the success and failure branches in the callers.
            if (Directory.Exists(destDirectory))
                Directory.Delete(destDirectory, true);

            return ZipFileHelper.UnZipFile(sourceZipFile, destDirectory);
        }


        private T DeserialObjectFile<T>(string filePath)
        {
            T obj = default(T);
            try
            {
                XmlDocument doc = new XmlDocument();
                // With XmlResolver set to null, Load does not fetch external resources such as
                // DTDs referenced by the file.
                doc.XmlResolver = null;
                doc.Load(filePath);
                // The document is round-tripped through InnerXml, so the serializer receives the
                // XML text rather than the file path.
                return XmlSerialize.Instance.Deserialize<T>(doc.InnerXml);
            }
            catch (Exception ex)
            {
                string errMsg = string.Format("[Exception] DeserialObjectFile exception {0},inner exception:{1}",
                     ex.Message, ex.InnerException == null ? string.Empty : ex.InnerException.Message);

                Logger.Error(errMsg);
                // On any load or deserialize error, the message is logged and default(T) is
                // returned, which is null for a reference type such as Readme.
                return obj;
            }
        }
        private bool SerialObjectFile<T>(string filePath, T data)
        {
            try
            {
                var xml = XmlSerialize.Instance.Serialize<T>(data);
                // FileMode.Create overwrites an existing file, so the readme is replaced in full.
                // WriteLine appends a trailing newline after the XML.
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine(xml);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                string errMsg = string.Format("[Exception]  SerialObjectFile exception {0},inner exception:{1}",
                     ex.Message, ex.InnerException == null ? string.Empty : ex.InnerException.Message);

                Logger.Error(errMsg);
                // Errors are logged and reported as false instead of being thrown.
                return false;
            }
        }
    }
}
