using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.NRMInterface;
using WELRITO.NRMService;
using Xunit;

namespace WELRITO.Tests
{
    /// <summary>
    /// The NRM service's link path below the host's editor: what CreateLinkRelationContextByParamCollection
    /// joins (062's ParamCollectionMemorySource and NrmLinkRelationContext over NrmLinkService). NrmService
    /// itself holds WPF types, which Mono cannot load, so the host's MEF path (README) is not run here;
    /// the UI side is the host's ILinkUiDataSource.
    /// </summary>
    public class NrmTests
    {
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
    }
}
