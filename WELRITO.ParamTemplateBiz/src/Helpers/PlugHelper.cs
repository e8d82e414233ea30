/*
 * Loads and runs version-specific plugins from a CPSPlugins subfolder named by the rcdb version.
 * ReloadPlug starts up to three loads in parallel on a background task: the SQLite data behind
 * DataBaseAdapter, the serialized and simple-rule configs, and the link-rule plugin. It then waits
 * for all of them and maps any failure to a localized message. A static flag shared across calls
 * records that the last load fully succeeded, so a repeat call for the same version returns at
 * once. ExecuteProgramPlug finds or loads a write-frequency plugin and runs it over the parameter
 * stores.
 */
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.ComplexRule;
using DBService.Services;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.PlugFrame;
using WELRITO.Service.AppService;
using DotNet.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace WELRITO.ParamTemplateBiz.Helpers
{
    public class PlugHelper
    {
        /// <summary>
        /// Cleared at the start of each real reload and set only after every requested load
        /// succeeds, so a failed or partial load makes the next call reload even for the same
        /// version.
        /// </summary>
        private static bool isAllChanged = false;
        /// <summary>
        ///     装载插件（特征库、config、limit、关联规则）
        /// </summary>
        /// <param name="needLoadLinkRelation">是否需要加载关联规则（ConfigStore打开时无需加载关联规则）</param>
        public static async Task<PlugLoadResult> ReloadPlug(string rcdbVersion, bool needLoadLinkRelation = true)
        {
            PlugLoadResult loadResult = new PlugLoadResult() { Result = true };

            // RcdbVersion alone is not enough to skip: task1 sets it even when the config or
            // link-rule load fails, so the flag must also be true.
            if (DataBaseAdapter.Instance.RcdbVersion == rcdbVersion && isAllChanged)
                return loadResult;
            isAllChanged = false;

            // The awaited value is discarded; results come back through the shared loadResult
            // object, which each branch fills in before returning.
            await Task.Factory.StartNew<PlugLoadResult>(() =>
            {
                try
                {
                    List<Task> tasks = new List<Task>();

                    // Example: version "V2" resolves to the base directory plus CPSPlugins\V2, and
                    // every load below reads from this folder.
                    string dllFileDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CPSPlugins", rcdbVersion);
                    if (!Directory.Exists(dllFileDir))
                    {
                        loadResult.Result = false;
                        loadResult.errMsg = LanguagePackage.FindKey("PlugNotExists");
                        Logger.Error("plugFolder not exists: " + dllFileDir);
                        return loadResult;
                    }

                    #region 加载Config、Limit、SDF文件
                    //加载Config、Limit、SDF文件
                    LoadResult task1Result = new LoadResult() { IsLoadSuccess = false };
                    Task task1 = Task.Factory.StartNew(() =>
                    {
                        string connStr = ConfigAppSettings.GetAppSetting("DataBase", "XMLToolCompactData.sqlite");
                        // The file name from the DataBase app setting is joined to the plugin
                        // folder, so each version has its own database file.
                        DataBaseAdapter.Instance.ConnectPath = Path.Combine(dllFileDir, connStr);

                        task1Result = DataBaseAdapter.Instance.Load();
                        if (!task1Result.IsLoadSuccess)
                        {
                            DataBaseAdapter.Instance.AnalysisLoadException(task1Result.ExceptionDetails);
                        }
                        else
                        {
                            // Recorded only on success, so the early-return check never matches a
                            // version whose data failed to load.
                            DataBaseAdapter.Instance.RcdbVersion = rcdbVersion;
                        }
                    });
                    tasks.Add(task1);
                    #endregion

                    bool task2Result = false;
                    bool task3Result = false;
                    if (needLoadLinkRelation)
                    {
                        //加载Config文件
                        Task task2 = Task.Factory.StartNew(() =>
                        {
                            // The directories are assigned before the reloads so that both configs
                            // reload from this version's folder.
                            SerializeConfig.SerializeConfigDirectory = dllFileDir;
                            SimpleRuleConfig.SerializeConfigDirectory = dllFileDir;
                            SerializeConfig.Instance.ReLoadConfig();
                            SimpleRuleConfig.Instance.ReLoadConfig();

                            task2Result = SerializeConfig.Instance.IsSuccessLoaded;
                            // Both configs must report success for task2 to count as loaded.
                            task2Result = task2Result && SimpleRuleConfig.Instance.IsSuccessLoaded;
                        });
                        tasks.Add(task2);

                        //加载关联规则插件
                        Task task3 = Task.Factory.StartNew(() =>
                        {
                            ILinkRulePlug plug = null;
                            // An assembly loaded from bytes on an earlier call stays in the
                            // AppDomain; reusing the instance whose Version matches avoids loading
                            // another copy for the same version.
                            IEnumerable<Assembly> loadedAsses = AppDomain.CurrentDomain.GetAssemblies().Where(x => x.GetName().Name == "WELRITO.ComplexRule.GaltaVia");
                            foreach (Assembly _ass in loadedAsses)
                            {
                                ILinkRulePlug loadedPlug = (ILinkRulePlug)_ass.CreateInstance("WELRITO.ComplexRule.GaltaViaPlug");
                                if (loadedPlug.Version == rcdbVersion)
                                {
                                    plug = loadedPlug;
                                    break;
                                }
                            }
                            if (plug == null)
                            {
                                string plugPath = Path.Combine(dllFileDir, "WELRITO.ComplexRule.GaltaVia.dll");
                                // The bytes are read first and the assembly is loaded from memory,
                                // so the DLL file is closed afterwards; a missing file throws
                                // here, faults task3 and lands in the AggregateException handler.
                                Assembly ass = Assembly.Load(File.ReadAllBytes(plugPath));
                                plug = (ILinkRulePlug)ass.CreateInstance("WELRITO.ComplexRule.GaltaViaPlug");
                            }

                            // Everything except the base plug is dropped, so the newly added plug
                            // replaces whatever version was registered before.
                            LinkRulePlugManager.Instance.RulePlugs.RemoveAll(x => x.Name != "LinkRuleBasePlug");
                            LinkRulePlugManager.Instance.RulePlugs.Add(plug);

                            // The plug is registered and initialized before the complex rules are
                            // reloaded, so the rule reload runs with this version's plug in place.
                            plug.Init(rcdbVersion);
                            ComplexLinkService.Instance.ReloadComplexRules();
                            task3Result = true;
                        });
                        tasks.Add(task3);

                    }

                    // If any task threw, WaitAll throws an AggregateException that the catch below
                    // handles; otherwise all three result variables are final here.
                    Task.WaitAll(tasks.ToArray());

                    // Without link relations, only the database load decides success.
                    if (!task1Result.IsLoadSuccess || (needLoadLinkRelation && (!task2Result || !task3Result)))
                    {
                        loadResult.Result = false;
                        // Messages overwrite each other in order, so the last failure wins: if
                        // task1 and task3 both fail, errMsg ends as ComplexLoadFailed.
                        if (!task1Result.IsLoadSuccess)
                            loadResult.errMsg = LanguagePackage.FindKey("SDFLoadFailed");

                        if (needLoadLinkRelation)
                        {
                            if (!task2Result)
                                loadResult.errMsg = LanguagePackage.FindKey("ConfigLoadFailed");
                            if (!task3Result)
                                loadResult.errMsg = LanguagePackage.FindKey("ComplexLoadFailed");
                        }

                        return loadResult;
                    }

                    isAllChanged = true;
                    //Config、Limit、SDF文件都已加载成功
                }
                catch (AggregateException ex)
                {
                    // Each faulted task's exception is logged, but the caller receives only the
                    // generic PluginLoadFailed message.
                    foreach (var subEx in ex.InnerExceptions)
                    {
                        Logger.Error(subEx.Message);
                    }
                    loadResult.Result = false;
                    loadResult.errMsg = LanguagePackage.FindKey("PluginLoadFailed");
                    return loadResult;
                }
                return loadResult;
            });
            return loadResult;
        }

        /// <summary>
        /// Returns true when no plugin DLL exists for the version, so the check is skipped; returns
        /// false when Execute rejects the stores or when any exception occurs, which is logged at
        /// Info level.
        /// </summary>
        public static bool ExecuteProgramPlug(List<ParamStore> paramStores, string rcdbVersion, ModelBasicInfor basicInfo)
        {
            try
            {
                string plugFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CPSPlugins", rcdbVersion);

                IWriteFrequencyPlug<bool> plug = null;

                // Uses the same reuse-before-load lookup as the link-rule plugin, matching on the
                // plugin's Version.
                IEnumerable<Assembly> loadedAsses = AppDomain.CurrentDomain.GetAssemblies().Where(x => x.GetName().Name == "WELRITO.PlugService");
                foreach (Assembly _ass in loadedAsses)
                {
                    IWriteFrequencyPlug<bool> loadedPlug = (IWriteFrequencyPlug<bool>)_ass.CreateInstance("WELRITO.PlugService.WriteFrequencyVerificationPlug");
                    if (loadedPlug.Version == rcdbVersion)
                    {
                        plug = loadedPlug;
                        break;
                    }
                }

                if (plug == null)
                {
                    string plugDllPath = Path.Combine(plugFolder, "WELRITO.PlugService.dll");
                    if (File.Exists(plugDllPath))
                    {
                        Assembly ass = Assembly.Load(File.ReadAllBytes(plugDllPath));
                        plug = (IWriteFrequencyPlug<bool>)ass.CreateInstance("WELRITO.PlugService.WriteFrequencyVerificationPlug");
                    }
                    else
                        return true;
                }

                if (!plug.Execute(rcdbVersion, paramStores, basicInfo))
                    return false;
            }
            catch (Exception ex)
            {
                Logger.Info("ExecuteProgramPlug：" + ex.Message);
                return false;
            }

            return true;
        }
    }
}
