/*
 * Exposes the parameter-editing engine to a host through one service, exported through MEF and
 * also reachable through a static Instance. Initialize points all file, plug-in, database and
 * config locations at one root, starts logging, applies an optional theme and the language, then
 * starts every plug-in starter and blocks until each has reported. After that, callers look
 * parameters up by ID, wrap them in themed WPF controls, create, load, save and link templates,
 * and connect UI elements to in-memory parameter sources for link handling. Template loading,
 * template creation and the template editor share a static cache of radio ID values: load and
 * create clear it, and the editor fills it from attach data. Another group of methods reads
 * per-radio air keys from a password-protected CSV and re-encrypts them through the
 * ImportTrunkAirKeyCLR wrapper, and two dialog hooks keep a chain of owner window handles so that
 * each new dialog is owned by the previous one.
 */
using DBService;
using DBService.Common;
using DBService.DBData;
using DotNet.Language;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using DotNet.Utility;
using WELRITO.Archives;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.Framework.Common;
using WELRITO.Framework.Helpers;
using WELRITO.Framework.Interfaces;
using WELRITO.NRMInterface;
using WELRITO.NRMInterface.OTAR;
using WELRITO.NRMService.Services;
using WELRITO.ParamControls;
using WELRITO.PlugFrame;
using WELRITO.Service;
using GalaSoft.MvvmLight.Messaging;
using ImportTrunkAirKeyNS;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace WELRITO.NRMService
{
    /// <summary>
    /// An object that MEF builds through the public constructor is not the one held in Instance, so
    /// each has its own _resource, languageService and _cacheModel.
    /// </summary>
    [Export(typeof(WELRITO.NRMInterface.INrmService))]
    public class NrmService : WELRITO.NRMInterface.INrmService
    {
        /// <summary>
        /// This is a single cache slot. ParseResourceDictionary replaces it on each successful
        /// parse, Initialize hands it to the theme service, and CreateElement fills it from the
        /// current theme when it is still null, then merges it into every element it builds.
        /// </summary>
        private ResourceDictionary _resource;
        /// <summary>
        /// Set once by the Instance getter. Later calls return the first published object.
        /// </summary>
        private static INrmService _instance;

        /// <summary>
        /// Created lazily by the first SetLanguage call that gets past the early return. Every call
        /// from Initialize gets past it.
        /// </summary>
        private INrmLanguageService languageService;

        /// <summary>
        /// When this holds a model that has a view, LoadTemplateCreater re-initializes that view
        /// and returns the same model instead of building a new editor.
        /// </summary>
        private ParamsEditorModel _cacheModel;

        /// <summary>
        /// CPS全局配置 
        /// </summary>
        private Config.Config CPSConfig
        {
            get { return SerializeConfig.Instance.Config; }
        }

        public static INrmService Instance
        {
            get
            {
                // A fresh NrmService is built on every call, but CompareExchange stores it only
                // while _instance is still null. Concurrent first callers therefore all end up
                // returning the one object that won the exchange.
                Interlocked.CompareExchange(ref _instance, new NrmService(), null);

                return _instance;
            }
        }

        /// <summary>
        /// 实例化
        /// </summary>
        public NrmService()
        {
        }

        /// <summary>
        /// 解析资源字典
        /// </summary>
        /// <param name="sourceUri"></param>
        /// <returns></returns>
        private ResourceDictionary ParseResourceDictionary(string sourceUri)
        {
            // Cache hit: asking again for the URI that produced the current dictionary returns it
            // without reloading. A different URI falls through and replaces the cache.
            if (_resource != null && _resource.Source.OriginalString == sourceUri)
            {
                return _resource;
            }

            // A blank URI yields null. On a cache miss it leaves the cached dictionary as it was.
            if (string.IsNullOrWhiteSpace(sourceUri))
            {
                return null;
            }

            try
            {
                // new Uri(string) accepts only absolute URIs. A relative path throws here, and the
                // catch below turns that into a logged error and a null result.
                Uri uri = new Uri(sourceUri);
                _resource = new ResourceDictionary() { Source = uri };
                return _resource;
            }
            catch (Exception ex)
            {
                DotNet.Log4Net.LogBuilder.Logger.Error(string.Format("EnsureResourceDictionary init ResourceDictionary failed.Error Message : {0}", ex.ToString()));
                return null;
            }
        }

        /// <summary>
        /// 修改所有涉及路径的全局变量
        /// </summary>
        /// <param name="directory"></param>
        private bool OverrideFileManagerDirectory(string directory)
        {
            if (string.IsNullOrWhiteSpace(directory))
            {
                return false;
            }

            // Files, plug-ins, the model database and the three config serializers all read their
            // paths from these statics. They must point at the same root, or plug-ins would load
            // from one folder and configs from another.
            FileManager.FileManagerDirectory = directory;
            // The database file name comes from the DataBaseName app setting, defaulting to
            // XMLToolCompactData.sdf, and sits directly under the new root.
            DataBaseAdapter.SetDataBasePath(Path.Combine(directory, ConfigAppSettings.GetAppSetting("DataBaseName", "XMLToolCompactData.sdf")));
            PlugCollector.PlugsDirectory = directory;
            SerializeConfig.SerializeConfigDirectory = directory;
            CheckApplyConfig.SerializeConfigDirectory = directory;
            SerializeExportConfig.SerializeConfigDirectory = directory;
            return true;
        }

        /// <summary>
        /// 手动加载资源文件并且置入Application资源区
        /// </summary>
        /// <param name="resourcePath"></param>
        private bool AttachResourceDictionary(string resourcePath)
        {
            // Goes through the parse cache, so attaching the same URI twice merges the same
            // dictionary object twice into the application resources.
            ResourceDictionary resource = ParseResourceDictionary(resourcePath);
            if (resource != null)
            {
                // Merging into Application.Current.Resources makes the styles visible app-wide.
                // This needs a running WPF Application.
                Application.Current.Resources.MergedDictionaries.Add(resource);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 预热基础设施
        /// </summary>
        private bool WarmUpInfrastructures(string directory)
        {
            // The log4net config is expected directly under the base directory, and the logger is
            // registered as MainLogger. The method reports success whatever InitLogger does.
            string log4NetConfigPath = System.IO.Path.Combine(directory, "log4net.config");
            LogBuilder.Logger.InitLogger(log4NetConfigPath, "MainLogger", true);

            return true;
        }

        /// <summary>
        /// 预热服务
        /// </summary>
        private static bool WarmUpServices()
        {
            // Starters come from the plug-in collector. Having none counts as a failed start, so
            // Initialize returns false.
            List<IPlugStarter> plugStarter = PlugCollector._Instance.StarterPlugs;

            if (plugStarter == null || !plugStarter.Any())
            {
                LogBuilder.Logger.InfoFormat("Load plugs failed!");
                return false;
            }

            // Starters start in ascending Index order. Starters with equal Index values keep the
            // collector's relative order, because OrderBy is a stable sort.
            List<IPlugStarter> plugStarterOrder = plugStarter.OrderBy(a => a.Index).ToList();

            LogBuilder.Logger.InfoFormat(string.Format("CPS version: {0} - start intailising！", WELRITO.Service.VersionInfo.Version));

            bool isFailed = false;
            try
            {
                int complexStarter = 0;
                // The handler is attached before Start is called, so a starter that reports its
                // status synchronously inside Start is still counted.
                plugStarterOrder.ForEach(s =>
                {
                    LogBuilder.Logger.InfoFormat(string.Format("Start : {0}-{1}", s.GetType().Name, s.Status.ToString()));
                    // Per-starter flag that lets each starter add to complexStarter at most once,
                    // even if it reports Running and later Fail.
                    int done = 0;
                    s.OnStatusChanged += (object o, StarterEventArgs e) =>
                    {
                        // Only the terminal states Running and Fail advance the counter.
                        // Intermediate status changes are logged nowhere and do not count.
                        if (e.Status == StarterStatus.Running || e.Status == StarterStatus.Fail)
                        {
                            // Exchange returns the old value, so only the first terminal report
                            // from this starter sees 0 and increments the shared counter.
                            if (Interlocked.Exchange(ref done, 1) == 0)
                            {
                                Interlocked.Increment(ref complexStarter);
                            }
                            if (e.Status == StarterStatus.Fail)
                            {
                                // Any single Fail marks the whole warm-up as failed, even if every
                                // other starter reaches Running.
                                isFailed = true;
                            }
                            LogBuilder.Logger.InfoFormat(string.Format("Started : Name : {0}- Status: {1}", o.GetType().Name, e.Status.ToString()));
                        }
                    };
                    // Start may finish asynchronously, which is why completion is tracked through
                    // OnStatusChanged and the loop below rather than through Start's return.
                    s.Start();
                });
                // The calling thread polls every 5 ms. The loop ends only once the number of
                // starters that have reported Running or Fail equals the number of starters. For
                // example, 3 starters with 2 reported keep it spinning.
                while (true)
                {
                    if (plugStarterOrder.Count == Thread.VolatileRead(ref complexStarter))
                    {
                        break;
                    }
                    Thread.Sleep(5);
                }
            }
            catch (Exception ex)
            {
                // An exception from a handler setup or from Start is treated like a Fail, so the
                // finally block stops every starter.
                isFailed = true;
                LogBuilder.Logger.InfoFormat(string.Format("Error : {0}", ex.Message));
            }
            finally
            {
                // On failure, every starter in the ordered list is stopped, including those that
                // never reached Running, in the same ascending order used to start them.
                if (isFailed)
                {
                    foreach (var ps in plugStarterOrder)
                    {
                        LogBuilder.Logger.InfoFormat(string.Format("Stop : Name : {0}- Status: {1}", ps.Name, ps.Status.ToString()));
                        ps.Stop();
                    }
                }
            }
            // Returns true only when no starter failed and nothing threw.
            return !isFailed;
        }

        private void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            // Logs the full name of each loaded assembly. Nothing else is done.
            LogBuilder.Logger.InfoFormat(string.Format("CurrentDomain_AssemblyLoad :{0}", args.LoadedAssembly.FullName));
        }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                if (args.Name.Contains(","))
                {
                    string key = string.Format("{0}{1}", args.Name.Split(',')[0],".dll");

                    string path = Path.Combine(FileManager.FileManagerDirectory, key);
                    if (File.Exists(path))
                    {
                        return Assembly.LoadFrom(path);
                    }
                }
                else
                {
                    // A name without a comma is treated as a file path and loaded as-is if it
                    // exists.
                    if (File.Exists(args.Name))
                    {
                        return Assembly.LoadFrom(args.Name);
                    }
                }
            }
            catch (Exception e)
            {
                LogBuilder.Logger.Error(string.Format("CurrentDomain_AssemblyResolve Error:{0}", e));
            }

            // Returning null, including after a logged load error, lets the runtime report its
            // normal load failure.
            return null;
        }

        /// <summary>
        /// 设置自定义目录
        /// </summary>
        /// <param name="baseDirectoryPath">若为空，用默认存储文件夹</param>
        /// <param name="resourcePath">若为空，用默认样式</param>
        public bool Initialize(string baseDirectoryPath, string resourcePath, String languageType = "zh-CN")
        {
            bool ret = true;
            // Directory setup and logging run only for a non-blank base directory. Otherwise the
            // statics keep their defaults and log4net is not initialized here.
            if (!string.IsNullOrWhiteSpace(baseDirectoryPath))
            {
                ret &= OverrideFileManagerDirectory(baseDirectoryPath);
                ret &= WarmUpInfrastructures(baseDirectoryPath);
            }
            // A blank resource path skips theming entirely and leaves ret unchanged.
            if (!string.IsNullOrWhiteSpace(resourcePath))
            {
                ret &= ParseResourceDictionary(resourcePath) != null;
                // ret also carries the directory steps, so the theme is applied only when the
                // dictionary parsed and no earlier step returned false.
                if (ret)
                {
                    INrmThemeService themeService = new NrmThemeService();
                    themeService.SetTheme(_resource);
                }
            }
            // isInit forces the language to be applied even if LanguageSetting already matches,
            // and skips reloading RCDB files because no templates exist yet.
            SetLanguage(languageType, true);
            LanguageSetting.CurrentCpsVersion = 2;
            // The resolver is attached only while the plug-in starters run, so plug-in
            // dependencies can load from the configured directory. It is detached right after,
            // even when warm-up fails.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            ret &= WarmUpServices();
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            return ret;
        }

        /// <summary>
        /// 设置多语言
        /// </summary>
        /// <param name="languageType"></param>
        /// <returns></returns>
        public bool SetLanguage(String languageType, bool isInit = false)
        {
            // Only en-US, compared case-insensitively, maps to 1. Everything else maps to 0, so
            // EN-us gives 1 while zh-CN and fr-FR both give 0.
            int lanValue = languageType.ToLower().Equals("en-US".ToLower()) ? 1 : 0;
            // Outside initialization, switching to the language already in use is a no-op that
            // reports success.
            if (!isInit && LanguageSetting.CurrentLanguage == lanValue)
            {
                return true;
            }

            if (languageService == null)
            {
                languageService = new NrmLanguageService();
            }

            // The language package, the numeric setting and the language service's theme are all
            // switched before templates reload, so the reloaded RCDB files see the new language.
            LanguagePackage.SetLanguage(languageType);
            LanguageSetting.CurrentLanguage = lanValue;
            languageService.SetTheme(languageType);
            // Only a runtime language switch reloads RCDB template files. Initialize skips this
            // step.
            if (!isInit)
            {
                TemplateFactory.Instance.LoadRCDBFiles();
            }
            return true;
        }

        /// <summary>
        /// 获取CPS工作目录
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public string GetCpsWorkSpaceDirectoryPath(CpsWorkSpaceDirectory dir)
        {
            string sFolder = string.Empty;
            // Enum values not listed here leave sFolder empty, so the result is an empty string
            // and no directory is touched.
            switch (dir)
            {
                case CpsWorkSpaceDirectory.Plug:
                    sFolder = PlugCollector.PlugsDirectory;
                    break;
                case CpsWorkSpaceDirectory.Config:
                    sFolder = SerializeConfig.SerializeConfigDirectory;
                    break;
                case CpsWorkSpaceDirectory.Template:
                    sFolder = FileManager.TemplateFolder;
                    break;
            }
            // The chosen folder is created on demand, so callers always get an existing directory
            // for the three listed kinds.
            if (!string.IsNullOrEmpty(sFolder) && !Directory.Exists(sFolder))
            {
                Directory.CreateDirectory(sFolder);
            }
            return sFolder;
        }

        /// <summary>
        /// 根据PID检索基础参数信息
        /// </summary>
        /// <param name="paramId"></param>
        /// <returns></returns>
        public ParamBase CreateParamBase(int paramId)
        {
            // An ID that is not in the model database gives null, which ImportCpsParams and
            // CheckParamValue use to skip unknown IDs.
            DBParam dbParam = DataBaseAdapter.Instance.FindDbParam(paramId);
            if (dbParam == null)
            {
                return null;
            }
            return new ParamBase(dbParam);
        }

        /// <summary>
        /// 根据信息子集检索有效元素集
        /// </summary>
        /// <returns></returns>
        public List<ParamElement> CreateElements(BlockData blockData)
        {
            List<ParamElement> elements = new List<ParamElement>();
            if (blockData == null)
            {
                return elements;
            }
            // The block type decides the shape. A two-dimensional block yields one element for its
            // whole 2D table, a one-dimensional or fixed one-dimensional block yields one element
            // for its table, and any other type yields one element per parameter.
            if (blockData.BlockType == DBService.Common.EnumsDefine.BlockType.TwoDimen)
            {
                ParamElement pElement = CreateElement(blockData.Table2D);
                if (pElement != null)
                {
                    elements.Add(pElement);
                }
            }
            else if (blockData.BlockType == DBService.Common.EnumsDefine.BlockType.OneDimen || blockData.BlockType == DBService.Common.EnumsDefine.BlockType.FixedOneDimen)
            {
                ParamElement pElement = CreateElement(blockData.Table);
                if (pElement != null)
                {
                    elements.Add(pElement);
                }
            }
            else
            {
                // This branch covers every block type not matched above, so a plain block with 5
                // parameters gives up to 5 elements in Params order.
                foreach (ParamBase param in blockData.Params)
                {
                    ParamElement pElement = CreateElement(param);
                    if (pElement != null)
                    {
                        elements.Add(pElement);
                    }
                }
            }

            return elements;
        }

        /// <summary>
        /// 根据检索集检索有效元素集
        /// </summary>
        /// <param name="params"></param>
        /// <returns></returns>
        public List<ParamElement> CreateElements(ICollection<ParamBase> @params)
        {
            // Null and empty input both give a new empty list, never null.
            if (@params == null || @params.Count == 0)
            {
                return new List<ParamElement>();
            }
            // Unlike the BlockData overload, results are not filtered, so the output always has
            // one element per input parameter, in enumeration order.
            return @params.Select(p => CreateElement(p)).ToList();
        }

        /// <summary>
        /// 把检索类型转化为有效元素
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public ParamElement CreateElement(ParamBase param)
        {
            ContentControl contentControl = new ContentControl()
            {
                Tag = param, // 用于记录初始化数据与检索条件
            };

            // When no dictionary has been parsed yet, the current theme is fetched once and cached
            // in _resource for all later elements.
            if (_resource == null)
            {
                _resource = GlobalVraiable.nrmThemes.GetTheme();//获取样式
            }
            ResourceDictionary resource = _resource;
            if (resource != null)
            {
                contentControl.Resources.MergedDictionaries.Add(resource);
            }

            // Type code passed to callers: 2 for a 2D table, 1 for a table, 0 for any other
            // parameter.
            int ElementType = 0;
            FrameworkElement element = null;
            // The Table2dParam test runs before the TableParam test, so a value matching both gets
            // type 2 and the 2D control.
            if (param is Table2dParam)
            {
                Table2dParam table2dParam = (Table2dParam)param;
                ElementType = 2;
                element = DataUnitControlFactory._Instance.CreateElement(table2dParam, null);
            }
            else if (param is TableParam)
            {
                TableParam tableParam = (TableParam)param;
                ElementType = 1;
                element = DataUnitControlFactory._Instance.CreateElement(tableParam, null);
            }
            else
            {
                ElementType = 0;
                element = DataUnitControlFactory._Instance.CreateElement(param, ElementMode.Normal, "");
            }

            // A null control still yields a ParamElement, but its ContentControl is empty and
            // keeps its default visibility. Otherwise the wrapper copies the control's visibility.
            if (element != null)
            {
                contentControl.Content = element;
                contentControl.Visibility = element.Visibility;
            }

            // The title follows LanguageSetting.CurrentLanguage: 0 shows AliasCn, and any other
            // value, such as 1 for en-US, shows AliasEn.
            return new ParamElement()
            {
                Element = contentControl,
                Title = LanguageSetting.CurrentLanguage == 0 ? param.AliasCn : param.AliasEn,
                Unit = param.ParamUnit,
                Type = ElementType,
            };
        }

        /// <summary>
        /// 载入模板
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="permission"></param>
        /// <returns></returns>
        public TemplateBase LoadTemplate(string guid, TemplateOperatePermission permission)
        {
            // The six radio ID and ISSI entries are cleared before loading, so values that the
            // editor stored for a previous template do not carry over.
            TemplateCacheData.CacheData.Remove(TemplateCacheData.DmoIssiText);
            TemplateCacheData.CacheData.Remove(TemplateCacheData.DranonoIssiText);
            TemplateCacheData.CacheData.Remove(TemplateCacheData.DmoCurrentIssiText);
            TemplateCacheData.CacheData.Remove(TemplateCacheData.DranonoCurrentIssiText);
            TemplateCacheData.CacheData.Remove(TemplateCacheData.RadioIdText);
            TemplateCacheData.CacheData.Remove(TemplateCacheData.CurrentRadioIdText);

            // Permission is passed through unchanged to TemplateFile.Load.
            return TemplateFile.Load(guid, permission);
        }

        /// <summary>
        /// 保存模板
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public bool SaveTemplate(TemplateBase template)
        {
            //机型关联保存
            ComplexLinkService.Instance.TryAppliedLink(template, new CommonBase.BaseDefine.TemplateSaveArgs(template));
            // The complex links are applied with save arguments before writing, so the file holds
            // the linked values.
            return TemplateFile.Save(template);
        }

        /// <summary>
        /// 新建模板
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <param name="permission"></param>
        /// <returns></returns>
        public TemplateBase CreateTemplate(string modelNumber, TemplateOperatePermission permission)
        {
            // Same cache clearing as LoadTemplate, done before the factory builds the default
            // template for the model number.
            TemplateCacheData.CacheData.Remove(TemplateCacheData.DmoIssiText);
            TemplateCacheData.CacheData.Remove(TemplateCacheData.DranonoIssiText);
            TemplateCacheData.CacheData.Remove(TemplateCacheData.DmoCurrentIssiText);
            TemplateCacheData.CacheData.Remove(TemplateCacheData.DranonoCurrentIssiText);
            TemplateCacheData.CacheData.Remove(TemplateCacheData.RadioIdText);
            TemplateCacheData.CacheData.Remove(TemplateCacheData.CurrentRadioIdText);

            TemplateBase template = TemplateFactory.Instance.CreateDefaultTemplate(modelNumber, permission);
            return template;
        }

        /// <summary>
        /// 保存差异参数模板
        /// </summary>
        /// <param name="param"></param>
        /// <param name="info"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool SaveDiffTemplate(List<ParamBase> param, RadioInformation info, string filePath)
        {
            return DifferentTemplateHelper.Instance.SaveDifferentParams(param, info, filePath);
        }

        /// <summary>
        /// 打开差异参数模板
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public List<ParamBase> LoadDiffTemplate(string filePath, out RadioInformation info)
        {
            return DifferentTemplateHelper.Instance.GetDifferentParams(filePath, out info);
        }

        /// <summary>
        /// 载入默认差异参数集
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <param name="permission"></param>
        /// <returns></returns>
        public List<ParamBase> LoadDiffParamBase(string modelNumber, TemplateOperatePermission permission)
        {
            // Uses the helper's default CSV path without checking that the file exists, unlike the
            // overload below.
            return DifferentTemplateHelper.Instance.GetDifferentParams(modelNumber, DifferentTemplateHelper.Instance.CsvFilePath, permission);
        }

        /// <summary>
        /// 载入指定差异参数集
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <param name="csvFilePath"></param>
        /// <param name="permission"></param>
        /// <returns></returns>
        public List<ParamBase> LoadDiffParamBase(string modelNumber, string csvFilePath, TemplateOperatePermission permission)
        {
            // A missing CSV gives an empty list rather than reaching the helper.
            if (!File.Exists(csvFilePath))
            {
                return new List<ParamBase>();
            }
            return DifferentTemplateHelper.Instance.GetDifferentParams(modelNumber, csvFilePath, permission);
        }

        /// <summary>
        /// 根据Rcdb目录载入模板
        /// </summary>
        /// <param name="rcdbDir"></param>
        /// <returns></returns>
        public TemplateBase LoadTemplateFromRcdbDirectory(string rcdbDir)
        {
            return TemplateFile.LoadRCDBFile(rcdbDir);
        }

        /// <summary>
        /// 根据信息子集检索LinkRelationContext
        /// </summary>
        /// <returns></returns>
        public INrmLinkRelationContext CreateLinkRelationContextByBlockData(
            ICollection<ParamElement> paramElements, BlockData blockData, string modelNumber, ParamChangesHandler paramChangesHandler)
        {
            // A missing element set or block gives null, not an empty context. The three factory
            // methods share this rule.
            if (paramElements == null || blockData == null)
            {
                return null;
            }
            // A single block is wrapped in a one-item list so the same collection-based memory
            // source serves both the single and the multiple block cases.
            List<BlockData> blockDatas = new List<BlockData>() { blockData };
            BlockDataCollectionMemorySource mmSource = new BlockDataCollectionMemorySource(blockDatas, modelNumber);
            LinkUiDataSource uiSource = new LinkUiDataSource(paramElements);
            return new NrmLinkRelationContext(uiSource, mmSource, paramChangesHandler);
        }

        /// <summary>
        /// 根据信息子集检索LinkRelationContext
        /// </summary>
        /// <returns></returns>
        public INrmLinkRelationContext CreateLinkRelationContextByBlockDataCollection(
            ICollection<ParamElement> paramElements, List<BlockData> blockDatas, string modelNumber, ParamChangesHandler paramChangesHandler)
        {
            if (paramElements == null || blockDatas == null)
            {
                return null;
            }
            BlockDataCollectionMemorySource mmSource = new BlockDataCollectionMemorySource(blockDatas, modelNumber);
            LinkUiDataSource uiSource = new LinkUiDataSource(paramElements);
            return new NrmLinkRelationContext(uiSource, mmSource, paramChangesHandler);
        }

        /// <summary>
        /// 根据检索集检索LinkRelationContext
        /// </summary>
        /// <returns></returns>
        public INrmLinkRelationContext CreateLinkRelationContextByParamCollection(
            ICollection<ParamElement> paramElements, List<ParamBase> paramCollection, string modelNumber, ParamChangesHandler paramChangesHandler)
        {
            if (paramElements == null || paramCollection == null)
            {
                return null;
            }
            ParamCollectionMemorySource mmSource = new ParamCollectionMemorySource(paramCollection, modelNumber);
            LinkUiDataSource uiSource = new LinkUiDataSource(paramElements);
            return new NrmLinkRelationContext(uiSource, mmSource, paramChangesHandler);
        }

        /// <summary>
        ///  暂提供外部调用设置参数.
        /// </summary>
        /// <param name="paramKeyPairs">参数集键值对</param>
        /// <returns></returns>
        public ICollection<ParamBase> ImportCpsParams(Dictionary<int, string> paramKeyPairs)
        {
            List<ParamBase> paramCollection = new List<ParamBase>();
            // Null or empty input gives an empty list.
            if (paramKeyPairs == null || paramKeyPairs.Count == 0)
            {
                return paramCollection;
            }

            foreach (var paramKeyPair in paramKeyPairs)
            {
                // Unknown IDs are skipped, so the result can be shorter than the input.
                var param = CreateParamBase(paramKeyPair.Key);
                if (param != null)
                {
                    // The supplied string is applied as a UI value first. The default below is
                    // only a fallback when that leaves CurrentValue null.
                    param.SetUIValue(paramKeyPair.Value, false);
                    // Data unit types 8 and 9 are left with a null value. Every other type falls
                    // back to DefaultValue.
                    if (param.DataUnitType != 8
                        && param.DataUnitType != 9
                        && param.CurrentValue == null)
                    {
                        param.SetUIValue(param.DefaultValue, false);
                    }

                    paramCollection.Add(param);
                }
            }
            return paramCollection;
        }

        /// <summary>
        /// 委托链接引擎处理链接
        /// </summary>
        /// <param name="template"></param>
        /// <param name="isNewTemplate"></param>
        public void TryAppliedLink(TemplateBase template, bool isNewTemplate = false)
        {
            try
            {
                LogBuilder.Logger.Info("TryAppliedLink start!");

                // The three steps run in a fixed order: model number rule, template links, complex
                // links. Each one logs a separator line when it finishes.
                ModelNumberAdapter.Instance.ApplyModelNumberRule(template, isNewTemplate);
                LogBuilder.Logger.Info("--------------------------------------------------ApplyModelNumberRule");

                LinkRelationHelper.TryApplytTemplateLink(template);
                LogBuilder.Logger.Info("--------------------------------------------------TryApplyTemplateLink");


                //复杂关联。卡控机型规则，机型规则覆盖复杂关联
                ComplexLinkService.Instance.TryAppliedLink(template);
                LogBuilder.Logger.Info("--------------------------------------------------TryAppliedLink");

                LogBuilder.Logger.Info("TryAppliedLink end!");
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed. The remaining steps are skipped, and the
                // caller gets no signal.
                LogBuilder.Logger.ErrorFormat("TryAppliedLink Error", ex.InnerException);
            }
        }

        /// <summary>
        /// 检查参数是否可用，若局部或全部不能用，反回不可用的参数键值对
        /// </summary>
        /// <param name="paramKeyPairs">参数键值对</param>
        /// <returns></returns>
        public IDictionary<int, string> CheckParamValue(IDictionary<int, string> paramKeyPairs)
        {
            IDictionary<int, string> errorKeyPairs = new Dictionary<int, string>();
            // Null or empty input is returned as-is, so a null argument gives null and not an
            // empty dictionary.
            if (paramKeyPairs == null || paramKeyPairs.Count == 0)
            {
                return paramKeyPairs;
            }

            foreach (var paramKeyPair in paramKeyPairs)
            {
                var param = CreateParamBase(paramKeyPair.Key);
                if (param != null)
                {
                    param.SetUIValue(paramKeyPair.Value, false);

                    // Length checks apply only to int, double and string UI types. Other UI types
                    // rely only on the validation result below.
                    ParamUiType paramUiType = param.UiType;
                    if (paramUiType == ParamUiType.UiIntType
                        || paramUiType == ParamUiType.UiDoubleType
                        || paramUiType == ParamUiType.UiStringType)
                    {
                        if (!errorKeyPairs.ContainsKey(paramKeyPair.Key))
                        {
                            // A value that is null, empty or longer than param.Len is rejected.
                            // With Len 4, "12345" (length 5) is rejected and "1234" passes on to
                            // validation.
                            if (paramKeyPair.Value == null || paramKeyPair.Value.Length <= 0
                                || paramKeyPair.Value.Length > param.Len)
                            {
                                errorKeyPairs.Add(paramKeyPair.Key, paramKeyPairs[paramKeyPair.Key]);
                            }
                        }
                    }

                    // Each key is added at most once, so a value that fails both the length check
                    // and validation appears a single time. Unknown IDs never appear.
                    if (!errorKeyPairs.ContainsKey(paramKeyPair.Key))
                    {
                        if (!param.ValidationResult.IsCorrect)
                        {
                            errorKeyPairs.Add(paramKeyPair.Key, paramKeyPairs[paramKeyPair.Key]);
                        }
                    }


                }

            }

            // Returns only the failing pairs, each with its original input string. An empty result
            // means every known ID passed.
            return errorKeyPairs;
        }

        /// <summary>
        /// 主窗口NoActivate，不抢夺焦点
        /// </summary>
        public void WindowNoActivate()
        {
            // Invoke runs the send synchronously on the UI thread. The null payload goes to
            // receivers registered for the WindowNoActivate token.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Messenger.Default.Send<object>(null, "WindowNoActivate");
            }));
        }

        /// <summary>
        /// 模板编辑器
        /// </summary>
        /// <returns></returns>
        public ParamsEditorModel LoadTemplateCreater(string modelNumber, TemplateBase template, bool isNewTemplate, Dictionary<string, string> attachData = null)
        {
            // Attach data is upserted into the shared template cache: existing keys are
            // overwritten and new keys are added, before the editor reads them.
            if (attachData != null)
            {
                foreach (KeyValuePair<string, string> kp in attachData)
                {
                    if (TemplateCacheData.CacheData.ContainsKey(kp.Key))
                    {
                        TemplateCacheData.CacheData[kp.Key] = kp.Value;
                    }
                    else
                    {
                        TemplateCacheData.CacheData.Add(kp.Key, kp.Value);
                    }
                }
            }

            // Reuse path: the cached editor view is re-initialized with the new template and the
            // same model object is returned.
            if (_cacheModel != null && _cacheModel.ParamEditorView != null)
            {
                ((UIPageTemplateEditorCtl1)_cacheModel.ParamEditorView).InitTemplateEditor(modelNumber, template, isNewTemplate);
                return _cacheModel;
            }
            else
            {
                // Fresh path: CreateTemplateEditor returns the view and hands back its save
                // function through the out parameter, which becomes the model's SaveCommand.
                ParamsEditorModel model = new ParamsEditorModel();
                Func<TemplateBase> save;
                UIPageTemplateEditorCtl1 templateEdit = UIPageTemplateEditorCtl1.CreateTemplateEditor(out save);
                templateEdit.InitTemplateEditor(modelNumber, template, isNewTemplate);
                model.ParamEditorView = templateEdit;
                model.SaveCommand = save;

                return model;
            }
        }

        /// <summary>
        /// 根据ParamStore参数集生成TemplateBase实例，参数集将是deepClone，不影响原参数集。
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <param name="paramStores"></param>
        /// <returns></returns>
        public TemplateBase CreateTemplateFromParamStores(string modelNumber, IList<ParamStore> paramStores)
        {
            TemplateBase template = TemplateFactory.Instance.CreateTemplate(modelNumber);
            // A null paramStores argument keeps the factory's default stores. A null template is
            // returned as null.
            if (paramStores != null && template != null)
            {
                // The factory's stores are discarded and replaced by deep clones, so edits to the
                // template never reach the caller's ParamStore objects.
                template.ParamStores.Clear();
                foreach (ParamStore item in paramStores)
                {
                    template.ParamStores.Add(item.DeepClone());
                }
            }
            return template;
        }

        #region OTAR csv文件导入与加密写入

        /// <summary>
        /// 导入OTAR Csv的信息集
        /// </summary>
        /// <param name="filepath">csv文件的路径</param>
        /// <param name="password">文件加密密码</param>
        /// <param name="radioidlist">当前机型的CaiLib的RadioID的信息集</param>
        /// <returns>OTAR对象实例集</returns>
        public List<OTARSourceModel> InputOTARFile(string filepath, String password, List<string> radioidlist)
        {
            List<OTARSourceModel> list = new List<OTARSourceModel>();
            // An empty path, empty password or empty radio ID list gives an empty list without
            // opening the file.
            if (string.IsNullOrEmpty(filepath) || string.IsNullOrEmpty(password) || !radioidlist.Any())
            {
                return list;
            }
            uint upwd = 0;
            // The password must be exactly eight decimal digits. The largest such value, 99999999,
            // fits in a uint, so the parse cannot fail once the pattern matches. "12345678"
            // passes, while "1234567" or "1234567a" return an empty list.
            if (!Regex.IsMatch(password, @"^[0-9]{8}$") || !uint.TryParse(password, out upwd))
            {
                return list;
            }

            // One reader is opened for the whole file and queried once per radio ID.
            ImportTrunkAirKeyCLR impcsv = new ImportTrunkAirKeyCLR(filepath, upwd);
            // The store key is read with this fixed index, while the transmit key is read with
            // index 0.
            uint keystoreIndex = 0x00FFFFFE;
            foreach (string radioid in radioidlist)
            {
                OTARSourceModel model = new OTARSourceModel();
                model.radioID = radioid;
                byte[] bbufferForTransmitKey = new byte[32];
                byte[] bbufferForStoreKey = new byte[32];

                // Each key is read into its own 32-byte buffer, which becomes 64 hex characters
                // when formatted.
                model.nResTransmit = impcsv.GetAirKey(ref bbufferForTransmitKey, radioid, 0);
                model.nResStore = impcsv.GetAirKey(ref bbufferForStoreKey, radioid, keystoreIndex);
                // Hex values are filled in only when both reads return 0. Otherwise both stay
                // unset, and the model carries only the two result codes.
                if (model.nResTransmit == 0 && model.nResStore == 0)
                {
                    model.TransmitKeyPBValue = GetHexString(bbufferForTransmitKey);
                    model.StoreKeyPBValue = GetHexString(bbufferForStoreKey);
                }
                // Every radio ID produces a model whether or not its keys were found, so the
                // output has one entry per input ID, in input order.
                list.Add(model);
            }
            return list;
        }

        /// <summary>
        /// Byte[]转字符串
        /// </summary>
        /// <param name="bytedata">byte数组</param>
        /// <param name="isreverse">是否高低位反转</param>
        /// <returns></returns>
        private string GetHexString(byte[] bytedata, bool isreverse = false)
        {
            // Reversal swaps each adjacent byte pair in place, which changes the caller's array.
            // Formatting {12,34,AB,CD} with reversal gives "3412CDAB", and without it "1234ABCD".
            if (isreverse)
            {
                for (int n = 0; n < bytedata.Length; n = n + 2)
                {
                    byte temp = bytedata[n];
                    bytedata[n] = bytedata[n + 1];
                    bytedata[n + 1] = temp;
                }
            }
            StringBuilder hexstring = new StringBuilder();
            for (int j = 0; j < bytedata.Length; j++)
            {
                // X2 writes each byte as two uppercase hex digits, keeping leading zeros, so 0x0A
                // becomes "0A".
                hexstring.AppendFormat("{0:X2}", bytedata[j]);
            }
            return hexstring.ToString().Trim();
        }

        /// <summary>
        /// 字符串转byte[]
        /// </summary>
        /// <param name="shex">字符串</param>
        /// <returns></returns>
        private byte[] GetByteArray(string shex)
        {
            List<byte> list = new List<byte>();
            // Reads two characters at a time as a base-16 byte, so "1A2B" gives {0x1A, 0x2B}.
            for (int i = 0; i < shex.Length; i = i + 2)
            {
                string s = shex.Substring(i, 2);
                list.Add(Convert.ToByte(s, 16));
            }
            return list.ToArray<byte>();
        }

        /// <summary>
        /// 加密OTAR参数
        /// </summary>
        /// <param name="sourcelist">当前radioID的OTAR信息</param>
        /// <returns>加密后的OTAR集合</returns>
        public List<OTAREncryptModel> EncryptOTARKey(List<OTARSourceModel> sourcelist)
        {
            List<OTAREncryptModel> list = new List<OTAREncryptModel>();
            // This instance is built with an empty path and a fixed numeric password. It is used
            // only to draw random values and to encrypt.
            ImportTrunkAirKeyCLR impcsv = new ImportTrunkAirKeyCLR("", 11111111);
            foreach (OTARSourceModel source in sourcelist)
            {
                OTAREncryptModel emodel = new OTAREncryptModel();
                emodel.radioID = source.radioID;
                // Two random values are drawn for every entry, including the transmit one even
                // when the transmit key is not re-encrypted.
                uint TransmitRandomData = impcsv.GetRandomData();
                uint StoreRandomData = impcsv.GetRandomData();
                int storeflag = 0;
                int transmitflag = 1;
                byte[] byteTransmitBuffer = GetByteArray(source.TransmitKeyPBValue);
                byte[] byteStoreBuffer = GetByteArray(source.StoreKeyPBValue);
                // The transmit key is encrypted with flag 1 only when it changed. Otherwise the
                // encrypted model's transmit fields keep their defaults.
                if (source.TransmitKeyIsChanged)
                {
                    emodel.RandomDataforTransmitKey = TransmitRandomData.ToString();
                    impcsv.EncryptOTARKey(byteTransmitBuffer, (byte)2, TransmitRandomData, transmitflag);
                    emodel.TransmitKeyPBValue = GetHexString(byteTransmitBuffer, true);
                }
                // The store key is always encrypted, with flag 0, and its random value is recorded
                // as a decimal string.
                emodel.RandomDataforStoreKey = StoreRandomData.ToString();
                impcsv.EncryptOTARKey(byteStoreBuffer, (byte)2, StoreRandomData, storeflag);
                // EncryptOTARKey works on the buffer in place. The result is then hex-formatted
                // with adjacent bytes swapped.
                emodel.StoreKeyPBValue = GetHexString(byteStoreBuffer, true);
                list.Add(emodel);
            }
            return list;
        }
        #endregion

        /// <summary>
        /// 对话框加载后调用的方法，用于置换top
        /// </summary>
        /// <param name="handle">当前窗体句柄</param>
        public void DialogLoaded(IntPtr handle)
        {
            IntPtr CurrentHandle = IntPtr.Zero;
            // A zero current handle means no dialog is open, so the main window becomes the owner.
            // Otherwise the dialog opened last becomes the owner.
            if (GlobalVraiable.CurrentWindowHandle == IntPtr.Zero)
            {
                CurrentHandle = GlobalVraiable.MainWindowHandle;//第一个对话框，版本向导
            }
            else
            {
                CurrentHandle = GlobalVraiable.CurrentWindowHandle;//当前不是第一个对话框，将Current父句柄更换过去
            }
            // The new dialog becomes current before the owner is set.
            GlobalVraiable.CurrentWindowHandle = handle;
            Win32Helper.SetWindowOwner(GlobalVraiable.CurrentWindowHandle, CurrentHandle);//设置对话框阴影
            // The previous owner is appended, building a stack. With main window M: opening A
            // gives owner M and list [M], and then opening B gives owner A and list [M, A].
            GlobalVraiable.EnabledWindowsHandle.Add(CurrentHandle);//将之前的句柄加入destopwindow的集合中
        }

        /// <summary>
        /// 对话框关闭后调用的方法，用于置换top
        /// </summary>
        /// <param name="handle">当前窗体句柄</param>
        public void DialogUnLoaded(IntPtr handle)
        {
            IntPtr DesktopHandle = IntPtr.Zero;

            // The last pushed handle is the window to return to. If the list is empty, the current
            // handle is used instead.
            if (GlobalVraiable.EnabledWindowsHandle != null && GlobalVraiable.EnabledWindowsHandle.Count > 0)
            {
                DesktopHandle = GlobalVraiable.EnabledWindowsHandle.Last(); //没有当前句柄，用destop，调用方式是 新窗体方式打开后-用户主动关闭
            }
            else
            {
                DesktopHandle = GlobalVraiable.CurrentWindowHandle;//有当前句柄，用current，调用方式是 点击按钮打开
            }
            //取消对话框阴影
            Win32Helper.EnableWindowByHandle(DesktopHandle, true);

            // Continuing the trace, closing B re-enables A, makes it current and leaves [M].
            // Closing A then restores M and leaves an empty list.
            GlobalVraiable.CurrentWindowHandle = DesktopHandle; //current句柄更换到destop上，顶层---this不能包含current，因为dialogunloaded事件是在this的Listunloaded事件前触发
            // The handle being restored is removed from the list, so it is not returned to again
            // on the next close.
            if (GlobalVraiable.EnabledWindowsHandle != null && GlobalVraiable.EnabledWindowsHandle.Count > 0)
            {
                GlobalVraiable.EnabledWindowsHandle.Remove(DesktopHandle);//DesktopHandle后续可能会成为win32窗口的置顶窗口，不能被认为是最上层窗口
            }
        }
    }
}
