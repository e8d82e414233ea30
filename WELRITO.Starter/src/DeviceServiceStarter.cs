/*
 * Initialises the devices through DeviceManager.Instance.InitDevices on a task started by Start,
 * sets Status to Running or Fail, and then raises OnStatusChanged once from that task. Unlike
 * CPSPlugStarter and DBServiceStarter, it returns true from IsExistsIfFail and IsNoLoadIfRun.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.PlugFrame;
using WELRITO.Service.DeviceService;

namespace WELRITO.Starter {
    /// <summary>
    /// 启动DeviceEqpService服务
    /// </summary>

    [Export(typeof (IPlugStarter))]
    public class DeviceServiceStarter : IPlugStarter {
        /// <summary>
        /// Same Index value as LinkRuleStarter.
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

        public string Name {
            get {
                return "EquipmentInfo".FindKey();
            }
        }

        /// <summary>
        /// Returns as soon as the task is queued, so the caller must watch OnStatusChanged or
        /// Status to learn when InitDevices has finished.
        /// </summary>
        public void Start() {
            Status = StarterStatus.Initing;
            Task.Factory.StartNew(() => {
                LoadData();

                // Handlers run on the task's thread, not on the thread that called Start.
                if (OnStatusChanged != null)
                    OnStatusChanged(this, new StarterEventArgs(Status));
            });
        }

        private void LoadData() {
            Status = StarterStatus.Loading;
            try {
                // Any exception from InitDevices is logged and turns the step into Fail. Nothing
                // is retried.
                DeviceManager.Instance.InitDevices(); //加载设备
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
                return "20160908";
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
