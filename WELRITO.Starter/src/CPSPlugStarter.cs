/*
 * Makes sure a per-version copy of the CPS plug files exists under CPSPlugins in the application
 * base directory. Start sets Initing, runs LoadData on a task from Task.Factory.StartNew and
 * returns at once. LoadData reads a version string from RCDB/Revison.txt. When the string has the
 * expected form and no folder of that name exists yet, it creates the folder and copies into it a
 * fixed list of DLL, config, SDF and CSV files plus the RCDB/DMR tree. When LoadData ends, the
 * task raises OnStatusChanged once with the final Status. A folder that already exists is left as
 * it is, so files are copied only once per version string.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using DotNet.Utility;
using WELRITO.PlugFrame;

namespace WELRITO.Starter {
    /// <summary>
    /// 按版本复制CPS插件文件
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(IPlugStarter))]
    public class CPSPlugStarter : IPlugStarter {
        public int Index {
            get {
                return 1;
            }
        }

        public bool IsExistsIfFail {
            get {
                return false;
            }
        }

        public bool IsExistsIfRun {
            get {
                return false;
            }
        }

        public string Name {
            get {
                return "CPSPlug".FindKey();
            }
        }

        public void Start() {
            // Set before the task starts, so Status reads Initing as soon as Start returns; the
            // task then moves it to Loading and on to Running or Fail.
            Status = StarterStatus.Initing;
            Task.Factory.StartNew(() => {
                LoadData();

                if (OnStatusChanged != null)
                    OnStatusChanged(this, new StarterEventArgs(Status));
            });
        }

        private void LoadData() {
            Status = StarterStatus.Loading;
            try {
                // Only the first line of RCDB/Revison.txt is read. A missing or empty file throws
                // here, and the step reports Fail.
                string firstLine = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"RCDB","Revison.txt"))[0];
                // The version is everything after the first colon: for "Rev:a.b.c.d", IndexOf
                // gives 3 and Substring(4) yields "a.b.c.d". With no colon, IndexOf gives -1 and
                // the whole line is used.
                string verValue = firstLine.Substring(firstLine.IndexOf(":") + 1);
                // The value must contain exactly three dots. Any other value skips all copying,
                // but the step still reports Running.
                if (!string.IsNullOrWhiteSpace(verValue) && verValue.Count(x => x=='.')==3) {
                    string cpsVersionDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"CPSPlugins",verValue);
                    // The folder's existence is the only check: if it is already there, nothing is
                    // copied, even when the source files have changed.
                    if (!Directory.Exists(cpsVersionDir)) {
                        Directory.CreateDirectory(cpsVersionDir);
                        try {

                        string ruleSource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plug", "ComplexRule", "WELRITO.ComplexRule.GaltaVia.dll");
                        string templateSource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"ParamTemplate.config");
                        string triggerSource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"ParamBaseTriggers.Config");
                        string compactDataSource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"XMLToolCompactData.sdf");//xml基础数据
                        string plugServicesSource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"plug", "PlugService", "WELRITO.PlugService.dll");//plug接口
                        string modelSource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"ModelNumber.csv");//机种代码替换
                        // IsCallaZo, false when missing, swaps in ModelNumber_IB.csv; it is read
                        // again below so that the copy keeps its source's name.
                        if (ConfigAppSettings.GetAppSettingBoolean("IsCallaZo",false)) {
                            modelSource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"ModelNumber_IB.csv");//机种代码替换
                        }
                        string dmrSource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"RCDB","DMR");//解码规则
                        
                        // Every copy overwrites an existing target, and a missing source throws
                        // into the catch below.
                        File.Copy(ruleSource,Path.Combine(cpsVersionDir,"WELRITO.ComplexRule.GaltaVia.dll"),true);//复制CPS规则
                        File.Copy(templateSource,Path.Combine(cpsVersionDir,"ParamTemplate.config"),true);//复制替换规则
                        File.Copy(triggerSource,Path.Combine(cpsVersionDir,"ParamBaseTriggers.Config"),true);//拷贝触发器规则
                        File.Copy(compactDataSource,Path.Combine(cpsVersionDir,"XMLToolCompactData.sdf"),true);//复制基础数据
                        File.Copy(plugServicesSource,Path.Combine(cpsVersionDir,"WELRITO.PlugService.dll"),true);//拷贝plugservice
                        if (ConfigAppSettings.GetAppSettingBoolean("IsCallaZo",false)) {
                            File.Copy(modelSource,Path.Combine(cpsVersionDir,"ModelNumber_IB.csv"),true);//拷贝机种代码替换,
                        }
                        else {
                            File.Copy(modelSource,Path.Combine(cpsVersionDir,"ModelNumber.csv"),true);//拷贝机种代码替换
                        }
                        // The DMR folder ends up as cpsVersionDir\DMR. CopyFolder logs its own
                        // errors and its result is ignored, so a failure here still ends in
                        // Running.
                        CopyFolder(dmrSource,cpsVersionDir);//复制解码规则
                        }
                        catch {
                            // Removes the folder with whatever was copied so far, so the next run
                            // finds no folder and copies again; the rethrow lets the outer catch
                            // log the error and set Fail.
                            Directory.Delete(cpsVersionDir,true);
                            throw;
                        }
                    }
                }
                // Also reached when the version is rejected or its folder already exists, so
                // Running does not mean that anything was copied.
                Status = StarterStatus.Running;
            }
            catch (Exception ex) {
                Logger.Error("CPSPlugStarter loadData error : " + ex.Message,ex);
                Status = StarterStatus.Fail;
            }
        }

        /// <summary>
        /// Copies sourceFolder into a same-named folder under destFolder, recursing into
        /// subfolders, and returns 1, or 0 after logging an exception. A nested call catches its
        /// own errors, so a failing subfolder is logged and the loop goes on with the next entry.
        /// Example: DMR holding file a and subfolder S with file b, copied into V, gives V\DMR\a
        /// and V\DMR\S\b.
        /// </summary>
        private int CopyFolder(string sourceFolder,string destFolder) {
            try {
                string sourceFolderName = Path.GetFileName(sourceFolder);
                string destFolderName = Path.Combine(destFolder,sourceFolderName);

                // strSourceFolder中的文件和文件夹列表
                string[] filesOrFolders = Directory.GetFileSystemEntries(sourceFolder);
                foreach (string subFolderOrFile in filesOrFolders) {
                    // 是一个文件夹
                    if (Directory.Exists(subFolderOrFile)) {
                        string subDestFolder = Path.Combine(destFolderName,Path.GetFileName(subFolderOrFile));
                        if (!Directory.Exists(subDestFolder)) {
                            // Created here too, so an empty source subfolder still appears in the
                            // copy.
                            Directory.CreateDirectory(subDestFolder);
                        }

                        // 递归拷贝
                        CopyFolder(subFolderOrFile,destFolderName);
                        //传递参数目标文件夹，会创建相应的文件夹名称
                    }
                    // 是一个文件
                    else {
                        string subDestFilePath = Path.Combine(destFolderName,Path.GetFileName(subFolderOrFile));
                        // Made only when a file is copied; CreateDirectory also creates any
                        // missing parent folders.
                        if (!Directory.Exists(destFolderName)) {
                            Directory.CreateDirectory(destFolderName);
                        }

                        File.Copy(subFolderOrFile,subDestFilePath,true);
                    }
                }
                return 1;
            }
            catch (Exception ex) {
                Logger.Error("CopyFolder error : " + ex.Message,ex);
                return 0;
            }
        }

        public StarterStatus Status {
            get; protected set;
        }

        public void Stop() {
        }

        public string Key {
            get {
                return "20160623";
            }
        }

        public event EventHandler<StarterEventArgs> OnStatusChanged;

        public bool IsNoLoadIfRun {
            get {
                return false;
            }
        }


        public string Version { get; set; }
    }
}
