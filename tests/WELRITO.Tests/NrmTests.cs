using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using DotNet.Language;
using DotNet.Utility;
using WELRITO.Archives;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.NRMInterface;
using WELRITO.NRMService;
using WELRITO.ParamControls;
using WELRITO.PlugFrame;
using Xunit;

namespace WELRITO.Tests
{
    /// <summary>
    /// The NRM service as its host loads it (README), and the link path below the host's editor: what
    /// CreateLinkRelationContextByParamCollection joins (062's ParamCollectionMemorySource and
    /// NrmLinkRelationContext over NrmLinkService; the UI side is the host's ILinkUiDataSource).
    /// </summary>
    public class NrmTests
    {
        // The host's part: MEF composes INrmService from 062's built folder (a copy, since the starters write
        // into it, with LinkTests' model database), in an application domain based there as a host run from it.
        [Fact]
        public void TheHostComposesTheServiceInitializesItCreatesATemplateAndAppliesItsLinks()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory, root = bin;
            while (!Directory.Exists(Path.Combine(root, "WELRITO.NRMService")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            string dir = Path.Combine(Path.GetTempPath(), "welrito-nrm-" + Guid.NewGuid().ToString("N"));
            StartTests.Copy(Path.Combine(root, "WELRITO.NRMService", "bin", new DirectoryInfo(bin).Name), dir);
            // Visible 0: the parameters are shown (and linked) under CPS version 2, which the service sets.
            File.Copy(LinkTests.MakeDatabase(0), Path.Combine(dir, "XMLToolCompactData.sdf"), true);
            foreach (var file in Directory.GetFiles(bin, "*.dll").Where(f => !File.Exists(Path.Combine(dir, Path.GetFileName(f)))))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            var domain = AppDomain.CreateDomain("NrmHost", null, new AppDomainSetup { ApplicationBase = dir });
            try
            {
                domain.DoCallBack(Host);
                // Every starter ran; the template holds the database's files; parameter 1001 set to 1 disabled 1002.
                Assert.Equal("True: 201 202: False", domain.GetData("result"));
                Assert.True(File.Exists(Path.Combine(dir, "CPSPlugins", "V4.0.00.000", "XMLToolCompactData.sdf")));
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(dir, true);
            }
        }

        private static void Host()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            INrmService nrm = null;
            using (var container = new CompositionContainer(new DirectoryCatalog(dir, "WELRITO.NRMService.dll")))
            {
                try
                {
                    nrm = container.GetExportedValue<INrmService>();
                }
                catch (TypeLoadException)
                {
                    // Mono: NrmService's field ResourceDictionary _resource (PresentationFramework) does not load.
                }
                bool initialized = nrm != null ? nrm.Initialize(dir, null, "en-US") : Initialize(dir);
                TemplateBase template = nrm != null ? nrm.CreateTemplate("M1", TemplateOperatePermission.All)
                    : TemplateFactory.Instance.CreateDefaultTemplate("M1", TemplateOperatePermission.All);
                // The host edits parameter 1001 to 1; the database relation (1001 equal to 1 disables 1002) waits for the links.
                List<ParamBase> basic = template.ParamStores[0].GetAllBasicParams();
                basic.Single(p => p.Id == 1001).Value = "1";
                if (nrm != null)
                {
                    nrm.TryAppliedLink(template, true);
                }
                else
                {
                    // TryAppliedLink: the model number rule, the template's links, then the complex links.
                    ModelNumberAdapter.Instance.ApplyModelNumberRule(template, true);
                    LinkRelationHelper.TryApplytTemplateLink(template);
                    ComplexLinkService.Instance.TryAppliedLink(template);
                }
                AppDomain.CurrentDomain.SetData("result", initialized + ": " + string.Join(" ", template.ParamStores.Select(s => s.Key))
                    + ": " + basic.Single(p => p.Id == 1002).Enable);
            }
        }

