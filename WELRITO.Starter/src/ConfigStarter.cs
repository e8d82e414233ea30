/*
 * Exported to MEF as an IPlugStarter, this step checks whether the shared SerializeConfig instance
 * loaded its configuration. Start sets Status to Initing and hands LoadData to a thread-pool task.
 * LoadData moves Status to Loading, then to Running or Fail. OnStatusChanged is then raised with
 * the final status if anyone has subscribed. Stop does nothing.
 */
using System;
using System.Threading.Tasks;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Config;
using WELRITO.DataManager;
using WELRITO.PlugFrame;

namespace WELRITO.Starter {
    /// <summary>
    /// 启动Config/DB/File/DataTranslate
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(IPlugStarter))]
    public class ConfigStarter : IPlugStarter {
        /// <summary>
        /// Same Index, 1, as CPSPlugStarter.
        /// </summary>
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
                return "ConfigFile".FindKey();
            }
        }

        /// <summary>
        /// Returns at once. OnStatusChanged is raised from the worker task after LoadData.
        /// </summary>
        public void Start() {
            Status = StarterStatus.Initing;
            // Status is then written on the worker thread after Start has returned, so a caller
            // reading it right away may still see Initing or Loading.
            Task.Factory.StartNew(() => {
                LoadData();

                if (OnStatusChanged != null)
                    OnStatusChanged(this, new StarterEventArgs(Status));
            });
        }

        private void LoadData() {
            Status = StarterStatus.Loading;
            try {
                // A false result sets Fail, as an exception does; that is what OnStatusChanged
                // reports.
                Status = SerializeConfig.Instance.IsSuccessLoaded ? StarterStatus.Running : StarterStatus.Fail;
            }
            catch (Exception ex) {
                // An exception raised while getting SerializeConfig.Instance is caught here too.
                Logger.Error("LoadData error : " + ex.Message,ex);
                Status = StarterStatus.Fail;
            }
        }

        public StarterStatus Status {
            get; protected set;
        }

        public void Stop() {
        }

        /// <summary>
        /// This fixed Key is the same string returned by CPSPlugStarter, DBServiceStarter and
        /// FileStarter.
        /// </summary>
        public string Key {
            get {
                return "20160623";
            }
        }

        public event EventHandler<StarterEventArgs> OnStatusChanged;

        /// <summary>
        /// This flag, IsExistsIfFail and IsExistsIfRun are all false for this step.
        /// </summary>
        public bool IsNoLoadIfRun {
            get {
                return false;
            }
        }
    }
}
