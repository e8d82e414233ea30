/*
 * Fills a per-row list field from either a scan-list block or a roam-list block, depending on a
 * selector field in the same row, and enables or clears two follow-on fields based on the chosen
 * entry. The entry point builds both choice maps first, each from the named 2D tables of its
 * block. It then updates only the edited row on a row-value change, or the data template and every
 * row otherwise. Throughout, "0" is the shared default meaning none: when the list holds it, the
 * two follow-on fields are disabled and zeroed.
 */
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Collections.Generic;
using System.Linq;
namespace WELRITO.ComplexRule.LinkRule
{
    public class UseScanListRoamListRule : ComlpexRuleBase
    {
        private const int DefaultValue = 0;
        public override int GetLinkType()
        {
            return 9010;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TETRA;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases is null || passivityParamBases is null || relation is null || (!initiativeParamBases.Any()) || (!passivityParamBases.Any()))
                return null;
            //返回指定字典的集合
            Dictionary<string, string> dicScanList = GetDictionary(relation.InitiativeParamCollection[1], relation, template);
            // Initiative config 1 feeds the scan-list map above and config 2 this roam-list map;
            // config 0 is the row selector and config 3 the flag read in GetDictionary.
            Dictionary<string, string> dicRoamList = GetDictionary(relation.InitiativeParamCollection[2], relation, template);

            #region 设置block数据
            if (args is CommonBase.BaseDefine.RowValueChangedArgs)
            {
                /*当只有一行时，UserScanList和UserRoamList的值跟随Block1的改变而改变，而Block1的值在改变时会查看relation是否支持，
                 * 并且会执行线程处理函数ComplexRuleManager.CTworking(DoWork),而此时UserScanList和UserRoamList的值还没有改变，
                 * 它的值跟随Block1的值而改变前又跟随block1的改变而改变，抢占了线程锁，导致后面的值一直处于none状态*/
                SetParamBaseRange(relation, dicScanList, dicRoamList,args as CommonBase.BaseDefine.RowValueChangedArgs);
            }
            else
            {
                // A null event, or any event type other than a row-value change, refreshes the
                // whole block.
                SetParamBaseRange(relation, dicScanList, dicRoamList, template);
            }
            #endregion


            // The passive collection is returned unchanged; updates are made on the row
            // parameters.
            return passivityParamBases;
        }

        /// <summary>
        /// Handles one edited row. Passive config 0 is the list field, and configs 1 and 2 are the
        /// follow-on fields.
        /// </summary>
        private void SetParamBaseRange(ComplexLink relation, Dictionary<string, string> dicScanList, Dictionary<string, string> dicRoamList, CommonBase.BaseDefine.RowValueChangedArgs args )
        {
            var rowItemParam = args.CurrentRow;
            var dicNone = new Dictionary<string, string>();
            dicNone.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            var block1 = rowItemParam.GetParamByParamId(relation.InitiativeParamCollection[0].ParamId);
            var param1 = rowItemParam.GetParamByParamId(relation.PassivityParamCollection[1].ParamId);
            var param2 = rowItemParam.GetParamByParamId(relation.PassivityParamCollection[2].ParamId);
            if (block1 is null) return;

            var pb = rowItemParam.GetParamByParamId(relation.PassivityParamCollection[0].ParamId);
            if (pb is null) return;
            // Selector "1" offers scan lists and "2" offers roam lists; any other value forces the
            // list to "0" with only the None choice.
            if (block1.Value == "1")
            {
                SetRange(pb, dicScanList);
            }
            else if (block1.Value == "2")
            {
                SetRange(pb, dicRoamList);
            }
            else
            {

                pb.Value = DefaultValue.ToString();
                pb.SetRange(dicNone, true);
            }
            // When the edit was to the selector itself, the list resets to "0" even if its old
            // value exists in the new map, so a new selector choice never keeps a previous list
            // pick.
            if (args.CurrentParamBase.Id == block1.Id)
            {
                pb.Value = DefaultValue.ToString();
            }
            // A "0" list disables and zeroes both follow-on fields; any other value enables them.
            if (pb.Value == DefaultValue.ToString())
            {
                param1.Enable = false;
                param2.Enable = false;
                param1.Value = DefaultValue.ToString();
                param2.Value = DefaultValue.ToString();
            }
            else
            {
                param1.Enable = true;
                param2.Enable = true;
            }
        }
        /// <summary>
        /// Applies the same selection to the data template first and then to each row, skipping
        /// null rows and rows without the selector or list field. There is no selector-change reset
        /// here; instead a value not among the installed range keys falls back to "0". Unlike the
        /// row overload, this pass never re-enables the follow-on fields.
        /// </summary>
        private List<BlockData> SetParamBaseRange(ComplexLink relation, Dictionary<string, string> dicScanList, Dictionary<string, string> dicRoamList, TemplateBase template)
        {
            var dicNone = new Dictionary<string, string>();
            dicNone.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection[0].BlockId, template);
            
