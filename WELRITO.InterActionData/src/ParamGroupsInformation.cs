/*
 * A list of parameter groups with a lookup across all their parameters. The lookup searches in
 * group order and returns the first id match, or null when none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.InterActionData
{
    public class ParamGroupsInformation : List<ParamGroupInformation>
    {
        public ParamInformation GetParamInformationById(Int32 id)
        {
            return this.SelectMany(x => x.ParamsData).FirstOrDefault(x => x.Id == id);
        }
    }
}
