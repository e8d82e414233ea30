using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using WELRITO.DataManager;
using WELRITO.ParamControls;
using WELRITO.ParamTemplateBiz.Helpers;
using WELRITO.PlugFrame;
using Xunit;

namespace WELRITO.Tests
{
    public class StartTests
    {
        // The program folder that a build of 058 lays out (a copy, since the starters write into it),
        // run in an application domain of its own with the program's App.config: 020's PlugCollector
        // finds the starters of 017 in its plug folder (MEF), and they are started one by one in Index
        // order and waited on, as InitializeView does, on the model database the build makes.
        [Fact]
        public void EveryStarterOfThePlugFolderRunsInIndexOrder()
        {
            string dir = ProgramCopy();
            var setup = new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = Path.Combine(dir, "WELRITO.BaseMain.exe.config") };
            var domain = AppDomain.CreateDomain("StartTests", null, setup);
            try
            {
                domain.DoCallBack(StartAll);
                Assert.Equal("DBServiceStarter Running, CPSPlugStarter Running, ConfigStarter Running, ExcelStarter Running, " +
                    "LinkManagerStarter Running, FileStarter Running, DeviceServiceStarter Running, LinkRuleStarter Running, ModulesStarter Running",
                    domain.GetData("result"));
                // CPSPlugStarter has made the folder of the RCDB version with the product rule plug.
                Assert.True(File.Exists(Path.Combine(dir, "CPSPlugins", "V4.0.00.000", "WELRITO.ComplexRule.GaltaVia.dll")));
                // Then a template of the model number the program ships, as the create wizard makes it.
                domain.DoCallBack(CreateTemplate);
                Assert.Equal("Radio V4.0.00.000 1 zhCN,enUS 基本 > 音频:1001", domain.GetData("result"));
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(dir, true);
            }
        }

        // A program folder whose ParamTemplate.config is missing: SerializeConfig's load fails without
        // throwing, and ConfigStarter reports Fail, which stops InitializeView's start.
        [Fact]
        public void ConfigStarterFailsWhenItsConfigDoesNotLoad()
        {
            string dir = ProgramCopy();
            File.Delete(Path.Combine(dir, "ParamTemplate.config"));
            var setup = new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = Path.Combine(dir, "WELRITO.BaseMain.exe.config") };
            var domain = AppDomain.CreateDomain("StartTests", null, setup);
            try
            {
                domain.DoCallBack(StartConfig);
                Assert.Equal("ConfigStarter Fail", domain.GetData("result"));
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(dir, true);
            }
        }

        private static void StartConfig()
        {
            IPlugStarter starter = PlugCollector._Instance.StarterPlugs.Single(s => s.GetType().Name == "ConfigStarter");
            starter.Start();
            for (int i = 0; i < 50 && (starter.Status == StarterStatus.Initing || starter.Status == StarterStatus.Loading); i++)
                Thread.Sleep(100);
            AppDomain.CurrentDomain.SetData("result", "ConfigStarter " + starter.Status);
        }

        private static void StartAll()
        {
            // As BaseApp does at start-up.
            DotNet.Log4Net.LogBuilder.Logger.InitLogger("MainLogger", true);
            WELRITO.DataBaseService.DataBaseAdapter.SetDataBasePath(DotNet.Utility.ConfigAppSettings.GetAppSetting("DataBaseName", "XMLToolCompactData.sdf"));
            var results = new List<string>();
            foreach (IPlugStarter starter in PlugCollector._Instance.StarterPlugs.OrderBy(s => s.Index).ThenBy(s => s.GetType().Name, StringComparer.Ordinal))
            {
                starter.Start();
                for (int i = 0; i < 300 && starter.Status != StarterStatus.Running && starter.Status != StarterStatus.Fail && starter.Status != StarterStatus.Stopped; i++)
                    Thread.Sleep(100);
                results.Add(starter.GetType().Name + " " + starter.Status);
            }
            AppDomain.CurrentDomain.SetData("result", string.Join(", ", results));
        }

        // MainView reads the model number library; the wizard's next step (CreateTemplateView.ShowTemplateMessage) loads the
        // plug of the chosen version, makes the template, sets its languages from DeviceLanguagePackages/ and builds its
        // editor pages from the model database's UI layout (each page's path and the parameters of its groups).
        private static void CreateTemplate()
        {
            string result;
            try
            {
                ModelNumberFactory.Instance.ReadLoadModelNumbers();
                var model = ModelNumberFactory.Instance.ModelNumbers.Single();
                var version = model.VersionModelNumberDic.Single();
                if (!PlugHelper.ReloadPlug(version.Key, true).Result.Result)
                    throw new InvalidOperationException("the plug of " + version.Key + " did not load");
                var template = TemplateFactory.Instance.CreateDefaultTemplate(version.Value, version.Key);
                ComponentHelper.Instance.SetLanguages("DeviceLanguagePackages", template);
                var pages = UIPageNodeEntityFactory.CreateUIPageNodeEntities(template);
                result = string.Join(" ", model.Model, template.RcdbVersion, template.ParamStores.Count,
                    string.Join(",", ComponentHelper.Instance.GetLatestLangIds("DeviceLanguagePackages")),
                    string.Join(",", pages.SelectMany(c => c.Nodes).Select(p => p.Path + ":" + string.Join("/", p.Tag.Groups.SelectMany(g => g.ChildParams).Select(x => x.Id)))));
            }
            catch (Exception e)
            {
                result = e.ToString();
            }
            AppDomain.CurrentDomain.SetData("result", result);
        }

        // A copy of the program folder that a build of 058 lays out, with the test's assemblies beside it.
        private static string ProgramCopy()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string root = bin;
            while (!Directory.Exists(Path.Combine(root, "WELRITO.BaseMain")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            string program = Path.Combine(root, "WELRITO.BaseMain", "bin", new DirectoryInfo(bin).Name);
            string dir = Path.Combine(Path.GetTempPath(), "welrito-start-" + Guid.NewGuid().ToString("N"));
            Copy(program, dir);
            // The template menu plug is all WPF screens: Mono can't load its types, and MEF would then
            // compose nothing from the folder. The starters are what these tests run.
            File.Delete(Path.Combine(dir, "plug", "WELRITO.ParamTemplateBiz.dll"));
            foreach (var file in Directory.GetFiles(bin, "*.dll").Where(f => !File.Exists(Path.Combine(dir, Path.GetFileName(f)))))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            return dir;
        }

        internal static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (var sub in Directory.GetDirectories(from))
                Copy(sub, Path.Combine(to, Path.GetFileName(sub)));
        }
    }
}
