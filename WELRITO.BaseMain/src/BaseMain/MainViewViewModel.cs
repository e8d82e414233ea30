/*
 * Backs the main window. It exposes the logo image and its visibility, the version text and the
 * selected language. It turns the window state, loaded and help actions into messenger messages or
 * a help file launch. Choosing a language item updates the shared language setting, stores it in
 * the configuration, swaps the license file, broadcasts a notification and reloads the template
 * data. Construction also reads the logo settings and loads the model number data.
 */
namespace WELRITO.BaseMain
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using DotNet.Utility;
    using WELRITO.DataManager;
    using System.Diagnostics;
    using WELRITO.Data.Language;
    using WELRITO.Service;

    /// <summary>
    /// 主窗口VM。
    /// </summary>
    public class MainViewViewModel : ViewModelBase
    {
        /// <summary>
        /// 公共属性改变
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 初始化主窗口VM。
        /// </summary>
        public MainViewViewModel()
        {
            WindowStateChangedCommand = new RelayCommand(OnWindowStateChangedCommand);
            WindowLoadedCommand = new RelayCommand(OnWindowLoadedCommand);
            HelpCommand = new RelayCommand(OnHelpCommand);
            // The integer value of the current language becomes the selection index directly.
            SetSelectCurrentLanguage();
            bool showLogo = ConfigAppSettings.GetAppSettingBoolean("HasLogo",true);
            // Hidden, not Collapsed, so a disabled logo still keeps its layout space.
            ImgVisiable = showLogo?Visibility.Visible:  Visibility.Hidden;
            // IsCallaZo picks the alternate logo; it defaults to false.
            ImagePath = ConfigAppSettings.GetAppSettingBoolean("IsCallaZo", false) ? "/WELRITO.BaseMain;component/Image/logo_IB.png" : "/WELRITO.BaseMain;component/Image/logo.png";
            //加载型号信息
            ModelNumberFactory.Instance.ReadLoadModelNumbers();
        }

        private string _imagePath;

        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                // Setting the same path again raises no notification.
                if (_imagePath != value)
                {
                    this._imagePath = value;
                    OnPropertyChanged("ImagePath");
                }
            }
        }


        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }



        private int _languageSelectedIndex;
        /// <summary>
        /// 获取或设置系统语言列表
        /// 
        /// 获取或设置选择索引。
        /// </summary>
        /// <value>选择索引。</value>
        public int LanguageSelectedIndex
        {
            get
            {
                return _languageSelectedIndex;
            }
            set
            {
                _languageSelectedIndex = value;
                RaisePropertyChanged(() => LanguageSelectedIndex);
            }
        }
        private Visibility _imgVisiable;

        public Visibility ImgVisiable
        {
            get { return _imgVisiable; }
            set { _imgVisiable = value;
            RaisePropertyChanged(() => ImgVisiable);
            }
        }

        /// <summary>
        /// 获取窗体标题
        /// </summary>
        public string Version
        {
            get
            {
                // Read from VersionInfo on each access, so no change notification is raised for
                // it.
                return VersionInfo.Version;
            }
        }


        /// <summary>
        /// 获取窗口状态改变命令。
        /// </summary>
        /// <value>窗口状态改变命令。</value>
        public RelayCommand WindowStateChangedCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// 获取窗口加载命令。
        /// </summary>
        /// <value>窗口加载命令。</value>
        public RelayCommand WindowLoadedCommand
        {
            get;
            private set;
        }



        /// <summary>
        /// 获取窗口帮助命令。
        /// </summary>
        /// <value>窗口帮助命令。</value>
        public RelayCommand HelpCommand
        {
            get;
            private set;
        }

        #region 帮助

        private void OnHelpCommand()
        {
            try
            {
                // Chinese opens Help_CN.pdf and English opens Help_EN.pdf, both passed to
                // Process.Start. Any other language value does nothing.
                if (LanguageSetting.CurrentLanguage == (int)Language.Chinese)
                {
            
                    System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "\\Help_CN.pdf");
                }
                else if (LanguageSetting.CurrentLanguage == (int)Language.English)
                {
                    System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "\\Help_EN.pdf");
                }
            }
            catch (Exception ex)
            {
                // A missing file or viewer appears as a message box with the full exception text
                // instead of an unhandled error.
                MessageBox.Show(ex.ToString());
            }
        }

        #endregion

        /// <summary>
        /// 设置当前选择语言。
        /// </summary>
        private void SetSelectCurrentLanguage()
        {
            LanguageSelectedIndex = LanguageSetting.CurrentLanguage;
        }

        /// <summary>
        /// 处理窗口状态改变操作。
        /// </summary>
        private void OnWindowStateChangedCommand()
        {
            // Sent with token 1, so only recipients registered for WindowCommandMessage with token
            // 1 receive it. The loaded command uses 2 for both the type and the token.
            Messenger.Default.Send(new WindowCommandMessage(1),1);
        }
        /// <summary>
        /// 处理窗口加载操作。
        /// </summary>
        private void OnWindowLoadedCommand()
        {
            Messenger.Default.Send(new WindowCommandMessage(2),2);
        }



        /// <summary>
        /// 当实现时调用以分离ViewModel事件处理程序。
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
        }

        private ComboBoxItem _selectedItem;

        public ComboBoxItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (this._selectedItem != value)
                {
                    // The item must be non-null, since its Content is read straight after
                    // assignment. Reselecting the same item skips all the side effects below.
                    this._selectedItem = value;
                    RaisePropertyChanged(() => SelectedItem);

                    string language = GetLanguageValue(SelectedItem.Content.ToString());
                    // Anything other than en-US is stored as Chinese, including the zh-CN fallback
                    // from GetLanguageValue.
                    LanguageSetting.CurrentLanguage = (language == "en-US" ? (int)Language.English : (int)Language.Chinese);
                    ConfigAppSettings.SetAppSetting("CurrentLanguage", language == "en-US" ? "en-US" : "zh-CN");
                    ChangeLicense(language);
                    // The bool true with token 6 reaches only recipients registered for that
                    // token. The template files are reloaded afterwards.
                    Messenger.Default.Send<bool>(true,6);
                    TemplateFactory.Instance.LoadRCDBFiles();
                }
            }
        }
        string GetLanguageValue(string content)
        {
            string head = "zh-CN";
            // Compares the item text with the Chinese and English resource strings. Text that
            // matches neither, or a missing resource, falls back to zh-CN. For example, content
            // equal to the English resource yields en-US.
            if (content.Equals(Application.Current.TryFindResource("Chinese")) && Application.Current.TryFindResource("Chinese") != null)
            {
                head = "zh-CN";
            }
            else if (content.Equals(Application.Current.TryFindResource("English")) && Application.Current.TryFindResource("English") != null)
            {
                head = "en-US";
            }
            return head;
        }
        /// <summary>
        /// 切换 License 文件
        /// </summary>
        /// <param name="Type"></param>
        public void ChangeLicense(string Type)
        {
            try
            {
                // The License file in the base directory is overwritten with the copy for the
                // language from the LicenseFile folder. zh-CN takes License(CHS).txt, and any
                // other code takes License.txt.
                string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "License"); //原license文件路径
                string path2 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenseFile", "License.txt");//被复制的License文件路径
                switch (Type)
                {
                    case "zh-CN":
                        path2 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenseFile", "License(CHS).txt");
                        break;
                    default:
                        path2 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenseFile", "License.txt");
                        break;
                }
                // Any failure, such as a missing source file, is swallowed, so the language change
                // still completes.
                System.IO.File.Copy(path2, path, true);
            }
            catch 
            {
                
            }

        }
    }
}
