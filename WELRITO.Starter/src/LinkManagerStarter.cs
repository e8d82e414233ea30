/*
 * Obtains CommonBase.LinkManager.LinkManager.Instance on a task started by Start and turns the
 * outcome into Running or Fail, raised once through OnStatusChanged. The class itself reads and
 * stores no data, and Stop does nothing.
 */
using System;
using System.Threading.Tasks;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.PlugFrame;

namespace WELRITO.Starter {
    /// <summary>
    /// 加载rclinkrule
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(IPlugStarter))]
    public class LinkManagerStarter : IPlugStarter {
        /// <summary>
        /// Index 3, between ExcelStarter (2) and FileStarter (4).
        /// </summary>
        public int Index {
            get {
                return 3;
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
                return "RCDBFiles".FindKey();
            }
        }

        /// <summary>
        /// Initing is set on the caller's thread before the task exists, so once Start has been
        /// called, Status no longer shows its previous value.
        /// </summary>
        public void Start() {
            Status = StarterStatus.Initing;
            Task.Factory.StartNew(() => {
                LoadData();

                // The handler sees the final status, because LoadData has returned by this point;
                // it runs on the task's thread.
                if (OnStatusChanged != null)
                    OnStatusChanged(this, new StarterEventArgs(Status));
            });
        }

        private void LoadData() {
            Status = StarterStatus.Loading;
            try {
                // The hash code is discarded. The call only reads LinkManager.Instance, so that it
                // is first touched here on the worker thread. An exception while getting Instance
                // is logged and reported as Fail.
                CommonBase.LinkManager.LinkManager.Instance.GetHashCode();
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
                return "20180710";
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
