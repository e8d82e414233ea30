/*
 * Row parameter for source data that keeps its own deep-cloned virtual parameters and a combined
 * Params list: the row's ordinary parameters followed by those clones.
 */
using System.Collections.Generic;
using WELRITO.Data.BusinessData;


namespace CommonBase.SourceLinkServer
{
    public class SourceRowItemParam : RowItemParam
    {
        public List<ParamBase> Params { get; private set; }

        public long? SourceDataCode { get; set; }



        public SourceRowItemParam(RowItemParam row, IEnumerable<VirtualParam> virtualParams)
            : base(row.BlockID)
        {

            foreach (var item in row.GetParamList())
            {
                GetParamList().Add(item);
            }


            if (VirtualParams == null)
            {
                VirtualParams = new List<VirtualParam>();
            }

            foreach (var item in virtualParams)
            {
                VirtualParams.Add(item.DeepClone());
            }

            // Params is a snapshot taken at construction, so later changes to the parameter list
            // or to VirtualParams do not show up in it.
            Params = new List<ParamBase>(GetParamList());
            Params.AddRange(VirtualParams);
        }




        public SourceRowItemParam(SourceRowItemParam row)
            : base(row)
        {
            // A new list is assigned so that this copy's virtual parameters are clones independent
            // of the source row's.
            VirtualParams = new List<VirtualParam>();
            foreach (var item in row.VirtualParams)
            {
                VirtualParams.Add(item.DeepClone());
            }

            Params = new List<ParamBase>(GetParamList());
            Params.AddRange(VirtualParams);
        }

    }
}
