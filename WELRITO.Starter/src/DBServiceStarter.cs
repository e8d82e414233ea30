/*
 * Loads the database layer through DataBaseAdapter.Instance on a task started by Start, then hands
 * each of the adapter's LinkRelations to TranslateFactory.Instance.Thranslate. Status goes from
 * Initing to Loading, then to Running or Fail, and OnStatusChanged is raised once at the end. Its
 * Index of 0 is the lowest among these starters.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.PlugFrame;

namespace WELRITO.Starter {
    /// <summary>
    /// 启动Config/DB/File/DataTranslate
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(IPlugStarter))]
    public class DBServiceStarter : IPlugStarter {
        public int Index {
            get {
                return 0;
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
                return "DBFile".FindKey();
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
                var res = DataBaseAdapter.Instance.Load();
                if (!res.IsLoadSuccess) {
                    // If ExceptionDetails is null, ToList throws, and the catch below logs it as
                    // Fail.
                    var exceptions = res.ExceptionDetails.ToList();
                    StringBuilder loadDetail = new StringBuilder();
                    // Only stack traces are collected, one line per non-null entry, and they are
                    // logged as a single entry; the exception messages are not included.
                    exceptions.ForEach(x => {
                        if (x != null) {
                            loadDetail.AppendLine(x.StackTrace);
                        }
                    });
                    Logger.Error(loadDetail.ToString());
                    Status = StarterStatus.Fail;
                    // Returning here skips translation, so a failed load leaves every relation
                    // untranslated.
                    return;
                }
                // Runs only after a successful load. If one Thranslate call throws, the remaining
                // relations are skipped, those already passed stay translated, and the step
                // reports Fail.
                DataBaseAdapter.Instance.LinkRelations.ForEach(TranslateFactory.Instance.Thranslate);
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
                return "20160623";
            }
        }

        public event EventHandler<StarterEventArgs> OnStatusChanged;

        public bool IsNoLoadIfRun {
            get {
                return false;
            }
        }
    }
}
