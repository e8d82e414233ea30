using System.Linq;
using DBService.DBData.LinkRelationOnly;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using WELRITO.LanguageLib;

namespace WELRITO.DataManager
{
    /// <summary>
    /// Puts the texts of the language library (LanguageLib's ExcelReader: language_En_Cn.xlsx or
    /// its Document/*.json) on the model data: param names by param id, range texts by
    /// "rangeId|paramId", link relation titles by relation id. A text the library lacks stays as
    /// the database gave it. Lorbeno products take the Lorbeno names where the library has them.
    /// </summary>
    public class TranslateFactory
    {
        private static readonly object _lock = new object();
        private static TranslateFactory _instance;

        public static TranslateFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new TranslateFactory();
                        }
                    }
                }
                return _instance;
            }
        }

        private TranslateFactory()
        {
        }

        /// <summary>
        /// ParamBase.TranslateEvent handler; type tells where the param raised it (0 init, 1 model
        /// number change), both are translated alike.
        /// </summary>
        public void Thranslate(ParamBase param, int type)
        {
            if (param == null)
            {
                return;
            }
            var reader = ExcelReader.Instance;
            var data = reader.FindCommonData(param.Id.ToString(), ExcelDataType.ParamData);
            if (data != null)
            {
                param.AliasCn = Pick(data.NameCnCom, data.NameCnLorbeno, param.AliasCn);
                param.AliasEn = Pick(data.NameEnCom, data.NameEnLorbeno, param.AliasEn);
            }

            var ranges = param.PBRanges;
            if (ranges == null)
            {
                return;
            }
            foreach (var rangeId in ranges.Keys.ToList())
            {
                var range = reader.FindCommonData(string.Format("{0}|{1}", rangeId, param.Id), ExcelDataType.RangeData);
                if (range != null)
                {
                    ranges[rangeId] = IsChinese
                        ? Pick(range.NameCnCom, range.NameCnLorbeno, ranges[rangeId])
                        : Pick(range.NameEnCom, range.NameEnLorbeno, ranges[rangeId]);
                }
            }
        }

        /// <summary>
        /// Every param of the template, table rows included.
        /// </summary>
        public void Thranslate(TemplateBase template)
        {
            if (template == null || template.ParamStores == null)
            {
                return;
            }
            foreach (var param in template.ParamStores.SelectMany(x => x.GetParamBasesFromStore(true)))
            {
                Thranslate(param, 0x00);
            }
        }

        public void Thranslate(DbLinkRelationMain relation)
        {
            if (relation == null)
            {
                return;
            }
            var data = ExcelReader.Instance.RelationChangeCollection.FirstOrDefault(x => x.OnlyId == relation.Id);
            if (data != null)
            {
                relation.LinkTitle = IsChinese
                    ? Pick(data.NameCnCom, data.NameCnLorbeno, relation.LinkTitle)
                    : Pick(data.NameEnCom, data.NameEnLorbeno, relation.LinkTitle);
            }
        }

        private static bool IsChinese
        {
            get { return LanguageSetting.CurrentLanguage == 0; }
        }

        private static string Pick(string common, string lorbeno, string current)
        {
            if (CurProductTypeManager.GetCurProductType() == ProductType.LORBENO.ToString() && !string.IsNullOrWhiteSpace(lorbeno))
            {
                return lorbeno;
            }
            return string.IsNullOrWhiteSpace(common) ? current : common;
        }
    }
}
