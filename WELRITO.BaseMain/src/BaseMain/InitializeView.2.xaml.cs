/*
 * Splash window that runs the ordered plug-in starters on a background STA thread and shows each
 * starter's progress in a label. DataLoad starts the starters in Index order and polls each status
 * every 100 ms until the starter fails, stops or runs. It stops every starter if a required one
 * fails or anything throws. When all pass, it switches to the UI thread to show MainView as the
 * application's main window and close itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using System.Threading;
using WELRITO.PlugFrame;

namespace WELRITO.BaseMain
{
    /// <summary>
    /// InitializeView.xaml 的交互逻辑
    /// </summary>
    public partial class InitializeView : GFramework.BlankWindow.BlankWindow
    {
        public InitializeView()
        {
            InitializeComponent();
            Start();
        }

        public void Start()
        {
            // A background thread cannot keep the process alive once the windows are gone.
            // DataLoad receives null, since Start passes no argument.
            Thread thread = new Thread(DataLoad);
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 设置提示信息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isLog"></param>
        void SetMessage(string message, bool isLog = true)
        {
            // Invoke blocks the loader thread until the UI thread has set the text, so messages
            // appear in the order they were produced.
            labInfo.Dispatcher.Invoke(new Action(() =>
            {
                labInfo.Text = message;
            }));
            if (isLog)
            {
                LogBuilder.Logger.Info(message);
            }
        }

        void DataLoad(object obj)
        {
            List<IPlugStarter> startes = null;
            var plugs = PlugCollector._Instance.StarterPlugs;
            string message = string.Empty;
            // With no starters, the error text is shown and the splash stays open with no main
            // window.
            if (plugs == null || plugs.Count == 0)
            {
                message = DotNet.Language.LanguagePackage.FindKey("GetStartPlugError");
                SetMessage(message);
                return;
            }
            else
            {
                startes = plugs.OrderBy(a => a.Index).ToList();
                message = DotNet.Language.LanguagePackage.FindKey("StartIntilize");
                SetMessage(message);
            }
            bool starterFailed = false;
            try
            {
                foreach (IPlugStarter item in startes)
                {
                    item.Start();
                    item.OnStatusChanged += (o, e) =>
                    {
                    };
                    // A starter with both IsExistsIfRun and IsNoLoadIfRun set is not waited for;
                    // every other starter is polled until it settles.
                    if (item.IsExistsIfRun)
                    {
                        switch (item.IsNoLoadIfRun)
                        {
                            case true:
                                continue;
                            default:
                                // Polls with no time limit, so a starter that stays in Initing or
                                // Loading keeps this loop running. Status lines are shown but not
                                // logged.
                                while (true)
                                {
                                    message = item.Name + GetStarterStatus(item.Status);
                                    SetMessage(message, false);
                                    if (item.Status == StarterStatus.Fail || item.Status == StarterStatus.Stopped || item.Status == StarterStatus.Running)
                                        break;
                                    Thread.Sleep(100);
                                }
                                break;
                        }
                    }
                    else
                    {
                        while (true)
                        {
                            message = item.Name + GetStarterStatus(item.Status);
                            SetMessage(message, false);
                            if (item.Status == StarterStatus.Fail || item.Status == StarterStatus.Stopped || item.Status == StarterStatus.Running)
                                break;
                            Thread.Sleep(100);
                        }
                    }
                    // A failed starter aborts loading unless IsExistsIfFail is set. A starter that
                    // was not waited for is judged by its status at this moment.
                    if (item.Status == StarterStatus.Fail && !item.IsExistsIfFail)
                    {
                        starterFailed = true;
                        break;
                    }
                }
                if (starterFailed)
                {
                    // Stop is called on every starter in the sorted list, including any after the
                    // failed one that were never started.
                    foreach (IPlugStarter item in startes)
                    {
                        item.Stop();
                    }
                    return;
                }
                //加载主窗口
                message = DotNet.Language.LanguagePackage.FindKey("LoadingMainView");
                SetMessage(message);
                // MainView becomes MainWindow and is shown before this window closes, so one
                // window stays open throughout.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MainView main = MainView.Instance;
                    Application.Current.MainWindow = main;
                    main.Show();
                    Close();
                }));
            }
            catch (Exception ex)
            {
                message = ex.Message;
                LogBuilder.Logger.Error("DataLoad error : " + message, ex);
                SetMessage(message);
                // startes is assigned before the try block, so it is not null here.
                startes.ForEach(s => s.Stop());
            }
        }

        /// <summary>
        /// Returns a leading space plus the localized word, so item.Name plus the result reads like
        /// "Name Running". Statuses outside the switch add nothing.
        /// </summary>
        string GetStarterStatus(StarterStatus status)
        {
            switch (status)
            {
                case StarterStatus.Initing:
                    return string.Format(" {0}", DotNet.Language.LanguagePackage.FindKey("Initializing"));
                case StarterStatus.Loading:
                    return string.Format(" {0}", DotNet.Language.LanguagePackage.FindKey("Loading"));
                case StarterStatus.Running:
                    return string.Format(" {0}", DotNet.Language.LanguagePackage.FindKey("Running"));
                case StarterStatus.Stopped:
                    return string.Format(" {0}", DotNet.Language.LanguagePackage.FindKey("Stop"));
                case StarterStatus.Fail:
                    return string.Format(" {0}", DotNet.Language.LanguagePackage.FindKey("Failed"));
                default:
                    return string.Empty;
            }
        }
    }
}
