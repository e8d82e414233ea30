/*
 * Sets the allowed range of an identity parameter in each row of the MPT product's table from the
 * value of a type parameter in the same row. The index 0 entry of the relation's initiative
 * collection gives the type parameter, and the index 0 entry of its passivity collection gives the
 * identity parameter. When the type value is Province the range is 0 to 15; any other value gives
 * 0 to 511. With no event arguments every row and the table's data template are processed. For row
 * initialisation, add and copy-add events only the affected rows are processed.
 * SetParamBaseRangeService applies each range and resets the value to "0" when the old value falls
 * outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DBService.Common.EnumsDefine;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.ComplexRule.Helpers;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    public class CPSXAccessAuthorityRule : ComlpexRuleBase
    {
        /// <summary>
        /// Only this exact text selects the narrow 0 to 15 range; every other type value, including
        /// an empty one, falls into the 0 to 511 branch.
        /// </summary>
        public const string Province = "0";
        public const string Land = "1";

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        public override int GetLinkType()
        {
            return 8012;
        }

        /// <summary>
        /// Returns null when an input is missing, when the update source is not handled, and on the
        /// initial no-argument path. On the handled event paths it returns passivityParamBases,
        /// whether or not any range changed.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null)
            {
                return null;
            }

            if (template == null)
            {
                return null;
            }

            // A null args passes this filter on purpose, because it marks the initial setup
            // handled in the first branch below.
            if (args != null && (args.Source != UpdateSource.InitRows && args.Source != UpdateSource.CopyAddRow && args.Source != UpdateSource.AddRow))
            {
                return null;
            }

            //需要改变的主动参数
            ParamBase initiativeParam = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);


            //需要改变的被动参数
            ParamBase passivityParam = passivityParamBases.FirstOrDefault(u => u.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);


            // This is the type parameter's id; row-initialisation events are acted on only when
            // they report a change to this parameter.
            int initiativeParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;


            if (args == null)
            {
                BlockData currrBlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId, template);
                // The table's DataTemplate is appended to the copied row list, so it gets the same
                // range treatment as the existing rows.
                var currrRows = currrBlockData.Table.RowParams.ToList(); currrRows.Add(currrBlockData.Table.DataTemplate);
                if (currrRows == null)
                { return null; }
                InitialSetIdentity(currrRows, relation);
                return null;
            }
            else
            {
                // InitRows events carry a RowValueChangedArgs; any other argument type ends the
                // rule with null.
                if (args.Source == UpdateSource.InitRows)
                {
                    RowValueChangedArgs rvc = args as RowValueChangedArgs;
                    if (rvc == null) { return null; }
                    if (rvc.ParamId == initiativeParamId)
                    {
                        SetIdentityRange(rvc, rvc.CurrentRow, relation);
                    }
                }
                else if (args.Source == UpdateSource.CopyAddRow)
                {
                    BatchAddRowArgs rvc = args as BatchAddRowArgs;
                    if (rvc == null) { return null; }
                    // The copied rows are taken as the last AddCount rows of the table. For
                    // example, with 10 rows and AddCount 3, the rows at indexes 9, 8 and 7 are
                    // updated.
                    int count = rvc.CurrentTable.RowParams.Count;
                    for (int i = 1; i <= rvc.AddCount; i++)
                    {
                        var currRow = rvc.CurrentTable.RowParams[count - i];
                        {
                            SetIdentityRange(rvc, currRow, relation);
                        }
                    }
                }
                else if (args.Source == UpdateSource.AddRow)
                {
                    AddRowArgs rvc = args as AddRowArgs;
                    if (rvc == null) { return null; }
                    SetIdentityRange(rvc, rvc.CurrentRow, relation);
                }
            }



            return passivityParamBases;


        }

        /// <summary>
        /// Applies the same Province decision as SetIdentityRange, but it does not check the block
        /// and does not skip rows that lack either parameter.
        /// </summary>
        private void InitialSetIdentity(List<RowItemParam> rows, ComplexLink relation)
        {

            InitiativeParam typeInitParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            PassivityParam identityPaParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);

            foreach (var item in rows)
            {
                var paperTypeParam = item.GetParamByParamId(typeInitParam.ParamId);
                var identityParam = item.GetParamByParamId(identityPaParam.ParamId);
                if (paperTypeParam.Value == Province)
                {
                    SetParamBaseRangeService(identityParam, GetRangeString(0, 15));
                }
                else
                {
                    SetParamBaseRangeService(identityParam, GetRangeString(0, 511));
                }

            }
        }

        /// <summary>
        /// Does nothing for events raised by a block other than the one holding the type parameter.
        /// It also quietly skips a row that lacks the type parameter or the identity parameter.
        /// </summary>
        private void SetIdentityRange(BaseSourceArgs rowsArgs, RowItemParam rowItem, ComplexLink relation)
        {
            if (rowsArgs == null || relation == null) { return; }

            var initParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            if (rowsArgs.GetBlockId() != initParam.BlockId) { return; }

            var typeInitParam = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var identityPaParam = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);

            var paperTypeParam = rowItem.GetParamByParamId(typeInitParam.ParamId);
            var identityParam = rowItem.GetParamByParamId(identityPaParam.ParamId);
            if (paperTypeParam == null || identityParam == null)
            {
                return;
            }
            else
            {
                if (paperTypeParam.Value == Province)
                {
                    SetParamBaseRangeService(identityParam, GetRangeString(0, 15));
                }
                else
                {
                    SetParamBaseRangeService(identityParam, GetRangeString(0, 511));
                }
            }
        }

        /// <summary>
        /// The value is checked only after SetRange, against the new range. For example, a value of
        /// "300" under the Province range 0 to 15 becomes "0". When IncreaseRangeDatas is null the
        /// value is left unchanged.
        /// </summary>
        private void SetParamBaseRangeService(ParamBase paramBase, string range)
        {
            if (paramBase == null || range == null)
            { return; }
            paramBase.SetRange(range, true);
            //若值不在值域里，则将实际值修改为0
            if (paramBase.IncreaseRangeDatas != null && !paramBase.IncreaseRangeDatas.IsRamValueInRange((DataUnitType)paramBase.DataUnitType, paramBase.Value))
            {
                paramBase.Value = "0";
            }
        }


        /// <summary>
        /// 获取值域范围
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private string GetRangeString(int min, int max, string uiMin = null, string uiMax = null)
        {
            // When either UI bound is missing, the UI range copies the RAM range. For example,
            // GetRangeString(0, 15) yields "RAM:[0,15],UI:[0,15],Step:1".
            if (uiMin == null || uiMax == null)
            {
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, min, max);
            }
            else
            {
                return string.Format("RAM:[{0},{1}],UI:[{2},{3}],Step:1", min, max, uiMin, uiMax);
            }
        }
    }
}
