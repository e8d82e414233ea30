/*
 * Keeps the allowed range of each access-code parameter in a passive block in step with a network
 * row edited in the initiative block. AppliedPassivityParamRule acts only on a BlockChange event
 * raised by the initiative block. It reads the changed row's network-type parameter and hands both
 * blocks' rows to EditNetSetIdentityRange. That method picks the passive rows that point at the
 * changed row by 1-based position. It gives each a 0-based range, from fixed limits or from a bit
 * length, and moves stored values above the new maximum down to it.
 */
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    /// 无线网络-电话接入类（MPT1343）
    /// </summary>
    internal class MPT1343NetworkCauseAccessRule : ComlpexRuleBase
    {
        /// <summary>
        /// Scope codes compared against a passive row's scope parameter: Province and Land take the
        /// range from a bit length in the changed network row, Whole uses fixed limits. Province
        /// shares the text "0" with RegionNet, but the two groups are read from different
        /// parameters.
        /// </summary>
        public const string Province = "0";

        public const string Land = "1";

        public const string Whole = "2";

        /// <summary>
        /// Network-type codes read from the changed row's network-type parameter; they only matter
        /// for passive rows whose scope is Whole.
        /// </summary>
        public const string RegionNet = "0";

        public const string NationalNet = "1";

        /// <summary>
        /// Product type and link type (below) name the kind of link this rule answers to.
        /// </summary>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT1343Command;
        }

        public override int GetLinkType()
        {
            return (int)LTEGlobalLinkType.LteNetworkCauseAccess;
        }

        /// <summary>
        /// Returns null when any input or the template is null, when the event is not a
        /// BlockChange, or when the change came from another block. Otherwise it returns
        /// passivityParamBases as given, the edits having been made directly on the rows obtained
        /// from BlockDataFactory.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }
            if (args.Source != UpdateSource.BlockChange)
            {
                return null;
            }
            // Initiative entry 0 gives the block of network rows; passive entry 2 (below) gives
            // the block whose rows carry the access codes.
            InitiativeParam initiative = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            List <RowItemParam > currAccessRows = BlockDataFactory.Instance.FindBlockData(initiative.BlockId, template).Table.RowParams.ToList();

            //初始化被动块参数集合
            PassivityParam passivity = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            List<RowItemParam> currNetWorkRows = BlockDataFactory.Instance.FindBlockData(passivity.BlockId, template).Table.RowParams.ToList();

            if (args.Source == UpdateSource.BlockChange)
            {
                // A BlockChange that is not a RowChangedArgs yields null, since the changed row is
                // needed.
                RowChangedArgs arg = (args as RowChangedArgs);
                if (arg == null)
                {
                    return null;
                }
                if(arg.GetBlockId() != initiative.BlockId)
                {
                    return null; 
                }
                //设置辨识范围
                ParamBase CurrentRow = arg.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

                ParamBase IsNationalNet = arg.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);   //是否为全国网

                ParamBase NetworkType = arg.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);  //网络类型


                // Without a network-type parameter on the changed row nothing is adjusted, but the
                // passive collection is still returned.
                if (NetworkType != null)
                {
                    if(currNetWorkRows==null)
                    {
                        return null;
                    }
                    // The passive rows go in as the list to adjust, and the initiative rows as the
                    // list in which the changed row's position is looked up; the method's
                    // parameter names read the other way round.
                    EditNetSetIdentityRange(currNetWorkRows, currAccessRows, arg.CurrentRow, NetworkType, relation);
                }
            }
            return passivityParamBases;
        }
        /// <summary>
        /// Parameter ids come from the relation: passive entry 2 is the access code, initiative
        /// entries 3 and 4 are the region-net and scope parameters read on each adjusted row, and
        /// initiative entries 0 and 1 are the two bit lengths read on the changed row.
        /// </summary>
        private void EditNetSetIdentityRange(List<RowItemParam> currAccessRows, List<RowItemParam> currNetWorkRows, RowItemParam CurrentRow, ParamBase NetworkType, ComplexLink relation)
        {

            int index = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;

            int RegionNetIndex = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId;

            int IsNationalNetIndex = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId;

            ParamBase netcode = CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);

            ParamBase netcodecontinue = CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);

            foreach (RowItemParam CurrAccessRow in currAccessRows)
            {
                //需要修改的
                ParamBase accessCode = CurrAccessRow.GetParamByParamId(index);

                // int.Parse throws on a non-numeric access code, so every row iterated here must
                // hold digits.
                int accessCodeValue = int.Parse(accessCode.Value);

                // A row is touched only when its region-net value is the changed row's 1-based
                // position, e.g. the third network row matches "3"; if the row is not in the list,
                // IndexOf gives -1 and only "0" would match.
                if (CurrAccessRow.GetParamByParamId(RegionNetIndex).Value.Equals((currNetWorkRows.IndexOf(CurrentRow) + 1).ToString()))
                {
                    if (CurrAccessRow.GetParamByParamId(IsNationalNetIndex).Value.Equals(Whole))
                    {
                        // Fixed limits: national nets allow 0..511, regional nets 0..15. In this
                        // branch a value outside either end, negative included, is set to the
                        // maximum, so -1 becomes "511" or "15".
                        if (NetworkType.Value.Equals(NationalNet))
                        {
                            SetParamBaseRangeService(accessCode, GetRangeString(0, 511));
                            if (accessCodeValue > 511 || accessCodeValue < 0)
                            {
                                accessCode.Value = "511";
                            }
                        }
                        else if (NetworkType.Value.Equals(RegionNet))
                        {
                            SetParamBaseRangeService(accessCode, GetRangeString(0, 15));
                            if (accessCodeValue > 15 || accessCodeValue < 0)
                            {
                                accessCode.Value = "15";
                            }
                        }
                    }
                    else if (CurrAccessRow.GetParamByParamId(IsNationalNetIndex).Value.Equals(Province))
                    {
                        // The range follows the code length in bits: a length of 4 gives codeCount = 16,
                        // so the range becomes 0..15 and a stored 20 drops to 15. Only values at
                        // or above codeCount are clamped; negative values are kept.
                        int codeCount = (int)System.Math.Pow(2, int.Parse(netcode.Value));
                        SetParamBaseRangeService(accessCode, GetRangeString(0, codeCount - 1));
                        if (accessCodeValue >= codeCount)
                        {
                            accessCode.Value = (codeCount - 1).ToString();
                        }
                    }
                    else if (CurrAccessRow.GetParamByParamId(IsNationalNetIndex).Value.Equals(Land))
                    {
                        // Same as the Province case, but the bit length comes from the second
                        // length parameter; a length of 9 gives 512 codes and a range of 0..511.
                        int codeCount = (int)System.Math.Pow(2, int.Parse(netcodecontinue.Value));
                        SetParamBaseRangeService(accessCode, GetRangeString(0, codeCount - 1));
                        if (accessCodeValue >= codeCount)
                        {
                            accessCode.Value = (codeCount - 1).ToString();
                        }
                    }
                }
            }

        }
        /// <summary>
        /// A null parameter or null range text is skipped without error.
        /// </summary>
        private void SetParamBaseRangeService(ParamBase paramBase, string range)
        {
            if (paramBase == null || range == null) return;
            paramBase.SetRange(range, true);
        }
        /// <summary>
        /// Builds the range text, e.g. (0, 15) gives "RAM:[0,15],UI:[0,15],Step:1"; the UI bounds
        /// repeat min and max unless both uiMin and uiMax are given.
        /// </summary>
        private string GetRangeString(int min, int max, string uiMin = null, string uiMax = null)
        {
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
