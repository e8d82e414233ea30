/*
 * Rebuilds the option list of a selection parameter on P9600 channel tables from names held in the
 * 2D tables of other blocks. The rule pattern is set first. CalculateTableRulePattern picks 1 when
 * table arguments are present and 0 when they are null, while CalculateRulePattern always picks 0.
 * AppliedPassivityBlockRule then builds a key-to-name map. For the data template and every row of
 * each passive block, it corrects the stored key according to that pattern and then installs the
 * map as the parameter's range.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    [Export(typeof(IComlpexRuleBase))]
    public class DigitalChannelRxGroupListRule : ComlpexRuleBase
    {
        /// <summary>
        /// 数字通道-USB数字 - 接收组联动
        /// </summary>
        #region Constructors

        #endregion

        #region Properties

        private const int DefaultValue = 0;

        #endregion

        #region Public Method

        #endregion

        #region Override Method

        public override int GetLinkType()
        {
            return 2005;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.P9600;
        }


        /// <summary>
        /// Pattern 1 (arguments present) matches rows by their displayed text in
        /// AppliedPassivityBlockRule. Pattern 0 (null arguments) only checks whether the stored key
        /// still exists.
        /// </summary>
        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
            if (e !=null)
            {
                RulePattern = 1;
            }
            else
            {
                RulePattern = 0;
            }
        }
        /// <summary>
        /// Plain value changes always use pattern 0, which checks only the stored key.
        /// </summary>
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            RulePattern = 0;
        }

        #endregion

        #region Eventy

        #endregion

        #region Private Method

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation,
            BaseSourceArgs args, TemplateBase template = null)
        {
            // Any null or empty input gives null instead of the block collection.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null ||
                !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            //如果USB_Digital选项打开，默认选中NONE。
            var dicUsb = new Dictionary<string, string>();
            dicUsb.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));

            // When several initiative blocks are listed, the name from the earlier block wins for
            // a shared position, because existing keys are never overwritten.
            foreach (var item in relation.InitiativeParamCollection)
            {
                var blockData = BlockDataFactory.Instance.FindBlockData(item.BlockId, template);
                if (blockData == null || blockData.Table2D == null || blockData.Table2D.TableParams == null)
                {
                    continue;
                }
                for (int i = 0; i < blockData.Table2D.TableParams.Count; i++)
                {
                    var pValue = blockData.Table2D.TableParams[i].Name;
                    if (string.IsNullOrEmpty(pValue))
                        continue;
                    // Each key is the position in the source table plus one, which leaves key 0
                    // for None. Empty names are skipped but still counted. Example: names A,
                    // empty, C give keys 1 and 3, with no key 2.
                    if (dicUsb.ContainsKey((i + 1).ToString()) == false)
                    {
                        dicUsb.Add((i + 1).ToString(), pValue);
                    }
                }
            }

                var passivityBlockList = passivityBlockDatas.ToList();
                // The passive block at each position is paired with the relation's passive entry
                // at the same position, so both collections must be in the same order.
                for (var block = 0; block < passivityBlockList.Count; block++)
                {
                    BlockData passivityBlock = passivityBlockList[block];
                    if (passivityBlock.Table != null && passivityBlock.Table.RowParams != null)//注意列表是否为模板行和getRow不为Null返回模板行...
                    {

                        List<RowItemParam> rows = new List<RowItemParam>();  //保存某一个模板下的所有行
                        // The data template is handled together with the rows, so it carries the
                        // same range and corrected value as they do.
                        rows.Add(passivityBlock.Table.DataTemplate);
                        rows.AddRange(passivityBlock.Table.RowParams);
                        foreach (RowItemParam rowItemParam in rows)
                        {
                            //遍历该模板（通道）下的所有行
                            var param = rowItemParam.GetParamByParamId(relation.PassivityBlockCollection[block].ParamId);
                            if (param != null)
                            {
                                // Pattern 0: a stored index that is not a key of the new range goes
                                // back to the default. With keys 0, 1 and 3, a value of 2 is reset.
                                if (RulePattern == 0)   //原来是TableLoaded 在TableLoaded下从数据库载入数据后参数都是正确的,但是数据库载入后不会联动,Rx接收组是没有了,所以采用GridView
                                {
                                    var count = dicUsb.Count;
                                    if (dicUsb.ContainsKey(param.Value) == false)
                                    {
                                        param.Value = param.DefaultValue;
                                    }
                                }
                                else
                                {
                                    // Pattern 1 finds the key whose name equals the displayed
                                    // text, so the selection follows the name even if its position
                                    // moved. Example: with A at 1 and C at 3, a row showing C gets
                                    // key 3. Text that is no longer in the map gets 0.
                                    var mode = dicUsb.ContainsValue(param.UiValue)
                                        ? dicUsb.FirstOrDefault(x => x.Value == param.UiValue).Key.ToString()
                                        : DefaultValue.ToString();
                                    param.SetRamValue(mode, false);

                                    // If the written value is still not a key of the map, it is
                                    // set to 0.
                                    if (dicUsb.ContainsKey(param.Value) == false)
                                    {
                                        param.SetRamValue(DefaultValue.ToString(), false);
                                    }
                                }

                                // In both patterns the range is replaced only after the value has
                                // been corrected against the new map.
                                param.SetRange(dicUsb);
                                param.HadDefaultValue = false;
                            }
                        }

                    }
                }
            // Returns the same collection it received; its parameters were changed in place.
            return passivityBlockDatas;
        }

        #endregion
    }
}
