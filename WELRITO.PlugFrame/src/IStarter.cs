using System.ComponentModel.Composition;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using System;
using System.Collections.Generic;
namespace WELRITO.PlugFrame
{
    /// <summary>
    /// 加载插件
    /// </summary>
    public class PlugCollector
    {

        /// <summary>
        /// 插件目录。
        /// 如果无设置默认为应用程序目录下的plug子目录
        /// </summary>
        public static string PlugsDirectory;

        /// <summary>
        /// 菜单列表
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        private List<IMenuPlug> menuPlugs = new List<IMenuPlug>();

        /// <summary>
        /// 启动器
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        private List<IPlugStarter> starterPlugs = new List<IPlugStarter>();


        /// <summary>
        /// Guards one-time creation of the shared collector across threads.
        /// </summary>
        private static object _lockObj = new object();
        static PlugCollector _instance = null;
        /// <summary>
        /// First access creates the collector and loads plug-ins once, so PlugsDirectory must be
        /// set before this; later changes do not reach the shared instance.
        /// </summary>
        public static PlugCollector _Instance
        {
            get
            {
                // Checked again inside the lock so two threads racing here build only one
                // instance.
                if (_instance == null)
                    lock (_lockObj)
                        if (_instance == null)
                            _instance = new PlugCollector();
                return _instance;
            }
        }

        private PlugCollector()
        {

            // Load failures are kept in Exception instead of thrown, so _Instance does not fail;
            // callers must check Exception and may get empty lists.
            try
            {
                LoadPlugs();
            }
            catch (Exception ex)
            {
                Exception = ex;
            }

        }

        /// <summary>
        /// 加载错误的异常
        /// </summary>
        public Exception Exception { get;private set;}

        /// <summary>
        /// 加载插件
        /// </summary>
        private void LoadPlugs()
        {
            this.LoadPlugs(this);
        }
        /// <summary>
        /// 加载插件
        /// </summary>
        /// <typeparam name="T">组合对象的类型</typeparam>
        /// <param name="obj">要组合插件的对象</param>
        public void LoadPlugs<T>(T obj)
        {
            // A null PlugsDirectory falls back to the plug folder under the application base
            // directory.
            string path = PlugsDirectory ?? System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plug");

            LogBuilder.Logger.Info(string.Format("LoadPlugs '{0}'", path));

            // A missing folder is reported through Exception, not thrown, and leaves the lists
            // empty; this sets Exception on this collector even when composing another object.
            if (!System.IO.Directory.Exists(path))
            {
                Exception = new System.IO.FileNotFoundException(DotNet.Language.LanguagePackage.FindKey("LessPlug"));
                return;
            }

        
            System.ComponentModel.Composition.Hosting.AggregateCatalog catalog;
            System.ComponentModel.Composition.Hosting.CompositionContainer container;
            catalog = new System.ComponentModel.Composition.Hosting.AggregateCatalog(new System.ComponentModel.Composition.Hosting.DirectoryCatalog(path + "\\"));

            container = new System.ComponentModel.Composition.Hosting.CompositionContainer((System.ComponentModel.Composition.Primitives.ComposablePartCatalog)catalog);
            // Fills obj's import members, including the ImportMany lists here, from assemblies
            // found in the folder; the container is not kept.
            System.ComponentModel.Composition.AttributedModelServices.ComposeParts(container, obj);

        }

        /// <summary>
        /// 菜单插件
        /// </summary>
        public List <IMenuPlug> MenuPlugs
        {
            // Returns the live list, not a copy, so callers share and can change it.
            get { return menuPlugs; }
        }
        /// <summary>
        /// 启动插件
        /// </summary>
        public List<IPlugStarter> StarterPlugs
        {
            get{ return starterPlugs;}
        }
    }

    /// <summary>
    /// 启动插件接口
    /// </summary>
    public interface IPlugStarter
    {
        /// <summary>
        /// 启动插件的名称
        /// </summary>
        string Name { get; }
        /// <summary>
        /// 启动插件的KEY
        /// </summary>
        string Key { get; }

        /// <summary>
        /// 启动器的启动顺序
        /// </summary>
        int Index { get; }

        /// <summary>
        /// 开始
        /// </summary>
        void Start();
        /// <summary>
        /// 结束
        /// </summary>
        void Stop();
        /// <summary>
        /// 设备服务启动器的状态
        /// </summary>
        StarterStatus Status { get; }
        /// <summary>
        /// 启动失败是否继续
        /// </summary>
        bool IsExistsIfFail { get; }
        /// <summary>
        /// 启动时，存在问题是否继续
        /// </summary>
        bool IsExistsIfRun { get; }
        /// <summary>
        /// 启动时是否不加载下一个
        /// </summary>
        bool IsNoLoadIfRun { get; }

        event EventHandler<StarterEventArgs> OnStatusChanged;

    }

    /// <summary>
    /// 启动状态
    /// </summary>
    public enum StarterStatus
    {
        /// <summary>
        /// 已加载
        /// </summary>
        Initing=0,
        /// <summary>
        /// 启动中
        /// </summary>
        Loading=1,
        /// <summary>
        /// 服务运行中
        /// </summary>
        Running=2,
        /// <summary>
        /// 已停止
        /// </summary>
        Stopped=3,
        /// <summary>
        /// 错误
        /// </summary>
        Fail = 4
    }


    /// <summary>
    /// 启动顺序的定义
    /// </summary>
    public enum StartOrder
    {
        /// <summary>
        /// 1,db服务器启动
        /// </summary>
        DBServiceStarter=0, 
        /// <summary>
        /// 配置服务
        /// </summary>
        ConfigStarter=1,
        /// <summary>
        /// excel服务启动
        /// </summary>
        ExcelStarter=2,
        /// <summary>
        /// 链接管理启动
        /// </summary>
        LinkManagerStarter=3,               
        /// <summary>
        /// RCDB文件启动
        /// </summary>
        RCDBFileStarter=4,
        /// <summary>
        /// 文件服务启动
        /// </summary>
        FileStarter = 5,
        /// <summary>
        /// 设备服务启动
        /// </summary>
        DeviceServiceStarter=6,
        /// <summary>
        /// 模块启动
        /// </summary>
        ModulesStarter=7,
        /// <summary>
        /// 业务服务启动
        /// </summary>
        BusinessRuleStarter=8
    }
}
