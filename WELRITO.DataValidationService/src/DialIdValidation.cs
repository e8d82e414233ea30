/*
 * Routes dial-id checks for the page parameters, tables and 2D tables of a file to handlers chosen
 * by id. The constructor creates an instance of each concrete DialIdValidationBase subclass in the
 * calling assembly and files it by block id or by parameter id. ValidationData sends each item to
 * its registered handler, or to a plain DialIdValidationBase when none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataValidationService
{
    internal class DialIdValidation : ValidationBase
    {
        private readonly Dictionary<int, DialIdValidationBase> _paramDialIdValidation = new Dictionary<int, DialIdValidationBase>();
        private readonly Dictionary<int, DialIdValidationBase> _blockDialIdValidation = new Dictionary<int, DialIdValidationBase>();
        private DialIdValidationBase _commonDialIdValidation;
        public DialIdValidation()
        {
            // GetCallingAssembly returns the assembly whose code called this constructor; each
            // concrete subclass there needs a public parameterless constructor for
            // Activator.CreateInstance.
            var types = Assembly.GetCallingAssembly().GetTypes().Where(x => x.IsSubclassOf(typeof(DialIdValidationBase))).ToList();
            types.ForEach(x =>
            {
                if (!x.IsAbstract)
                {
                    var validation = Activator.CreateInstance(x) as DialIdValidationBase;
                    // A handler with a BlockId is registered by block only; if that block is
                    // already taken, the handler falls through to parameter registration. For
                    // duplicate ids the first type in GetTypes order wins and later ones are
                    // dropped.
                    if (validation != null && validation.BlockId != null && !_blockDialIdValidation.ContainsKey(validation.BlockId.Value))
                    {
                        _blockDialIdValidation.Add(validation.BlockId.Value, validation);
                        return;
                    }
                    if (validation != null)
                        if (validation.ParamId != null && !_paramDialIdValidation.ContainsKey(validation.ParamId.Value))
                            _paramDialIdValidation.Add(validation.ParamId.Value, validation);
                }
            });
            _commonDialIdValidation = new DialIdValidationBase();
        }
       
        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            // Only page parameters are dispatched by parameter id. ParamPagesData, TablesData and
            // Table2DsData must all be non-null here, since nothing below checks them.
            var paramList = data.ParamPagesData.SelectMany(p => p.GroupData).SelectMany(m => m.ParamsData).ToList();
            foreach (var paramInfo in paramList)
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

            var tableList = data.TablesData;
            foreach (var tableInfo in tableList)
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

            foreach (var table2DInfo in data.Table2DsData)
            {
                if (_blockDialIdValidation.ContainsKey(table2DInfo.BlockId))
                {
                    _blockDialIdValidation[table2DInfo.BlockId].ValidationDialId(table2DInfo, data, template);
                }
                else
                {
                    _commonDialIdValidation.ValidationDialId(table2DInfo, data, template);
                }
            }
        }
    }
}
