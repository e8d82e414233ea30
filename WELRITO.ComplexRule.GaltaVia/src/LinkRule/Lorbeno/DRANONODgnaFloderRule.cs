/*
 * Wires the DGNA folder controls to their default-group values for rule 4020. When args is null
 * (data load), it makes sure the folder block has a page and locks the page structure. When the
 * selected-folder-index value changes, or rows are deleted from a folder page, the two private
 * handlers reset any default group that no longer fits and rebuild dropdown ranges through
 * DgnaFloderHelper. Each handler returns the parameter it touched, and AppliedPassivityParamRule
 * collects these into its result. On deletes the pre-group handler runs first, then the folder
 * default-group handler, on the same args.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.ComplexRule;
using WELRITO.ComplexRule.LinkRule.Common;

using DotNet.Language;
using DotNet.Utility;

using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno
{
    /// <summary>
    /// Rule 4020 for the LORBENO product. It ties the selected DGNA folder, and row deletions in a
    /// folder's pre-group page, to that folder's default-group value and dropdown range.
    /// </summary>
    public class DRANONODgnaFloderRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.LORBENO;
        }

        public override int GetLinkType()
        {
            return 4020;
        }


        /**
        * 联动关系:1:2.1
        * 1:选择的DGNA文件夹发生变化时,2.1:Page列表默认组下拉框就应做相应变化
        */
        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases,
            ComplexLink relation,
            BaseSourceArgs args,
            TemplateBase template = null)
        {
            // Nothing is linked unless both sides of the relation hold parameters; null here
            // matches the null returned when no parameter changes.
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityParamBases.Any())
            {
                return null;
            }

            List<ParamBase> results = new List<ParamBase>();

            // A null args is the data-load pass. This branch adds nothing to results, so after
            // setting up the folder table the method falls through to the empty-list check and
            // returns null.
            if (args == null)
            {//数据加载
                // The relation must contain an initiative parameter with Index 0; its BlockId
                // picks the folder block out of the template.
                BlockData floderBlock = BlockDataFactory.Instance.FindBlockData(
                                            relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId,
                                            template,
                                            false);
                // A template with no folder pages gets one named "DG Folder 1", and its pre-group
                // dropdown range is filled at once, so the page has a usable range before any
                // edit.
                if (!floderBlock.Table2D.TableParams.Any())
                {//如果没有CP数据,填充默认数据
                    TableParam defaultTable = floderBlock.Table2D.AddPage(true);
                    defaultTable.Name = "DG Folder 1";

                    DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, defaultTable);
                }

                //绑定数据后设置属性
                Table2dParam table2d = floderBlock.Table2D;
                // Contents stay editable, but pages cannot be moved, added or deleted, so the set
                // of folder pages after load is the set the template started with.
                table2d.IsAllowEdit = true;
                table2d.CanMove = false;
                table2d.CanAddPage = false;
                table2d.CanDeletePage = false;
            }
            else if (args is ValueChangedArgs)
            {
                // Only a change to the selected-folder-index parameter drives this rule; any other
                // value change ends here without touching a parameter.
                if (!((args as ValueChangedArgs).CurrentParamBase.Id.Equals(DgnaFloderHelper.SelectedFolderIndexParamId)))
                {
                    return null;
                }

                ParamBase resultParam =  HandleDefaultGroupParamLink(args, template);
                if (resultParam != null)
                {
                    results.Add(resultParam);
                }
            }
            else if (args is BatchDeleteRowArgs)
            {
                // The pre-group handler works on whatever page the rows were deleted from. The
                // default-group handler below acts only when that page is the selected folder's
                // page. So one delete can yield zero, one or two parameters.
                ParamBase resultParam =  HandlePreDefaultGroupParamLink(args, template);
                if (resultParam != null)
                {
                    results.Add(resultParam);
                }
                ParamBase defaultGroupResult = HandleDefaultGroupParamLink(args, template);
                if (defaultGroupResult != null)
                {
                    results.Add(defaultGroupResult);
                }
            }
            else if (args is DeleteRowArgs)
            {
                // Same flow as the batch branch, but the handlers compare a single DeletedIndex
                // instead of a set of indexes.
                ParamBase resultParam =  HandlePreDefaultGroupParamLink(args, template);
                if (resultParam != null)
                {
                    results.Add(resultParam);
                }
                ParamBase defaultGroupResult = HandleDefaultGroupParamLink(args, template);
                if (defaultGroupResult != null)
                {
                    results.Add(defaultGroupResult);
                }
            }

            // An empty list is turned into null, so "no change" looks the same to callers as the
            // early exits above.
            if (!results.Any())
            {
                return null;
            }

            return results;
        }
        #region 默认组逻辑处理
        /// <summary>
        /// 选定的DGNA文件夹变化或其组成员删除时,默认组及其下拉范围联动
        /// </summary>
        /// <param name="args">联动参数</param>
        /// <param name="template">模板数据</param>
        /// <returns>默认组参数</returns>
        private ParamBase HandleDefaultGroupParamLink(BaseSourceArgs args, TemplateBase template )
        {
            if (args == null)
            {
                return null;
            }
            if (!(args is ValueChangedArgs || args is DeleteRowArgs || args is BatchDeleteRowArgs))
            {
                return null;
            }
            // The selected folder is read from the template itself, not from args. So this works
            // for value changes and deletes alike.
            ParamBase folderIndexParam = DgnaFloderHelper.GetParamByParamId(template, DgnaFloderHelper.SelectedFolderIndexParamId);

            int floderIndex = DgnaFloderHelper.NoneIndexValue;
            // A non-numeric folder index, or one below StartFolderIndex, means no folder is
            // selected, and the default group is left alone.
            if (!int.TryParse(folderIndexParam.Value, out floderIndex))
            {
                return null;
            }

            if (floderIndex < DgnaFloderHelper.StartFolderIndex)
            {                
                return null;
            }

            //找到选定的DGNA FLODER--组ID
            Table2dParam table2d = TemplateHelper.Instance.GetTable2d(template, DgnaFloderHelper.DgnaFloderBlockId);

            ParamBase defaultGroupParam = DgnaFloderHelper.GetParamByParamId(template, DgnaFloderHelper.DefaultGroupParamId);

            int defaultGroupIdValue = DgnaFloderHelper.NoneIndexValue;
            // The current default group must parse as an integer; otherwise nothing is reset and
            // no range is rebuilt.
            if (!int.TryParse(defaultGroupParam.Value, out defaultGroupIdValue))
            {
                return null;
            }

            // The selected folder's page is the one whose ParamId is TMODGNAGroupID and whose
            // Value parses to floderIndex. For example, index 2 matches the page with Value "2".
            // int.Parse throws on a non-numeric page Value. If no page matches, the result is
            // null.
            TableParam selectedFprderTable = table2d.TableParams
                                                    .FirstOrDefault(table => table.ParamId == DgnaFloderHelper.TMODGNAGroupID &&
                                                                             int.Parse(table.Value) == floderIndex);

            if (args is ValueChangedArgs)
            {
                if (!(args as ValueChangedArgs).CurrentParamBase.Id.Equals(DgnaFloderHelper.SelectedFolderIndexParamId))
                {
                    return null;
                }

                // Switching folders always clears the default group to NoneIndexValue, whatever
                // its old value, and the range is then rebuilt for the newly selected page.
                defaultGroupParam.Value = DgnaFloderHelper.NoneIndexValue.ToString();                
            }
            else if (args is BatchDeleteRowArgs)
            {
                var batchDeleteRowArgs = args as BatchDeleteRowArgs;
                // Deletions in any page other than the selected folder's page do not affect the
                // folder default group.
                if (!(batchDeleteRowArgs.CurrentTable).Equals(selectedFprderTable))
                {
                    return null;
                }

                // When the default is already none, the parameter is returned without the range
                // rebuild at the end of the method.
                if (defaultGroupIdValue.Equals(DgnaFloderHelper.NoneIndexValue))
                {
                    return defaultGroupParam;
                }

                // Example: with default group 3, deleting rows {1, 3} resets it to NoneIndexValue.
                // Deleting rows {1, 2} leaves 3 in place, and only the range is rebuilt.
                if (batchDeleteRowArgs.DeletedIndexs.Contains(defaultGroupIdValue))
                {
                    defaultGroupParam.Value = DgnaFloderHelper.NoneIndexValue.ToString();
                }
            }
            else if (args is DeleteRowArgs)
            {
                var deleteRowArgs = args as DeleteRowArgs;
                if (!(deleteRowArgs.CurrentTable).Equals(selectedFprderTable))
                {
                    return null;
                }

                if (defaultGroupIdValue.Equals(DgnaFloderHelper.NoneIndexValue))
                {
                    return defaultGroupParam;
                }

                // Single-row delete: the default is cleared only when the removed row index equals
                // it exactly.
                if (deleteRowArgs.DeletedIndex == defaultGroupIdValue)
                {
                    defaultGroupParam.Value = DgnaFloderHelper.NoneIndexValue.ToString();
                }
            }

            // The range is rebuilt from the selected page after any reset, so the dropdown and the
            // value are adjusted in the same call.
            DgnaFloderHelper.Instance.UpdateDefaultGroupParamRange(template, selectedFprderTable);
            return defaultGroupParam;
        }
        /// <summary>
        /// 前组列表中行删除时,前组的默认组也需要进行相应的改变
        /// </summary>
        /// <param name="args">Fire参数</param>
        /// <param name="template">模板数据</param>
        /// <returns>前组默认组参数</returns>
        private ParamBase HandlePreDefaultGroupParamLink(BaseSourceArgs args, TemplateBase template)
        {
            if (args == null)
            {
                return null;
            }
            if (!(args is DeleteRowArgs || args is BatchDeleteRowArgs))
            {
                return null;
            }

            TableParam currentTable = null;
            ParamBase preDefaultGroupParam = null;
            if (args is BatchDeleteRowArgs)
            {
                var batchDeleteRowArgs = args as BatchDeleteRowArgs;
                // The pre-default parameter lives in the attached data of the page the rows came
                // from. That page must carry it, or reading DefaultValue below fails.
                preDefaultGroupParam =  (args as BatchDeleteRowArgs).CurrentTable.AttachedData
                                                                    .FirstOrDefault(p => p.Id == DgnaFloderHelper.PreDefaultGroupParamId);

                string defaultValue = preDefaultGroupParam.DefaultValue;
                // DefaultValue must parse, or int.Parse throws. The current Value then replaces it
                // when Value parses; if Value does not parse, TryParse sets defaultGroupId to 0.
                int defaultGroupId = int.Parse(defaultValue);
                int.TryParse(preDefaultGroupParam.Value, out defaultGroupId);

                // A pre-default group that points at a deleted row falls back to the parameter's
                // own DefaultValue, not to NoneIndexValue as the folder default does.
                if (batchDeleteRowArgs.DeletedIndexs.Contains(defaultGroupId))
                {
                    preDefaultGroupParam.Value = defaultValue;
                }

                currentTable = batchDeleteRowArgs.CurrentTable;
            }
            else if (args is DeleteRowArgs)
            {
                var deleteRowArgs = args as DeleteRowArgs;
                preDefaultGroupParam = (args as DeleteRowArgs).CurrentTable.AttachedData
                                                                    .FirstOrDefault(p => p.Id == DgnaFloderHelper.PreDefaultGroupParamId);
                string defaultValue = preDefaultGroupParam.DefaultValue;
                int defaultGroupId = int.Parse(defaultValue);
                int.TryParse(preDefaultGroupParam.Value, out defaultGroupId);

                if (deleteRowArgs.DeletedIndex == defaultGroupId)
                {
                    preDefaultGroupParam.Value = defaultValue;
                }

                currentTable = deleteRowArgs.CurrentTable;
            }

            // The page's range is rebuilt whether or not its value was reset, so the removed rows
            // leave the dropdown in either case.
            DgnaFloderHelper.Instance.UpdatePreDefaultGroupParamRange(template, currentTable);
            return preDefaultGroupParam;
        }
        #endregion
    }
}
