/*
 * Routes every parameter and table of a file to a dial-ID validator chosen by parameter Id or
 * table BlockId. Anything without its own validator falls back to one shared default
 * DialIdValidationBase. The constructor fills both lookup tables by reflection, and ValidationData
 * only reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataValidationService
{
    class DialIdValidation : ValidationBase
    {
        public DialIdValidation()
        {
            // Every non-abstract subclass of DialIdValidationBase in the calling assembly is
            // created through its parameterless constructor. A validator with a free BlockId is
            // keyed by it. Otherwise it is keyed by ParamId if that key is free, and a validator
            // with neither is dropped. When two share a key, the first found is kept.
            var ex = Assembly.GetCallingAssembly();
            IEnumerable<Type> ivsx = ex.GetTypes().Where(x => x.IsSubclassOf(typeof(DialIdValidationBase)));
            var ivType = ivsx.ToList();
            ivType.ForEach(x =>
            {
                if (!x.IsAbstract)
                {
                    var dialIdValidationBase = Activator.CreateInstance(x) as DialIdValidationBase;
                    if (dialIdValidationBase != null && dialIdValidationBase.BlockId != null && !_blockDialIdValidation.ContainsKey(dialIdValidationBase.BlockId.Value))
                    {
                        _blockDialIdValidation.Add(dialIdValidationBase.BlockId.Value, dialIdValidationBase);
                    }
                    else if (dialIdValidationBase != null && dialIdValidationBase.ParamId != null && !_paramDialIdValidation.ContainsKey(dialIdValidationBase.ParamId.Value))
                    {
                        _paramDialIdValidation.Add(dialIdValidationBase.ParamId.Value, dialIdValidationBase);
                    }
                }
            });
            _commonDialIdValidation = new DialIdValidationBase();
        }
        private DialIdValidationBase _commonDialIdValidation;
        /// <summary>
        /// Field initializers run before the constructor body, so both dictionaries exist when the
        /// reflection loop fills them.
        /// </summary>
        private readonly Dictionary<int, DialIdValidationBase> _paramDialIdValidation = new Dictionary<int, DialIdValidationBase>();
        private readonly Dictionary<int, DialIdValidationBase> _blockDialIdValidation = new Dictionary<int, DialIdValidationBase>();

        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            // Parameters of all pages and groups are flattened, and each is validated by its Id's
            // validator or the default one. Tables and then 2D tables are routed the same way by
            // BlockId.
            var paramInfoList = data.ParamPagesData.SelectMany(p => p.GroupData).SelectMany(m => m.ParamsData).ToList();
            foreach (var paramInfo in paramInfoList)
            {
                if (_paramDialIdValidation.ContainsKey(paramInfo.Id))
                {
                    _paramDialIdValidation[paramInfo.Id].ValidationDialId(paramInfo, data, template);
                }
                else
                {
                    _commonDialIdValidation.ValidationDialId(paramInfo, data, template);
                }
            }
            foreach (var tableInfo in data.TablesData)
            {
                if (_blockDialIdValidation.ContainsKey(tableInfo.BlockId))
                {
                    _blockDialIdValidation[tableInfo.BlockId].ValidationDialId(tableInfo, data, template);
                }
                else
                {
                    _commonDialIdValidation.ValidationDialId(tableInfo, data, template);
                }
            }
            foreach (var tableInfo in data.Table2DsData)
            {
                if (_blockDialIdValidation.ContainsKey(tableInfo.BlockId))
                {
                    _blockDialIdValidation[tableInfo.BlockId].ValidationDialId(tableInfo, data, template);
                }
                else
                {
                    _commonDialIdValidation.ValidationDialId(tableInfo, data, template);
                }
            }
        }
    }
}
