/*
 * Subscribes TranslateFactory.Instance.Thranslate to the static ParamBase.TranslateEvent on a task
 * started by Start, and reports Running once the handler is attached. Nothing is read from files
 * here.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.PlugFrame;

namespace WELRITO.Starter {
    /// <summary>
    /// 注册参数翻译事件
    /// </summary>

    [Export(typeof (IPlugStarter))]
    public class ExcelStarter : IPlugStarter {
        /// <summary>
        /// In Index value it sits between CPSPlugStarter (1) and LinkManagerStarter (3).
        /// </summary>
        public int Index {
            get {
                return 2;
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
                return "LanguageLib".FindKey();
            }
        }

        /// <summary>
        /// Status is Initing when Start returns; Running or Fail follows on the task and is
        /// announced by OnStatusChanged.
        /// </summary>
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
                // Each run adds one more subscription to the static event, and Stop does not
                // remove it.
                ParamBase.TranslateEvent += TranslateFactory.Instance.Thranslate;
                Status = StarterStatus.Running;
            }
            catch (Exception ex) {
                Logger.Error("LoadData error : " + ex.Message,ex);
                Status = StarterStatus.Fail;
            }
        }

        public StarterStatus Status {
            get; protected set;
        }

        public void Stop() {
        }

        public string Key {
            get {
                return "20170428";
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
