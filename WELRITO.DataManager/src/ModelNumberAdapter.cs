using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;

namespace WELRITO.DataManager
{
    /// <summary>
    /// What a model number means, read through the model database's model number rules
    /// (DataBaseAdapter), and the model number's rules applied to a template.
    /// </summary>
    public class ModelNumberAdapter
    {
        private static readonly object _lock = new object();
        private static ModelNumberAdapter _instance;

        public static ModelNumberAdapter Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ModelNumberAdapter();
                        }
                    }
                }
                return _instance;
            }
        }

        private ModelNumberAdapter()
        {
        }

        /// <summary>
        /// The protocol standard of the model number (the database gives its name); NONE when it
        /// names no SubProductType.
        /// </summary>
        public SubProductType GetModelNumber_NbProtocolStandard(string modelNumber)
        {
            return ProductTypeParse.SubProductTypeTryParse(DataBaseAdapter.Instance.GetModelNumber_NbProtocolStandard(modelNumber));
        }

        /// <summary>
        /// The product type that bears the protocol standard's name; IXSANIX, the default
        /// template type, when there is none.
        /// </summary>
        public ProductType GetModelNumber_ProductType(string modelNumber)
        {
            ProductType type;
            var name = GetModelNumber_NbProtocolStandard(modelNumber).ToString();
            if (Enum.TryParse(name, out type) && Enum.IsDefined(typeof(ProductType), type))
            {
                return type;
            }
            return ProductType.IXSANIX;
        }

        /// <summary>
        /// The frequency band of the model number, as the first two numbers of its meaning in the
        /// database (for example "350-400MHz" gives 350 and 400). False, with min and max left
        /// alone, when the meaning holds no band.
        /// </summary>
        public bool GetModelNumber_NbFrequency(string modelNumber, ref int min, ref int max)
        {
            var meaning = DataBaseAdapter.Instance.GetModelNumber_NbFrequency(modelNumber) ?? string.Empty;
            var numbers = Regex.Matches(meaning, @"\d+").Cast<Match>().Select(x => int.Parse(x.Value)).ToList();
            if (numbers.Count < 2)
            {
                return false;
            }
            min = Math.Min(numbers[0], numbers[1]);
            max = Math.Max(numbers[0], numbers[1]);
            return true;
        }

        /// <summary>
        /// Gives every parameter of the template the model number's settings from the database
        /// (ParamBase.ModelNumberChanged); isNewTemplate also resets values whose default changed.
        /// </summary>
        public void ApplyModelNumberRule(TemplateBase template, bool isNewTemplate)
        {
            if (template == null || template.ParamStores == null)
            {
                return;
            }
            var dbParams = DataBaseAdapter.Instance.GetParamsByModelNumber(template.ModelNumber);
            if (dbParams == null || dbParams.Count == 0)
            {
                return;
            }
            var byId = new Dictionary<int, DBService.DBData.DBParam>();
            foreach (var dbParam in dbParams)
            {
                if (dbParam != null && !byId.ContainsKey(dbParam.Id))
                {
                    byId.Add(dbParam.Id, dbParam);
                }
            }
            foreach (var param in template.ParamStores.SelectMany(x => x.GetParamBasesFromStore(true)))
            {
                DBService.DBData.DBParam dbParam;
                if (byId.TryGetValue(param.Id, out dbParam))
                {
                    param.ModelNumberChanged(dbParam, isNewTemplate);
                }
            }
        }
    }
}
