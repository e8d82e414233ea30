using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using WELRITO.PlugFrame;
using Xunit;

namespace WELRITO.Tests
{
    public class PlugFrameTests
    {
        // A plug folder laid as the program lays it (plug/ holding plug assemblies), with one
        // assembly exporting an IPlugStarter: PlugCollector composes it through MEF.
        [Fact]
        public void PlugCollectorLoadsTheStarterExportedFromThePlugFolder()
        {
            string plugDir = Path.Combine(Path.GetTempPath(), "welrito-plug-" + Guid.NewGuid().ToString("N"), "plug");
            Directory.CreateDirectory(plugDir);
            string source = @"
using System;
using System.ComponentModel.Composition;
using WELRITO.PlugFrame;
[Export(typeof(IPlugStarter))]
public class SampleStarter : IPlugStarter
{
    public string Name { get { return ""Sample""; } }
    public string Key { get { return ""SampleKey""; } }
    public int Index { get { return 3; } }
    public void Start() { }
    public void Stop() { }
    public StarterStatus Status { get { return StarterStatus.Initing; } }
    public bool IsExistsIfFail { get { return false; } }
    public bool IsExistsIfRun { get { return false; } }
    public bool IsNoLoadIfRun { get { return false; } }
    public event EventHandler<StarterEventArgs> OnStatusChanged;
}";
            var options = new CompilerParameters(new[]
            {
                "System.dll",
                typeof(System.ComponentModel.Composition.ExportAttribute).Assembly.Location,
                typeof(IPlugStarter).Assembly.Location,
            }, Path.Combine(plugDir, "Sample.Starter.dll"));
            CompilerResults built = new CSharpCodeProvider().CompileAssemblyFromSource(options, source);
            Assert.False(built.Errors.HasErrors, string.Join("\n", built.Errors.Cast<CompilerError>().Select(e => e.ToString())));

            PlugCollector.PlugsDirectory = plugDir;
            PlugCollector collector = PlugCollector._Instance;

            Assert.Null(collector.Exception);
            IPlugStarter starter = Assert.Single(collector.StarterPlugs);
            Assert.Equal("SampleKey", starter.Key);
            Assert.Empty(collector.MenuPlugs);
        }
    }
}