            if (blockData is not null && blockData.Table is not null && blockData.Table.RowParams is not null)
            {
                List<RowItemParam> rows = new List<RowItemParam>();
                rows.Add(blockData.Table.DataTemplate);
                rows.AddRange(blockData.Table.RowParams);

                foreach (var row in rows)
                {
                    if (row is null) continue;
                    var block1 = row.GetParamByParamId(relation.InitiativeParamCollection[0].ParamId);
                    var param1 = row.GetParamByParamId(relation.PassivityParamCollection[1].ParamId);
                    var param2 = row.GetParamByParamId(relation.PassivityParamCollection[2].ParamId);
                    
                    if (block1 is null) continue;

                    
                    
                    var pb = row.GetParamByParamId(relation.PassivityParamCollection[0].ParamId);
                    if (pb is null) continue;


                    
                    if (block1.Value == "1")
                    {
                        SetRange(pb, dicScanList);
                    }
                    else if (block1.Value == "2")
                    {
                        SetRange(pb, dicRoamList);
                    }
                    else
                    {
                        pb.Value = DefaultValue.ToString();
                        pb.SetRange(dicNone, true);
                    }
                    
                    // Checks against the range actually installed, which also covers the None-only
                    // case.
                    if (!pb.CollectionRange.Values.ContainsKey(pb.Value))
                    {
                        pb.Value = DefaultValue.ToString();
                    }
                    if (pb.Value == DefaultValue.ToString())
                    {
                        param1.Enable = false;
                        param2.Enable = false;
                        param1.Value = DefaultValue.ToString();
                        param2.Value = DefaultValue.ToString();
                    }
                }
            }
            // The entry point discards this list.
            return new List<BlockData>() { blockData, };
        }

        /// <summary>
        /// Resets the value to "0" before installing the map if the map lacks it. Maps from
        /// GetDictionary always hold "0", so the reset value is always a valid choice. Example:
        /// value "7" with map keys {"0","3"} ends as "0".
        /// </summary>
        private void SetRange(ParamBase pb, Dictionary<string, string> dic)
        {
            if (!dic.ContainsKey(pb.Value))
            {
                pb.Value = DefaultValue.ToString();
            }
            pb.SetRange(dic, true);
        }

        /// <summary>
        /// Builds a value-to-name map for one list block, seeded with "0" mapped to the localized
        /// None text.
        /// </summary>
        private Dictionary<string, string> GetDictionary(InitiativeParam blockConfig, ComplexLink relation, TemplateBase template)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(blockConfig.BlockId, template);
            if ((blockData is not null) && (blockData.Table2D is not null) && (blockData.Table2D.TableParams is not null))
            {
                foreach (TableParam item in blockData.Table2D.TableParams)
                {
                    // Tables with one row or fewer are left out, as are tables whose attached flag
                    // (initiative config 3) equals "1".
                    if (item.RowParams.Count() > 1)
                    {
                        var isActive = item.AttachedData.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection[3].ParamId);     
                        if (isActive is not null && isActive.Value == "1")
                        {
                            continue;                           
                        }
                    }
                    else
                    {
                        continue;
                    }
                    var key = item.Name;
                    var value = item.AttachedData.FirstOrDefault(x => x.Id == blockConfig.ParamId); ;
                    // Entries are keyed by the table's attached value and show the table name.
                    // Tables with an empty name are left out, and a repeated value keeps the first
                    // table's name.
                    if (!string.IsNullOrEmpty(key) && !dic.ContainsKey(value.Value))
                    {
                        dic.Add(value.Value, key);
                    }

                }
            }
            return dic;
        }
    }
}
