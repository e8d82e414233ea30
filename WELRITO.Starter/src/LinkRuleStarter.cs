/*
 * Calls Init(null) on every plug in LinkRulePlugManager.Instance.RulePlugs on a task started by
 * Start. It reports Running when all of them succeed and Fail on the first exception, then raises
 * OnStatusChanged once from the task.
 */
using System;
using System.Threading.Tasks;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.ComplexRule;
using WELRITO.PlugFrame;

namespace WELRITO.Starter {
    /// <summary>
    /// 加载规则
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(IPlugStarter))]
    public class LinkRuleStarter : IPlugStarter {
        /// <summary>
        /// Shares Index 5 with DeviceServiceStarter.
        /// </summary>
        public int Index {
            get {
                return 5;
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

        /// <summary>
        /// Uses the same FindKey key as ModulesStarter, so both steps get the same Name.
        /// </summary>
        public string Name {
            get {
                return "LoadingModules".FindKey();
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

        /// <summary>
        /// An empty RulePlugs list still ends in Running.
        /// </summary>
        private void LoadData() {
            Status = StarterStatus.Loading;
            try {
                // Init(null) is called on each rule plug in list order. The first one that throws
                // stops the loop; plugs already initialised stay so, and the step reports Fail.
                LinkRulePlugManager.Instance.RulePlugs.ForEach(x => x.Init(null));
                Status = StarterStatus.Running;
            }
            catch (Exception ex) {
                Logger.Error("LinkRuleStarter -> LoadData error : " + ex.Message,ex);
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
                return "20180530";
            }
        }

        public event EventHandler<StarterEventArgs> OnStatusChanged;
        /// <summary>
        /// True here, as IsExistsIfFail is, just as in the Device, Excel, File and LinkManager
        /// steps; CPSPlugStarter, DBServiceStarter and ModulesStarter return false for both.
        /// </summary>
        public bool IsNoLoadIfRun {
            get {
                return true;
            }
        }
    }
}
