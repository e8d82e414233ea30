/*
 * Fills DataCenter.Instance.TemplateHeaderFiles with TemplateBase headers. If the XML cache at
 * FileManager.TemplateHeaderXmlPath exists, the list is deserialized from it and rebuilt only when
 * TemplateHeaderFile.IsNeedInitialHeaderXML says so. Otherwise the headers come from
 * TemplateHeaderFile.LoadAllHeaders and are written back to that path as a new cache. The work
 * runs on a task started by Start, which raises OnStatusChanged once with Running or Fail.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Archives;
using WELRITO.PlugFrame;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.Starter {
    /// <summary>
    /// 启动Config/DB/File/DataTranslate
    /// </summary>

    [Export(typeof (IPlugStarter))]
    public class FileStarter : IPlugStarter {
        public int Index {
            get {
                return 4;
            }
        }

        public bool IsExistsIfFail {
            get {
                return true;
            }
        }

        public bool IsExistsIfRun {
            get {
                return false;
            }
        }

        public string Name {
            get {
                return "Files".FindKey();
            }
        }

        public void Start() {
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
                //加载Template.Xml
                LoadTemplateXML();
                Status = StarterStatus.Running;
            }
            catch (Exception ex) {
                Logger.Error("LoadData error : " + ex.Message,ex);
                Status = StarterStatus.Fail;
            }
        }

        private void LoadTemplateXML() {
            // The same path is read here and written by LoadTemplateHeaderFiles, so together they
            // act as a read-through cache.
            string strFile = FileManager.TemplateHeaderXmlPath;
            // When there is no cache file yet, the headers are built from scratch, which also
            // writes the cache.
            if (!File.Exists(strFile)) LoadTemplateHeaderFiles();
            else {
                var fs = new FileStream(strFile,FileMode.Open,FileAccess.Read);
                var xs = new XmlSerializer(typeof (List<TemplateBase>));
                // Cleared before deserializing, so if the XML can't be read, the collection stays
                // empty and the exception reaches LoadData as Fail.
                DataCenter.Instance.TemplateHeaderFiles.Clear();
                List<TemplateBase> list = new List<TemplateBase>();
                list = (List<TemplateBase>)xs.Deserialize(fs);
                fs.Close();
                // An empty cache list returns here with the collection cleared and no rebuild, and
                // the step still reports Running.
                if (list == null || list.Count <= 0) return;
                list.ForEach(x => DataCenter.Instance.AddTemplateHeaderFile(x));
                // A rebuild replaces the headers just added from the cache and overwrites the
                // cache file.
                if (TemplateHeaderFile.IsNeedInitialHeaderXML()) {
                    LoadTemplateHeaderFiles();
                }
            }
        }

        private void LoadTemplateHeaderFiles() {
            List<TemplateBase> lstTemplateBase = TemplateHeaderFile.LoadAllHeaders();
            // If no headers are found, the collection and the cache file are left untouched.
            if (lstTemplateBase == null || lstTemplateBase.Count <= 0) return;
            DataCenter.Instance.TemplateHeaderFiles.Clear();
            lstTemplateBase.ForEach(x => DataCenter.Instance.AddTemplateHeaderFile(x));
            FileStream fs = null;
            try {
                // FileMode.Create truncates an existing cache file or creates a new one.
                using (fs = new FileStream(FileManager.TemplateHeaderXmlPath,FileMode.Create)) {
                    XmlSerializer xs = new XmlSerializer(typeof (List<TemplateBase>));
                    xs.Serialize(fs,lstTemplateBase);
                    fs.Close();
                }
            }
            catch (Exception ex) {
                // A write failure only goes to the console. The collection is already filled, so
                // the step still reports Running.
                if (fs != null) fs.Close();
                Console.WriteLine(ex.Message);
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
                return true;
            }
        }
    }
}
