/*
 * Keeps a passive list parameter in step with rows of another block. For a table query, it
 * disables the passive parameter in the current row and, if the row is included, gives it the
 * lowest integer not yet used by the table's rows, starting from the smallest key of its range.
 * For database-service updates (parameter path), or for file-format, drag-file and UI-database
 * updates or a null source (block path), it copies the initiative block's value/UI pairs into the
 * passive block as its option range. Both paths read the entry with Index 0 of each collection.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    public class TwoToneCharacteristicRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 20117;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Standard;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null) {
            // Null or empty input returns null; every path that does work returns an empty list.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || initiativeParamBases.Any() == false || passivityParamBases.Any() == false)
                return null;

            if (args is QueryTableDataArgs) {
                var queryArgs = args as QueryTableDataArgs;
                var chaParamId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
                var param = queryArgs.CurrentRow.GetParamByParamId(chaParamId);
                // The parameter is disabled before the IncludeSelf check, so it stays disabled
                // even when no value is assigned.
                param.Enable = false;

                if (queryArgs.IncludeSelf == false)
                {
                    return new List<ParamBase>();
                }


                // The smallest range key, parsed as an integer, is the first candidate value.
                var min = param.CollectionRange.Values.Keys.Min(x => System.Convert.ToInt32(x));

                // Values of all rows in the current table, parsed as integers and sorted
                // ascending, so gaps can be found in one pass.
                var chaList = queryArgs.CurrentTable.RowParams.Select(x => System.Convert.ToInt32(x.GetParamByParamId(chaParamId).Value)).ToList();
                chaList.Sort();

                // If the lowest used value differs from the range minimum, the minimum is free.
                // Example: min 1, values [3,5] gives 1. An empty table yields 0 from
                // FirstOrDefault, so a non-zero minimum is chosen.
                if (chaList.FirstOrDefault() != min)
                {
                    param.Value = min.ToString();
                }
                else if (chaList.Count == 1)
                {
                    param.Value = (min + 1).ToString();
                }
                else
                {
                    var v = string.Empty;
                    // Walks adjacent pairs: while they are consecutive the candidate moves past
                    // the higher one; at the first gap it takes the value just after the lower one
                    // and stops. Example: min 1, values [1,2,4] gives 3, and [1,2,3] gives 4. A
                    // repeated value such as [1,1] counts as a gap and gives 2.
                    for (var i = 0; i + 1 < chaList.Count; i++)
                    {
                        var fn = chaList[i];
                        var ln = chaList[i + 1];
                        if (fn + 1 == ln)
                        {
                            v = (ln + 1).ToString();
                        }
                        else
                        {
                            v = (fn + 1).ToString();
                            break;
                        }
                    }
                    param.Value = v;
                }

                return new List<ParamBase>();
            }

            // Outside table queries, only updates from the database service rebuild the ranges
            // here.
            if (args == null || args.Source != UpdateSource.DBService)
            {
                return null;
            }

            // The Index 0 initiative entry names the block whose rows supply the options and the
            // parameter read from each row; the Index 0 passive entry names the target block and
            // parameter.
            var personalityListId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var personalityblockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var personalityBlock = BlockDataFactory.Instance.FindBlockData(personalityblockId, template);

            var anPersonalityListId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var anPersonalityblockId = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var analogBlock = BlockDataFactory.Instance.FindBlockData(anPersonalityblockId, template);

            SetPersonalityListRanges(personalityBlock, analogBlock, personalityListId, anPersonalityListId);

            return new List<ParamBase>();
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args,
            TemplateBase template = null) {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null
                || initiativeParamBases.Any() == false || passivityBlockDatas.Any() == false)
                return null;

            // A null args is accepted; with args present, only file-format, drag-file and
            // UI-database updates go on.
            if (args != null && args.Source != UpdateSource.FileFormat && args.Source != UpdateSource.DragFile
                && args.Source != UpdateSource.UIDBRelativeProcess)
            {
                return null;
            }

            var personalityListId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var personalityblockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var personalityBlock = BlockDataFactory.Instance.FindBlockData(personalityblockId, template);

            // Unlike the parameter path, the target comes from the passive block collection.
            var anPersonalityListId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            var anPersonalityblockId = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            var analogBlock = BlockDataFactory.Instance.FindBlockData(anPersonalityblockId, template);

            SetPersonalityListRanges(personalityBlock, analogBlock, personalityListId, anPersonalityListId);

            return new List<BlockData>();
        }

        /// <summary>
        /// 设置选频块的列表选项为本振块列表
        /// </summary>
        /// <param name="personalityBlock">本振块</param>
        /// <param name="analogBlock">选频块</param>
        /// <param name="personalityListId">本振块的参数Id</param>
        /// <param name="anPersonalityListId">选频块的参数Id</param>
        private void SetPersonalityListRanges(BlockData personalityBlock,
            BlockData analogBlock, int personalityListId, int anPersonalityListId)
        {
            var params1 = new List<RowItemParam>(personalityBlock.Table.RowParams);
            // The passive table's DataTemplate row is updated along with its existing rows.
            var params2 = new List<RowItemParam>(analogBlock.Table.RowParams) { analogBlock.Table.DataTemplate };
            var dic = new Dictionary<string, string>();
            foreach (var row in params1)
            {
                var pb = row.GetParamByParamId(personalityListId);
                // Dictionary.Add throws on a repeated key, so every source row must hold a
                // distinct value for this parameter; each value maps to that row's UiValue.
                dic.Add(pb.Value, pb.UiValue);
            }
            foreach (var row in params2)
            {
                var pb = row.GetParamByParamId(anPersonalityListId);
                pb.SetRange(dic, true);
                // A current value that is no longer among the source values is replaced by the key
                // of the first dictionary entry.
                if (dic.ContainsKey(pb.Value) == false)
                {
                    pb.Value = dic.FirstOrDefault().Key;
                }
            }

        }
    }
}
