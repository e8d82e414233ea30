/*
 * Runs duplicate-value validation per table. The constructor uses reflection to create one
 * instance of each concrete RepeatValidationBase subclass that reports a BlockId, keyed by that
 * id. ValidationData sends each table and 2D table to the instance registered for its block.
 * Blocks without one go to a plain RepeatValidationBase instance. Any exception is logged and ends
 * validation of the remaining tables.
 */
using System;
using System.Collections.Generic;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using System.Linq;
using System.Reflection;

namespace WELRITO.DataValidationService
{
    //重复性验证
    class RepeatValidation : ValidationBase
    {
        /// <summary>
        /// When two subclasses report the same BlockId, only the first one found is kept.
        /// </summary>
        private Dictionary<int, RepeatValidationBase> _repeatValidation = new Dictionary<int, RepeatValidationBase>();
        private RepeatValidationBase _commonRepeatValidation;

        public RepeatValidation()
        {
            //按反射方式加载重复性校验对象
            Assembly assembly = Assembly.GetCallingAssembly();
            // GetCallingAssembly returns the assembly of the code that called this constructor, so
            // which subclasses are found depends on the caller. IsSubclassOf matches indirect
            // subclasses but not the base type itself.
            var validations = from x in assembly.GetTypes() where x.IsSubclassOf(typeof(RepeatValidationBase)) select x;
            List<Type> listVars = validations.ToList();
            listVars.ForEach(x =>
            {
                if (!x.IsAbstract)
                {
                    // Activator.CreateInstance needs a parameterless constructor. Without one it
                    // throws, and this constructor fails.
                    RepeatValidationBase val = Activator.CreateInstance(x) as RepeatValidationBase;
                    if (val != null)
                    {
                        // Instances with a null BlockId are discarded and never used.
                        if (val.BlockId != null)
                            if (!_repeatValidation.ContainsKey(val.BlockId.Value))
                            {
                                _repeatValidation.Add(val.BlockId.Value, val);
                            }
                    }
                }
            });
            // This is the fallback for every block that has no dedicated validator.
            _commonRepeatValidation = new RepeatValidationBase();
        }
        public override void ValidationData(FileBusinessData data, TemplateBase template)
        {
            // A single try covers both loops, so one failing table stops validation of all tables
            // after it.
            try
            {
                foreach (var tableInfo in data.TablesData)
                {
                    if (_repeatValidation.ContainsKey(tableInfo.BlockId))
                    {
                        _repeatValidation[tableInfo.BlockId].ValidationDataRepeat(data, template, tableInfo);
                    }
                    else
                    {
                        _commonRepeatValidation.ValidationDataRepeat(data, template, tableInfo);
                    }
                }
                foreach (var table2DInfo in data.Table2DsData)
                {
                    if (_repeatValidation.ContainsKey(table2DInfo.BlockId))
                    {
                        _repeatValidation[table2DInfo.BlockId].ValidationDataRepeat(data, template, table2DInfo);
                    }
                    else
                    {
                        _commonRepeatValidation.ValidationDataRepeat(data, template, table2DInfo);
                    }
                }
            }
            catch (Exception e)
            {
                DotNet.Log4Net.LogBuilder.Logger.Error(string.Format("ValidationData Error :{0}:{1}", e.Message, e.StackTrace));
            }
        }

    }
}
