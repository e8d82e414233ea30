/*
 * Filters link relations by the criteria's model number: General passes every criteria, Include
 * passes only listed model numbers, and Except passes any model number that is not listed.
 */
using static DBService.Common.EnumsDefine;
using WELRITO.Link.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.Link.Services
{
    class ModelNumberFilterPipeline : FilterPipelineAbs
    {
        private ICollection<string> _modelNumbers;
        private LinkModelNumberIncludeType _logic;

        public ModelNumberFilterPipeline(ICollection<string> modelNumbers, LinkModelNumberIncludeType logic)
        {
            this._modelNumbers = modelNumbers;
            this._logic = logic;
        }

        /// <summary>
        /// With Include and a null list, the Include branch is skipped and the method falls through
        /// to false. With Except, a null list passes everything. Any other logic value returns
        /// false.
        /// </summary>
        public override bool IsMatch(LinkRelationCriteria criteria, ref FilterPipelineExcutingReport report)
        {
            if (_logic == LinkModelNumberIncludeType.General)
            {
                return true;
            }

            if (_modelNumbers != null && _logic == LinkModelNumberIncludeType.Include)
            {
                return _modelNumbers.Contains(criteria.ModelNumber);
            }

            if (_logic == LinkModelNumberIncludeType.Except)
            {
                return _modelNumbers == null || !_modelNumbers.Contains(criteria.ModelNumber);
            }
            return false;
        }
    }
}