        /// <summary>
        /// Initialize(dir, null, "en-US") step by step, but for the WPF language theme (NrmLanguageService): the paths
        /// (files, model database, plugs, configs), the logger, the language, then every starter started in Index order
        /// and waited on until Running or Fail.
        /// </summary>
        private static bool Initialize(string dir)
        {
            FileManager.FileManagerDirectory = dir;
            DataBaseAdapter.SetDataBasePath(Path.Combine(dir, ConfigAppSettings.GetAppSetting("DataBaseName", "XMLToolCompactData.sdf")));
            // Initialize's plug catalog is dir itself; Mono can't catalog the WPF assemblies there, so it takes their copies in plug/.
            PlugCollector.PlugsDirectory = Path.Combine(dir, "plug");
            SerializeConfig.SerializeConfigDirectory = CheckApplyConfig.SerializeConfigDirectory = SerializeExportConfig.SerializeConfigDirectory = dir;
            DotNet.Log4Net.LogBuilder.Logger.InitLogger(Path.Combine(dir, "log4net.config"), "MainLogger", true);
            LanguagePackage.SetLanguage("en-US");
            LanguageSetting.CurrentLanguage = 1;
            LanguageSetting.CurrentCpsVersion = 2;
            List<IPlugStarter> starters = PlugCollector._Instance.StarterPlugs.OrderBy(s => s.Index).ToList();
            starters.ForEach(s => s.Start());
            for (int i = 0; i < 600 && starters.Any(s => s.Status != StarterStatus.Running && s.Status != StarterStatus.Fail); i++)
                Thread.Sleep(50);
            return starters.Count > 0 && starters.All(s => s.Status == StarterStatus.Running);
        }

        private class HostUi : ILinkUiDataSource
        {
            public List<ParamBase> Refreshed = new List<ParamBase>();

            public void ReactingBasicParamChangesOnUi(ParamBase[] affectedDatas)
            {
                Refreshed.AddRange(affectedDatas);
            }
        }

        [Fact]
        public void AValueChangedInTheLinkContext_AppliesTheDatabaseLinkRelation()
        {
            LinkTests.RunIsolated(ApplyInContext);
        }

        private static void ApplyInContext()
        {
            // LinkTests' database: parameter 1001 equal to 1 disables parameter 1002.
            LinkTests.LoadDatabase();
            List<ParamBase> editing = LinkTests.Template().ParamStores[0].GetAllBasicParams();
            ParamBase initiative = editing.Single(p => p.Id == 1001), passivity = editing.Single(p => p.Id == 1002);
            var ui = new HostUi();
            ICollection<ParamBase> handled = null;
            using (new NrmLinkRelationContext(ui, new ParamCollectionMemorySource(editing, "M1"), (source, args) => handled = args.AffectedParams))
            {
                initiative.Value = "1";
            }

            Assert.False(passivity.Enable);
            Assert.Contains(passivity, ui.Refreshed);
            Assert.Contains(passivity, handled);
            // Disposed: the context no longer listens.
            passivity.Enable = true;
            initiative.Value = "0";
            initiative.Value = "1";
            Assert.True(passivity.Enable);
        }

        // 045's range check (MultiRangeValidation; 059's fast program checks its values in decimal): a value
        // on the step grid from Min passes. In double 0.15 % 0.05 comes out just under the step; 0.02 is off
        // a 0.03 grid.
        [Fact]
        public void TheRangeCheckTakesTheValuesOnTheStepGridOnly()
        {
            Assert.True(new MultiRangeValidation<double>(new[] { new ControlRange<double> { Min = 0, Max = 1, Step = 0.05 } }).Validate(0.15));
            var range = new MultiRangeValidation<decimal>(new[] { new ControlRange<decimal> { Min = 0, Max = 1, Step = 0.03m } });
            Assert.True(range.Validate(0.06m));
            Assert.False(range.Validate(0.02m));
        }
    }
}
