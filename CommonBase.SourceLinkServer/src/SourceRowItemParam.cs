/*
 * Extends a row with virtual parameters and exposes Params, which lists the row's own parameters
 * followed by the virtual ones. One constructor builds it from a plain row plus virtual
 * parameters; the other copies another such row. Both deep-clone every virtual parameter.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;

namespace CommonBase.SourceLinkServer
{
    public class SourceRowItemParam:RowItemParam
    {
        public SourceRowItemParam(RowItemParam row, IEnumerable<VirtualParam> virtualParams)
            : base(row.BlockID)
        {
            // Copies only the list entries into this row's list; the parameter objects in it are
            // the same objects the source row holds.
            GetParamList().AddRange(row.GetParamList());

            // Keeps any list the base constructor may already have made, and creates one only when
            // none exists.
            if (VirtualParams == null)
            {
                VirtualParams = new List<VirtualParam>();
            }
            foreach (var virtualParam in virtualParams)
            {
                VirtualParams.Add(virtualParam.DeepClone());
            }

            // Params is a separate list taken at this point, so later changes to GetParamList or
            // VirtualParams do not show up in it.
            Params = new List<ParamBase>(GetParamList());
            Params.AddRange(VirtualParams);
        }

        public SourceRowItemParam(SourceRowItemParam row)
            : base(row)
        {
            VirtualParams = new List<VirtualParam>();
            foreach (var virtualParam in row.VirtualParams)
            {
                VirtualParams.Add(virtualParam.DeepClone());
            }

            Params = new List<ParamBase>(GetParamList());
            Params.AddRange(VirtualParams);
        }

        public List<ParamBase> Params { get; private set; }

        public long? SourceDataCode { get; set; }
    }
}
