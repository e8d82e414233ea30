/*
 * Reorders the choice list of dependent list parameters so that entries matching the values of a
 * source table's rows move to the end, in the order those rows appear. The entry point reads the
 * source block named by the initiative config at index 0 and builds a row-index to value map. It
 * applies the map according to each passive config's index: to a parameter from the passed
 * collection, to a field in every row and the data template of another block, or to an attached
 * field of every 2D table and the attach template. Update does the reordering in place on each
 * parameter's range.
 */
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule
{
    public class UpDownRule : ComlpexRuleBase
    {
        private const int DefaultValue = 0;
        public override int GetLinkType()
        {
            return 9043;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TETRA;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases is null || passivityParamBases is null || relation is null || (!initiativeParamBases.Any()) || (!passivityParamBases.Any()))
                return null;
            // Only the initiative config at index 0 is used; without it nothing is changed.
            InitiativeParam tableConfig = relation.InitiativeParamCollection.Find(a => a.Index == 0);
            if (tableConfig is null)
            {
                return null;
            }
            if (tableConfig.Index == 0)
            {
                foreach (var passivityParamConfig in relation.PassivityParamCollection)
                {
                    //1.获取头跳项配置对应的block数据
                    BlockData blockData = BlockDataFactory.Instance.FindBlockData(tableConfig.BlockId, template, false);
                    //2.获取指定的扫描列表
                    Dictionary<int, string> dic = new Dictionary<int, string>();
                    // The map is rebuilt for each passive config from the block's current rows.
                    // The key is the row position and the value is that row's value for the
                    // configured parameter, so row 0 ranks first.
                    for (int i = 0; i < blockData.Table.RowParams.Count(); i++)
                    {
                        var row = blockData.Table.RowParams[i];
                        dic.Add(i, row.GetParamByParamId(tableConfig.ParamId).Value);
                    }

                    // Index 0 targets the parameter with the configured id in the passed passive
                    // collection.
                    if (passivityParamConfig.Index == 0)
                    {
                        //获取扫描列表1
                        var pb = passivityParamBases.ToList().Find(x => x.Id == passivityParamConfig.ParamId);
                        //判断两个字典，将原有数据按顺序收集到新的字典的时候，将与指定字典的数据一调的值返回
                        //最后合并字典
                        Update(pb, dic);
                    }
                    else if (passivityParamConfig.Index == 1)
                    {
                        //1.获取头跳项配置对应的block数据
                        BlockData data = BlockDataFactory.Instance.FindBlockData(passivityParamConfig.BlockId, template);
                        //获取扫描列表1
                        var rows = new List<RowItemParam>(data.Table.RowParams);
                        // The data template is included so it gets the same order as the existing
                        // rows.
                        rows.Add(data.Table.DataTemplate);
                        foreach (var passiveycb in rows)
                        {

                            var pb = passiveycb.GetParamByParamId(passivityParamConfig.ParamId);
                            //判断两个字典，将原有数据按顺序收集到新的字典的时候，将与指定字典的数据一调的值返回
                            //最后合并字典
                            Update(pb, dic);
                        }
                    }
                    else if (passivityParamConfig.Index == 2)
                    {
                        BlockData data = BlockDataFactory.Instance.FindBlockData(passivityParamConfig.BlockId, template);
                        // Index 2 targets a field attached to each 2D table. Tables without that
                        // field are skipped, and the attach template gets the same treatment.
                        foreach (TableParam item in data.Table2D.TableParams)
                        {
                            //获取扫描列表1
                            var pb = item.AttachedData.FirstOrDefault(x => x.Id == passivityParamConfig.ParamId);
                            //判断两个字典，将原有数据按顺序收集到新的字典的时候，将与指定字典的数据一调的值返回
                            //最后合并字典
                            if (pb != null)
                                Update(pb, dic);
                        }
                        var passiveycb = data.Table2D.AttachDataTemplate.FirstOrDefault(x => x.Id == passivityParamConfig.ParamId);
                        if (passiveycb != null)
                            Update(passiveycb, dic);
                    }

                }
            }
            else if (tableConfig.Index == 1)
            {
                // This branch reads the table of the first initiative parameter and maps each
                // row's virtual parameter that has the passive config's id. Only index-2 configs
                // are then updated.
                foreach (var passivityParamConfig in relation.PassivityParamCollection)
                {
                    //1.获取头跳项配置对应的table的列表项数据
                    TableParam tableParam = TemplateHelper.Instance.GetTable(template, initiativeParamBases.FirstOrDefault());
                    //2.获取指定的扫描列表
                    Dictionary<int, string> dic = new Dictionary<int, string>();
                    for (int i = 0; i < tableParam.RowParams.Count(); i++)
                    {
                        var row = tableParam.RowParams[i];
                        dic.Add(i, row.VirtualParams.FirstOrDefault(a => a.Id == passivityParamConfig.ParamId).Value);
                    }
                    if (passivityParamConfig.Index == 2)
                    {
                        var passiveycb = tableParam.AttachedData.FirstOrDefault(x => x.Id == passivityParamConfig.ParamId);
                        Update(passiveycb, dic);
                    }

                }
            }

            // Null is returned in every case; the results live on the parameters' ranges.
            return null;
        }

        /// <summary>
        /// Splits the range into two groups. Entries whose text matches no source value come first,
        /// in their current order. Matching entries are appended after them, sorted by the row
        /// index of the first matching source value. Example: range {1:A, 2:B, 3:C} with source
        /// {0:C, 1:A} becomes {2:B, 3:C, 1:A}.
        /// </summary>
        private void Update(ParamBase passivityPB, Dictionary<int, string> dicSource)
        {

            Dictionary<int, KeyValuePair<string, string>> myDic = new Dictionary<int, KeyValuePair<string, string>>();
            Dictionary<string, string> body1218Dic = new Dictionary<string, string>();
            foreach (var value in passivityPB.CollectionRange.Values)
            {
                var exists = dicSource.Where(x => x.Value == value.Value.ToString());
                //如果与现有存在的扫描列表一致时，将数据放到myDic填空，没有时放到body1218Dic集合中
                if (exists.Any())
                {
                    // Two range entries with the same text map to the same row index, and this Add
                    // then throws.
                    myDic.Add(exists.FirstOrDefault().Key, value);
                }
                else
                {
                    body1218Dic.Add(value.Key, value.Value);
                }
            }

            myDic.OrderBy(x => x.Key).ToList().ForEach(x => body1218Dic.Add(x.Value.Key, x.Value.Value));
            // The rebuilt dictionary replaces the whole range.
            passivityPB.CollectionRange.SetRange(body1218Dic);
        }
    }
}
