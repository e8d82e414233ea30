/*
 * Rewrites the model number inside the .tdcf and .tcf archives at the top level of a source folder
 * and writes the results to a target folder, as a WPF view model. Convert checks both folders
 * through CheckFolder, then on a background task passes each file to TranslateTemplate, which
 * routes it by extension. A .tcf is unzipped into a scratch subfolder, its .tpl template gets a
 * flipped model number and reapplied limits and links, its readme XML is updated, and both are
 * zipped back. A .tdcf is unzipped, its inner .tcf goes through the same path in place, and the
 * result is zipped again with its .dcf file. Progress and errors are written to ProcessMessage and
 * to the log.
 */
using DotNet.Log4Net.LogBuilder;
using DotNet.Serialize;
using WELRITO.Archives;
using WELRITO.ComplexRule;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.ParamControls;
using WELRITO.ParamControls.Properties;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;
using System.Xml;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// 批量转换 .tdcf / .tcf 模板文件的型号。
    /// </summary>
    public class ConvertTemplateViewModel : ViewModelBase
    {
        #region Fields

        private string _SourceFolder = string.Empty;
        private static readonly string _tcfExtension = ".tcf";
        private static readonly string _tdcfExtension = ".tdcf";
        private static readonly string _tplExtension = ".tpl";
        private static readonly string _dcfExtension = ".dcf";
        /// <summary>
        /// Matched as a substring of the file name, not as an extension, so the first extracted
        /// entry whose name contains it is treated as the readme.
        /// </summary>
        private static readonly string _readme = "readme";

        private string _TargetFolder = string.Empty;

        private string _ProcessMessage = string.Empty;

        #endregion
        #region Constructors
        public ConvertTemplateViewModel()
        {
            this.SelectedSourceFolderCommand = new RelayCommand(SelectedSourceFolder);
            this.SelectedTargetFolderCommand = new RelayCommand(SelectedTargetFolder);
            this.ConvertCommand = new RelayCommand(Convert);
        }

        #endregion
        #region Properties

        public ICommand SelectedTargetFolderCommand
        {
            get;
            private set;
        }
        public ICommand SelectedSourceFolderCommand
        {
            get;
            private set;
        }
        public ICommand ConvertCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Set raises PropertyChanged only when the value differs; SelectedSourceFolder fills this
        /// and the background task in Convert reads it.
        /// </summary>
        public string SourceFolder
        {
            get { return _SourceFolder; }
            set { Set<string>(() => SourceFolder, ref _SourceFolder, value); }
        }

        public string TargetFolder
        {
            get { return _TargetFolder; }
            set { Set<string>(() => TargetFolder, ref _TargetFolder, value); }
        }
        /// <summary>
        /// Updated from the background task as each file starts and finishes, so it holds only the
        /// latest status line.
        /// </summary>
        public string ProcessMessage
        {
            get { return _ProcessMessage; }
            set { Set<string>(() => ProcessMessage, ref _ProcessMessage, value); }
        }
        #endregion
        #region Methods

        public void Convert()
        {
            // A failed check has already shown its own dialog, so returning is the only reaction
            // here.
            bool result = CheckFolder();

            if (result == false)
                return;


            // Runs on a thread-pool task, so Convert returns before any file is processed.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    ProcessMessage = string.Format("开始转换模板文件。");
                    DirectoryInfo sourceFolder = new DirectoryInfo(SourceFolder);

                    // Only files directly in the source folder are visited; subfolders are
                    // ignored. An exception from any file ends the loop, later files stay
                    // unconverted, and the catch below reports it.
                    foreach (FileInfo file in sourceFolder.GetFiles())
                    {
                        TranslateTemplate(file);
                    }

                    ProcessMessage = string.Format("模板文件已全部转换完成。");


                }
                catch (Exception ex)
                {


                    ProcessMessage = string.Format("转换失败：{0}", ex.Message);
                    LogBuilder.Logger.ErrorFormat("转换失败：", ex);
                }
            });




        }

        private void TranslateTemplate(FileInfo file)
        {
            // The comparison is case-sensitive, so a file ending in .TCF falls to the else branch
            // and is reported as unprocessable.
            if (file.Extension == _tdcfExtension)
            {
                TranslateTDCFTemplate(file);
            }
            else if (file.Extension == _tcfExtension)
            {
                // A loose .tcf is written straight into the chosen target folder under its own
                // name.
                TranslateTCFTemplate(TargetFolder, file);
            }
            else
            {
                ProcessMessage = string.Format("{0}: 文件无法处理。", file.FullName);
                LogBuilder.Logger.FatalFormat("{0} 文件无法处理。", file.FullName);
            }

        }

        /// <summary>
        /// Unzips the .tdcf into TargetFolder/&lt;name without extension&gt; and converts the first
        /// .tcf found there in place. It then zips that .tcf together with the first .dcf into
        /// TargetFolder/&lt;original name&gt; and removes the scratch folder. For example, input
        /// a.tdcf uses scratch folder TargetFolder\a and produces TargetFolder\a.tdcf.
        /// </summary>
        private void TranslateTDCFTemplate(FileInfo file)
        {
            ProcessMessage = string.Format("正在处理: {0}",file.Name);
            LogBuilder.Logger.Info(ProcessMessage);
            // 解压tdcf 模板文件， 除去后续。
            string targetFolderPath = Path.Combine(TargetFolder, Path.GetFileNameWithoutExtension(file.Name));

            string targetTdcfFilePath = Path.Combine(TargetFolder, file.Name);

            // 解压源文件
            bool result = UnZipFile(file.FullName, targetFolderPath);

            string dirName = string.Empty;

            if (result)
            {
                // 获得解压之后的目标文件夹
                DirectoryInfo destDir = new DirectoryInfo(targetFolderPath);

                // 获取tcf文件
                FileInfo templateFile = destDir.GetFiles().FirstOrDefault(x => x.Extension == _tcfExtension);

                // 获取readme 文件，如果有修改的话，需要一起修改
                FileInfo readmeFile = destDir.GetFiles().FirstOrDefault(x => x.Extension == _dcfExtension);

                // 模板转换过程
                string tcfFile_targetPath = Path.Combine(templateFile.DirectoryName);

                // Passing the scratch folder as the target makes TranslateTCFTemplate write its
                // output to the same path the .tcf came from, so templateFile.FullName names the
                // converted archive when it is zipped below.
                TranslateTCFTemplate(tcfFile_targetPath, templateFile);

                // 打zip过程
                List<string> filelist = new List<string>();
                filelist.Add(templateFile.FullName);

                // 有可能还有readme
                if (readmeFile != null)
                {
                    filelist.Add(readmeFile.FullName);
                }

                // 打包生成的文件
                if (File.Exists(targetTdcfFilePath))
                {
                    // Removes the output of an earlier run before the new archive is created.
                    File.Delete(targetTdcfFilePath);
                }


                ZipFileHelper.CreateZipFile(filelist, targetTdcfFilePath);

                // 删除解压的目录
                Directory.Delete(targetFolderPath, true);

                ProcessMessage = string.Format("{0}: 已经处理完成。",file.Name);
                LogBuilder.Logger.Info(ProcessMessage);

            }
            else
            {
                ProcessMessage = string.Format("{0}: 处理失败。",file.Name);
                LogBuilder.Logger.FatalFormat("{0} 解压失败。", file.FullName);

            }
        }

        /// <summary>
        /// Unzips the .tcf into targetFolder/&lt;name without extension&gt;, edits the first .tpl
        /// and the first readme entry there, and zips just those two into targetFolder/&lt;original
        /// name&gt;. When called from the .tdcf path, that output path is the source archive
        /// itself; it can be deleted below because its contents were already extracted.
        /// </summary>
        private void TranslateTCFTemplate(string targetFolder, FileInfo file)
        {
            ProcessMessage = string.Format("正在处理: {0}", file.Name);
            LogBuilder.Logger.Info(ProcessMessage);
            // 解压tcf 模板文件
            string targetFolderPath = Path.Combine(targetFolder, Path.GetFileNameWithoutExtension(file.Name));

            string targetTdcfFilePath = Path.Combine(targetFolder, file.Name);

            // 解压源文件
            bool result = UnZipFile(file.FullName, targetFolderPath);

            string dirName = string.Empty;

            if (result)
            {

                DirectoryInfo destDir = new DirectoryInfo(targetFolderPath);
                FileInfo templateFile = destDir.GetFiles().FirstOrDefault(x => x.Extension == _tplExtension);
                FileInfo readmeFile = destDir.GetFiles().FirstOrDefault(x => x.Name.Contains(_readme));

                TemplateBase newTemplateData = TemplateFile.LoadFromFilePath(templateFile.FullName, TemplateOperatePermission.All);
                // Only the 15th character changes; see ConvertModelNumber.
                newTemplateData.ModelNumber = ConvertModelNumber(newTemplateData.ModelNumber);
                // Product is kept equal to the converted model number.
                newTemplateData.Product = newTemplateData.ModelNumber;

                // 通过rule获取lowerlimit，upperlimit等参数信息
                ModelNumberAdapter.Instance.ApplyModelNumberRule(newTemplateData, false);

                // 捆绑参数关系
                LinkRelationHelper.TryApplytTemplateLink(newTemplateData);

                //处理多参数捆绑关系
                ComplexLinkService.Instance.TryAppliedLink(newTemplateData);

                // 加完限幅，捆绑参数信息以后保存文件
                TemplateFile.Save(newTemplateData, templateFile.FullName);


                // DeserialObjectFile catches and logs read or parse errors and then returns null
                // for this class type.
                Readme readmeModel = DeserialObjectFile<Readme>(readmeFile.FullName);

                readmeModel.ModelNumber = newTemplateData.ModelNumber;

                // Overwrites the readme in the scratch folder so the new model number goes into
                // the rebuilt archive.
                SerialObjectFile<Readme>(readmeFile.FullName, readmeModel);


                // 删除之前的文件
                if (File.Exists(targetTdcfFilePath))
                {
                    File.Delete(targetTdcfFilePath);
                }


                List<string> filelist = new List<string>();
                filelist.Add(templateFile.FullName);

                // 先读取模板文件信息，然后修改型号，再转换，由于修改型号会导致后边的值域判断出问题，所以要修改型号。
                filelist.Add(readmeFile.FullName);

                // The archive holds only the template and the readme; any other extracted entries
                // are lost when the scratch folder is deleted next.
                ZipFileHelper.CreateZipFile(filelist, targetTdcfFilePath);

                Directory.Delete(targetFolderPath, true);
                ProcessMessage = string.Format("{0}: 已经处理完成。",file.Name);
                LogBuilder.Logger.Info(ProcessMessage);

            }
            else
            {
                ProcessMessage = string.Format("{0}: 处理失败。",file.Name);
                LogBuilder.Logger.FatalFormat("{0} 解压失败。", file.FullName);

            }


        }

        /// <summary>
        /// Flips the character at index 14 (the 15th) between P and D: P becomes D and any other
        /// character becomes P. For example, a number with P there gets D, and one with D or X
        /// there gets P. The input needs at least 15 characters or Substring throws.
        /// </summary>
        private string ConvertModelNumber(string modelnumber)
        {
            // 目标型号由源型号取反得来
            // 第15位 由源型号取反得来
            string source = modelnumber.Substring(14, 1);

            string target = source.Equals("P") ? "D" : "P";

            // 用新的型号替换源型号
            StringBuilder str = new StringBuilder(modelnumber);

            // Limiting Replace to index 14 with length 1 leaves matching characters elsewhere in
            // the model number unchanged.
            return str.Replace(source, target, 14, 1).ToString();

        }

        /// <summary>
        /// Checks the source and then the target, each first for blank and then for existence. The
        /// first failure shows an auto-closing dialog and returns false, so only one message
        /// appears per attempt.
        /// </summary>
        private bool CheckFolder()
        {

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

            // Cancelling or closing the dialog leaves SourceFolder unchanged.
            System.Windows.Forms.FolderBrowserDialog fbDialog = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult dialogRe = fbDialog.ShowDialog();


            if (dialogRe == System.Windows.Forms.DialogResult.OK)
            {
                SourceFolder = fbDialog.SelectedPath;

            }

        }

        public void SelectedTargetFolder()
        {
            System.Windows.Forms.FolderBrowserDialog fbDialog = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult dialogRe = fbDialog.ShowDialog();


            if (dialogRe == System.Windows.Forms.DialogResult.OK)
            {
                // As with the source, only an OK result replaces TargetFolder.
                TargetFolder = fbDialog.SelectedPath;

            }


        }

        private bool UnZipFile(string sourceZipFile, string destDirectory)
        {

            // Deleting an existing destination first leaves only this archive's entries there, so
            // the callers' FirstOrDefault lookups cannot pick up files from an earlier run.
            if (Directory.Exists(destDirectory))
                Directory.Delete(destDirectory, true);


            return ZipFileHelper.UnZipFile(sourceZipFile, destDirectory);

        }

        /// <summary>
        /// Reads the file through XmlDocument with no resolver, so external resources are not
        /// fetched, and passes its InnerXml to XmlSerialize. On any exception it logs the message
        /// and the inner message and returns default(T), which is null for reference types.
        /// </summary>
        private T DeserialObjectFile<T>(string filePath)
        {
            T model = default(T);

            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(filePath);
                return XmlSerialize.Instance.Deserialize<T>(xDoc.InnerXml);


            }
            catch (Exception ex)
            {
                var result = string.Format("[Exception] DeserialObjectFile exception {0},inner exception:{1}", ex.Message,
                                           ex.InnerException == null ? string.Empty : ex.InnerException.Message);
                DotNet.Log4Net.LogBuilder.Logger.Error(result);
            }
            return model;
        }
        private bool SerialObjectFile<T>(string filePath, T data)
        {
            try
            {
                string content = XmlSerialize.Instance.Serialize<T>(data);

                // FileMode.Create replaces an existing file, and WriteLine adds a trailing line
                // break after the XML.
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine(content);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // On any exception the message is logged and false is returned; nothing is
                // rethrown.
                var result = string.Format("[Exception]  SerialObjectFile exception {0},inner exception:{1}", ex.Message,
                                           ex.InnerException == null ? string.Empty : ex.InnerException.Message);

                DotNet.Log4Net.LogBuilder.Logger.Error(result);

                return false;
            }
        }
        #endregion
    }

}
