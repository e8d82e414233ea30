/*
 * Runs the plug-in starters behind a loading window. The constructor launches a background thread
 * that orders the collected starters by Index, starts each one, and waits until every starter has
 * reported Running or Failed. Status lines go to the window's label through the dispatcher and are
 * logged. If any starter failed or an exception occurs, all starters are stopped and the window
 * stays open with the error text. Otherwise MainView becomes the main window and this window
 * closes.
 */
namespace WELRITO.BaseMain
{
    using WELRITO.PlugFrame;
    using WELRITO.Service;
    using GalaSoft.MvvmLight.Messaging;
    using GFramework.BlankWindow;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using WELRITO.Controls;
    using DotNet.Language;

    /// <summary>
    /// 初始化加载界面。
    /// </summary>
    public partial class InitializeView : BlankWindow
    {
        /// <summary>
        /// 初始化界面。
        /// </summary>
        public InitializeView()
        {
            InitializeComponent();
            Start();
        }
        /// <summary>
        /// 启动加载。
        /// </summary>
        public void Start()
        {
            // The apartment state can only be set before the thread starts. IsBackground lets the
            // process exit without waiting for this loader thread.
            Thread dataLoad = new Thread(new ParameterizedThreadStart(DataLoad)); 
            dataLoad.SetApartmentState(ApartmentState.STA);
            dataLoad.IsBackground = true;
            dataLoad.Start();
        }

        /// <summary>
        /// 设置提示信息。
        /// </summary>
        /// <param name="message">提示信息。</param>
        void SetMessage(string message,bool isLog=true)
        {
            // DataLoad runs off the UI thread, so the label is updated through Invoke, which
            // blocks until the UI thread has applied the text.
            labInfo.Dispatcher.Invoke(new Action(() =>
            {
                labInfo.Text = message;

            }));
            if (isLog)
            {
                DotNet.Log4Net.LogBuilder.Logger.Info(message);
            }
        }

        private void DataLoad(object obj)
        {
            List<IPlugStarter> plugStarters = null;
            List<IPlugStarter> defaultStarters = PlugCollector._Instance.StarterPlugs;
            string errorMsg = string.Empty;

            // With no starters, the error text is shown and the loader returns, leaving this
            // window open.
            if (defaultStarters == null || defaultStarters.Count == 0)
            {
                errorMsg= LanguagePackage.FindKey("GetStartPlugError");
                SetMessage(errorMsg, true);
                return;
            }

            // OrderBy is stable, so starters with equal Index keep their collected order. Starters
            // with Index values 2, 0 and 1 start in the order 0, 1, 2.
            plugStarters = defaultStarters.OrderBy(a => a.Index).ToList();

            errorMsg = LanguagePackage.FindKey("StartIntilize");
            SetMessage(errorMsg, true);
            bool isFail = false;
            try
            {
                int complexStarter = 0;
                plugStarters.ForEach(s =>
                {
                    DotNet.Log4Net.LogBuilder.Logger.InfoFormat(string.Format("Start : {0}-{1}", s.GetType().Name, s.Status.ToString()));
                    // Declared inside the lambda, so each starter gets its own flag, and repeated
                    // events from one starter cannot raise the completion count more than once.
                    int done = 0;
                    s.OnStatusChanged += new EventHandler<StarterEventArgs>((o, e) =>
                    {

                        // Each starter counts once toward completion, at its first Running or Failed
                        // event.
                        if (e.Status == StarterStatus.Running || e.Status == StarterStatus.Failed)
                        {
                            if (Interlocked.Exchange(ref done, 1) == 0)
                            {
                                Interlocked.Increment(ref complexStarter);
                            }
                            if (e.Status == StarterStatus.Failed)
                            {
                                isFail = true;
                            }
                            DotNet.Log4Net.LogBuilder.Logger.InfoFormat(string.Format("Started : Name : {0}- Status: {1}", o.GetType().Name, e.Status.ToString()));
                        }
                    });
                    // The handler is attached before Start, so a status raised synchronously
                    // inside Start is still counted.
                    s.Start();

                });

                // Polls every 5 ms with no time limit. The loop ends only once the count reaches
                // the number of starters, so a starter that never reports Running or Failed keeps
                // the window waiting.
                while (true)
                {
                    if (plugStarters.Count == Thread.VolatileRead(ref complexStarter))
                    {
                        break;
                    }
                    Thread.Sleep(5);
                }

                if (isFail)
                {
                    // A single failure stops every starter, including those that reached Running.
                    foreach (IPlugStarter starter in plugStarters)
                    {
                        starter.Stop();
                    }
                    errorMsg = LanguagePackage.FindKey("IntilizeFaild");
                    SetMessage(errorMsg, true);
                }
                else
                {
                    errorMsg = LanguagePackage.FindKey("LoadingMainView");
                    SetMessage(errorMsg , true);

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        var window = MainView.Instance;

                        //主窗体载入
                        Application.Current.MainWindow = window;
                        window.Show();
                        this.Close();
                    }));
                }
            }
            catch (Exception exp)
            {
                errorMsg = exp.Message;
                DotNet.Log4Net.LogBuilder.Logger.Error("DataLoad error : " + errorMsg, exp);
                SetMessage(errorMsg, true);
                // Every starter is stopped here, including any whose Start was not reached before
                // the exception.
                plugStarters.ForEach(s =>
                {
                    s.Stop();
                });
            }
        }
        /// <summary>
        /// Maps a status to its localized text with one leading space; for example, Running gives "
        /// " plus the Running entry. Values outside the five cases give an empty string.
        /// </summary>
        string GetStarterStatus(StarterStatus status)
        {
            switch (status)
            {
                case StarterStatus.Create:
                    return string.Format(" {0}", LanguagePackage.FindKey("Initializing"));
                case StarterStatus.Loading:
                    return string.Format(" {0}", LanguagePackage.FindKey("Loading"));
                case StarterStatus.Running:
                    return string.Format(" {0}", LanguagePackage.FindKey("Running"));
                case StarterStatus.Stop:
                    return string.Format(" {0}", LanguagePackage.FindKey("Stop"));
                case StarterStatus.Failed:
                    return string.Format(" {0}", LanguagePackage.FindKey("Failed"));
                default:
                    break;
            }
            return string.Empty;
        }
    }
}
