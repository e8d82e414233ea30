using System;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.ModuleManager;
using WELRITO.PlugFrame;

namespace WELRITO.Starter {
    [System.ComponentModel.Composition.Export(typeof(IPlugStarter))]
    public class ModulesStarter : IPlugStarter {
        public int Index {
            get {
                return 7;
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

        public bool IsNoLoadIfRun {
            get {
                return false;
            }
        }

        public string Key {
            get {
                return "20171013";
            }
        }

        public string Name {
            get {
                return "LoadingModules".FindKey();
            }
        }

        public StarterStatus Status {
            get; protected set;
        }

        public event EventHandler<StarterEventArgs> OnStatusChanged;

        /// <summary>
        /// Unlike the other steps, this runs on the caller's thread. Start returns only after
        /// LoadModules ends, and OnStatusChanged is raised on that thread. Status never passes
        /// through Loading.
        /// </summary>
        public void Start() {
            Status = StarterStatus.Initing;
            try {
                // An exception from LoadModules is logged and reported as Fail.
                ModuleManager.ModuleManager.Instance.LoadModules();

                Status = StarterStatus.Running;
            }
            catch (Exception ex) {
                Logger.Error("Start error : " + ex.Message,ex);
                Status = StarterStatus.Fail;
            }
            if (OnStatusChanged != null)
                OnStatusChanged(this,new StarterEventArgs(Status));
        }

        public void Stop() {
        }
    }
}
