/*
 * Rebuilds the parameter elements in a collection whose displayed parameter has changed. Elements
 * are matched by the UniqueId of the parameter in their Tag. Each match is reset from a new
 * element that NrmService creates from the affected object with that id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.NRMInterface;
using WELRITO.ParamControls;
namespace WELRITO.NRMService
{
    public class LinkUiDataSource : ILinkUiDataSource
    {
        public System.Collections.Generic.ICollection<ParamElement> DataSource { get; private set; }
        public LinkUiDataSource(System.Collections.Generic.ICollection<ParamElement> dataSource)
        {
            // A null collection throws ArgumentNullException; the collection passed in is held by
            // reference and searched on each call.
            if (dataSource == null)
            {
                throw new System.ArgumentNullException("dataSource");
            }
            this.DataSource = dataSource;
        }
        public void ReactingBasicParamChangesOnUi(ParamBase[] affectedDatas)
        {
            if (affectedDatas == null || affectedDatas.Length <= 0)
            {
                return;
            }
            List<uint> unqKeyIds = affectedDatas.Select((ParamBase a) => { return a.UniqueId; }).ToList();
            // Elements whose Tag is not a parameter are skipped.
            var updateTargets = this.DataSource.Where((ParamElement d) => { return d.Element.Tag is ParamBase; }).Select((ParamElement d) => { return new { d, dataContext = d.Element.Tag as ParamBase }; }).Select((a) => { return new { da = a, uniqueId = a.dataContext.UniqueId }; }).Where((a) => { return unqKeyIds.Contains(a.uniqueId); }).Select((a) => { return new { da = a.da.d, a.uniqueId }; }).ToArray();
            if (updateTargets == null || updateTargets.Length == 0)
            {
                return;
            }
            for (int i = 0; i < updateTargets.Length; i++)
            {
                ParamElement ui = updateTargets[i].da;
                uint uniqueId = updateTargets[i].uniqueId;
                // First cannot throw here because every target id was taken from affectedDatas;
                // with duplicate ids the first affected entry is used.
                ParamBase data = affectedDatas.First((ParamBase a) => { return a.UniqueId == uniqueId; });
                ParamElement newEle = NrmService.Instance.CreateElement(data);
                ui.ResetTo(newEle);
            }
        }
    }
}
