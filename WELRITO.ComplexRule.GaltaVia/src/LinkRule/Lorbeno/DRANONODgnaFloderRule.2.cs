/*
 * Keeps a DRANONO DGNA folder table and its default and pre-default group parameters in step,
 * under link type 4020. AppliedPassivityParamRule branches on the event type. A null event means
 * loading: the table gets a first page if it has none, and its page structure is locked. A change
 * to the selected-folder parameter runs HandleDefaultGroupParamLink. Single and batch row
 * deletions run both HandleDefaultGroupParamLink and HandlePreDefaultGroupParamLink. The helpers
 * reset any group number that pointed at a removed row and refresh ranges through
 * DgnaFloderHelper. Their results are gathered into one list for the caller.
 */
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using G2CPS.DBService;
using WELRITO.Special;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno
{
    /// <summary>
    /// 主呼文件夹编号与DGNA预置组号码（编号1）
    /// </summary>    
    public class DRANONODgnaFloderRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DRANONO;
        }

        public override int GetLinkType()
        {
            return 4020;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                                                                            ICollection<ParamBase> passivityParamBases,
                                                                            ComplexLink relation,
                                                                            BaseSourceArgs args,
                                                                            TemplateBase template = null)
        {
            // Unlike other rules, a null args is allowed here, because it marks the load pass
            // rather than invalid input.
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityParamBases.Any())
            {
                return null;
            }

            // Holds at most two parameters: the default group from the first helper and the
            // pre-default group from the second.
            var allNeedLinkIndexParams = new List<ParamBase>();

            //加载的时候需要重置Dgna文件夹组号码
            if (args == null)
            {
                // The block is located by the block id of source entry 0.
                var dgnaFolderBlock = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false);

                // An empty table gets one page named "DG Folder 1", and that page's pre-default
                // range is filled at once so it starts usable.
                if (dgnaFolderBlock.Table2D.TableParams.Any() == false)
                {
                    var newTableParam = dgnaFolderBlock.Table2D.AddPage(true);
                    newTableParam.Name = "DG Folder 1";

                    DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, newTableParam);
                }

                // After loading, cells stay editable, but pages cannot be moved, added or deleted
                // through the table.
                var dgnaFolder = dgnaFolderBlock.Table2D;
                dgnaFolder.IsAllowEdit = true;
                dgnaFolder.CanMove = false;

                dgnaFolder.CanAddPage = false;
                dgnaFolder.CanDeletePage = false;
            }
            else if (args is ValueChangedArgs)
            {
                var sourceArgs = args as ValueChangedArgs;

                // Value changes on any other parameter add nothing, so the method ends with null.
                if (sourceArgs.CurrentParamBase.Id.Equals(DgnaFloderHelper.SelectedFolderIndexParamId))
                {
                    var newParam1 = this.HandleDefaultGroupParamLink(args, template);

                    if (newParam1 != null)
                    {
                        allNeedLinkIndexParams.Add(newParam1);
                    }
                }
            }
            else if (args is BatchDeleteRowArgs)
            {
                // The default group is handled before the pre-default group, and the list keeps
                // that order.
                var newParam1 = this.HandleDefaultGroupParamLink(args, template);

                if (newParam1 != null)
                {
                    allNeedLinkIndexParams.Add(newParam1);
                }

                var newParam2 = this.HandlePreDefaultGroupParamLink(args, template);

                if (newParam2 != null)
                {
                    allNeedLinkIndexParams.Add(newParam2);
                }
            }
            else if (args is DeleteRowArgs)
            {
                var newParam1 = this.HandleDefaultGroupParamLink(args, template);

                if (newParam1 != null)
                {
                    allNeedLinkIndexParams.Add(newParam1);
                }

                var newParam2 = this.HandlePreDefaultGroupParamLink(args, template);

                if (newParam2 != null)
                {
                    allNeedLinkIndexParams.Add(newParam2);
                }
            }

            // An empty list is turned into null, so callers see "no change" the same way as on
            // invalid input.
            if (!allNeedLinkIndexParams.Any())
            {
                return null;
            }

            return allNeedLinkIndexParams;
        }

        /// <summary>
        /// Handles the template-wide default group parameter, whose value indexes rows of the
        /// folder page selected by the selected-folder parameter. It returns null without changes
        /// when the selection cannot be parsed, is below StartFolderIndex, or the event belongs to
        /// another table.
        /// </summary>
        private ParamBase HandleDefaultGroupParamLink(BaseSourceArgs args, TemplateBase template)
        {
            if (args == null)
            {
                return null;
            }

            if (!(args is ValueChangedArgs) && !(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs))
            {
                return null;
            }

            var selectedIndexParam = DgnaFloderHelper.GetParamByParamId(template, DgnaFloderHelper.SelectedFolderIndexParamId);

            var selectedFloderIndex = DgnaFloderHelper.NoneIndexValue;

            // The initial NoneIndexValue is only a placeholder; TryParse always overwrites it.
            if (!int.TryParse(selectedIndexParam.Value, out selectedFloderIndex))
            {
                return null;
            }

            if (selectedFloderIndex < DgnaFloderHelper.StartFolderIndex)
            {
                return null;
            }

            var dgnaGroupTable = TemplateHelper.Instance.GetTable2d(template, DgnaFloderHelper.DgnaFloderBlockId);

            var defaultGroupParam = DgnaFloderHelper.GetParamByParamId(template, DgnaFloderHelper.DefaultGroupParamId);

            var defaultGroupIndex = DgnaFloderHelper.NoneIndexValue;

            // A non-numeric default group value stops the link before any reset or range update.
            if (!int.TryParse(defaultGroupParam.Value, out defaultGroupIndex))
            {
                return null;
            }

            // The page to update is the first one under the TMODGNAGroupID parameter whose own
            // value equals the selected folder index; each candidate's value goes through
            // int.Parse.
            var needUpdateTable = dgnaGroupTable.TableParams.FirstOrDefault(
                                                                            table =>
                                                                            table.ParamId == DgnaFloderHelper.TMODGNAGroupID &&
                                                                            int.Parse(table.Value) == selectedFloderIndex);

            // A folder switch always clears the default group, because its old row number referred
            // to the previous folder.
            if (args is ValueChangedArgs)
            {
                var sourceArgs = args as ValueChangedArgs;

                if (!sourceArgs.CurrentParamBase.Id.Equals(DgnaFloderHelper.SelectedFolderIndexParamId))
                {
                    return null;
                }

                //将预置组号码设置为默认值
                defaultGroupParam.Value = DgnaFloderHelper.NoneIndexValue.ToString();
            }
            else if (args is BatchDeleteRowArgs)
            {
                var batchargs = args as BatchDeleteRowArgs;

                // Deleting rows in a page other than the selected folder leaves the default group
                // alone.
                if (!batchargs.CurrentTable.Equals(needUpdateTable))
                {
                    return null;
                }

                // An already-cleared default group is returned as is, without refreshing the
                // range.
                if (defaultGroupIndex.Equals(DgnaFloderHelper.NoneIndexValue))
                {
                    return defaultGroupParam;
                }

                //如果被删除的包含当前的预置组号码，则置defaultGroupParam为默认值
                if (batchargs.DeletedIndexs.Contains(defaultGroupIndex))
                {
                    defaultGroupParam.Value = DgnaFloderHelper.NoneIndexValue.ToString();
                }
            }
            else if (args is DeleteRowArgs)
            {
                var deleteargs = args as DeleteRowArgs;

                if (!deleteargs.CurrentTable.Equals(needUpdateTable))
                {
                    return null;
                }

                if (defaultGroupIndex.Equals(DgnaFloderHelper.NoneIndexValue))
                {
                    return defaultGroupParam;
                }

                // This is the single-row form of the batch check above: only an exact match with
                // DeletedIndex clears the value.
                if (deleteargs.DeletedIndex == defaultGroupIndex)
                {
                    //如果被删除的包含当前的预置组号码，则置defaultGroupParam为默认值
                    defaultGroupParam.Value = DgnaFloderHelper.NoneIndexValue.ToString();
                }
            }

            // The range is rebuilt from the selected folder page after any reset, so the parameter
            // only offers rows that still exist.
            DgnaFloderHelper.Instance.UpdateDefaultGroupParamRange(template, needUpdateTable);

            return defaultGroupParam;
        }

        /// <summary>
        /// Handles the pre-default group parameter stored on the page where rows were deleted,
        /// rather than on the selected folder page. It runs only for single or batch deletions.
        /// </summary>
        private ParamBase HandlePreDefaultGroupParamLink(BaseSourceArgs args, TemplateBase template)
        {
            if (args == null)
            {
                return null;
            }

            if (!(args is DeleteRowArgs) && !(args is BatchDeleteRowArgs))
            {
                return null;
            }

            TableParam needUpdateTable = null;
            ParamBase preDefaultGroupParam = null;

            if (args is BatchDeleteRowArgs)
            {
                var sourceArgs = args as BatchDeleteRowArgs;

                preDefaultGroupParam = sourceArgs.CurrentTable.AttachedData.FirstOrDefault(p => p.Id == DgnaFloderHelper.PreDefaultGroupParamId);

                var defaultValue = preDefaultGroupParam.DefaultValue;

                // DefaultValue is parsed first as the starting number; if Value is non-numeric,
                // TryParse then sets preDefaultValue to 0.
                var preDefaultValue = int.Parse(defaultValue);

                int.TryParse(preDefaultGroupParam.Value, out preDefaultValue);

                // For example, with Value "2" and deleted rows {2,5}, the parameter returns to its
                // DefaultValue string; with {4,5} it stays "2".
                if (sourceArgs.DeletedIndexs.Contains(preDefaultValue))
                {
                    preDefaultGroupParam.Value = defaultValue;
                }

                needUpdateTable = sourceArgs.CurrentTable;
            }
            else if (args is DeleteRowArgs)
            {
                var sourceArgs = args as DeleteRowArgs;

                preDefaultGroupParam = sourceArgs.CurrentTable.AttachedData.FirstOrDefault(p => p.Id == DgnaFloderHelper.PreDefaultGroupParamId);

                var defaultValue = preDefaultGroupParam.DefaultValue;

                var preDefaultValue = int.Parse(defaultValue);

                int.TryParse(preDefaultGroupParam.Value, out preDefaultValue);

                if (sourceArgs.DeletedIndex == preDefaultValue)
                {
                    preDefaultGroupParam.Value = defaultValue;
                }

                needUpdateTable = sourceArgs.CurrentTable;
            }

            //更新上一次默认组号码涉及的范围
            DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, needUpdateTable);

            // The parameter is returned even when unchanged, so every deletion reports it to the
            // caller.
            return preDefaultGroupParam;
        }
    }
}
