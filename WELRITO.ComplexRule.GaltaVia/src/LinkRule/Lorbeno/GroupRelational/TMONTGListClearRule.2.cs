/*
 * Keeps the list tables of a 2D block in step with a list-type parameter, the active parameter at
 * relation index 10. A table counts as "none" when that parameter holds -1. Applying a template
 * (no args) empties and locks every table whose parameter is -1 or 4294967295. Adding a table to
 * that block locks the new table. A change of the parameter either asks before deleting the linked
 * ATG list and clearing the table, when the old value was -1, or else opens the table for edits.
 * The rule needs a template; without one it returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.ComplexRule.LinkRuleBase;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Config;
using WELRITO.ComplexRule.LinkRule.Common;
using WELRITO.ComplexRule.LinkRule.Lorbeno.FrequencyRelational;
using WELRITO.Data;
using DotNet.Language;


namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    /// <summary>
    /// zone logic list(both Reg and Batch zone), such as
    /// 1_1.AGCH_Hopping_List, 1_2.PCH_NC_HSN_List
    /// 1_1.SDCCH_HSN_List
    /// </summary>
    public class TMONTGListClearRule : TMONTGListRule
    {
        /// <summary>
        /// Its text form "-1" is what stored values are compared with.
        /// </summary>
        private readonly int _noneValue = -1;
        public TMONTGListClearRule()
            : base()
        { }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.PDT_DRANONO;
        }

        public override int GetLinkType()
        {
            return 4267;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(
            ICollection<ParamBase> initiativeParamBases,
            ICollection<BlockData> passivityBlockDatas,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty inputs, or a null template, return null and change nothing.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            if (template == null)
            {
                return null;
            }
            // The list-type parameter id is matched against each table's attached data to find
            // which table it governs.
            int ntgListPbID = relation.InitiativeParamCollection.FirstOrDefault(x => 10 == x.Index).ParamId;
            #region args == null，在应用模版时使用
            // Template application: every table in the index 10 block is checked and none is
            // prompted for.
            if (args == null)
            {
                BlockData nbListBlockdata = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 10).BlockId, template, false);
                Table2dParam nbListBlockTable = nbListBlockdata.Table2D;
                foreach (TableParam t in nbListBlockTable.TableParams)
                {
                    List<ParamBase> a = t.AttachedData;
                    ParamBase paramBase = a.FirstOrDefault(p => p.Id.Equals(ntgListPbID));
                    // Rows are cleared and add, custom add and delete are turned off.
                    if (paramBase.Value == _noneValue.ToString() || paramBase.Value == "4294967295") //If it is none, clear list. And lock list
                    {
                        t.RowParams.Clear();
                        UpdateListStatus(t, false);
                    }
                }
            } 
            #endregion
            #region args 是 AddTableArgs，AddTable ，适用于添加subBlock--list
            else if (args is AddTableArgs)
            {
                AddTableArgs addTableArgs = args as AddTableArgs;
                //增加List是NTG的那个，解锁列表
                if (addTableArgs.GetBlockId() == relation.InitiativeParamCollection.FirstOrDefault(x => 10 == x.Index).BlockId)
                {
                    // UpdateListStatus is called with false, so the added table starts with add,
                    // custom add and delete off.
                    UpdateListStatus(addTableArgs.AddTable, false);

                }
            }
            #endregion 
            #region args 是 ValueChangedArgs，ValueChanged 
            else if (args is ValueChangedArgs)
            {
                ValueChangedArgs valueChangeArgs = args as ValueChangedArgs;
                // The parameter still holds its old value here; ChangedValue is the value being
                // set.
                int paramId = valueChangeArgs.CurrentParamBase.Id;
                string newValue = valueChangeArgs.ChangedValue;
                string oldValue = valueChangeArgs.CurrentParamBase.Value;
                // A change to another parameter, or to the same value, returns null and nothing is
                // touched.
                if (paramId == ntgListPbID && newValue != oldValue)
                {
                    bool isUnLock = false;
                    bool isDelete = false;
                    // Leaving "-1" needs the user's consent through a Question message; cancelling
                    // returns null before any table is touched.
                    if (oldValue == _noneValue.ToString()) //If it is none, clear list. And unlock list
                    {
                        string log_str = string.Format(LanguagePackage.FindKey("ClearNTGList"));
                        MessageEventArgs m = new MessageEventArgs(log_str, MessageTypeEnum.Question);
                        OnMessageHandler(m);//The log info is echoed
                        if (!m.IsCancel)
                        {
                            isDelete = true;
                        }
                        else return null;
                    }
                    else //优化存储，把所有生成的列表清掉，仅仅打开锁定按钮。如果后一次的change事件回退到None，则被锁定
                    {
                        // Any other old value only opens the table; its rows are kept.
                        isUnLock = true;
                    }
                    // The tables are searched again to find the one whose attached list-type
                    // parameter matches the changed one.
                    BlockData nbListBlockdata = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 10).BlockId, template, false);
                    Table2dParam nbListBlockTable = nbListBlockdata.Table2D;
                    foreach (TableParam t in nbListBlockTable.TableParams)
                    {
                        // RowParams.Clear(), delete 无关参数的isDelete已经进行串口提示确认
                        List<ParamBase> a = t.AttachedData;
                        ParamBase paramBase = a.FirstOrDefault(p => p.Id.Equals(ntgListPbID));
                        // Only the table holding the changed list-type parameter is handled. The
                        // break stops the search once it has been found.
                        if (paramBase == valueChangeArgs.CurrentParamBase)
                        {
                            if (isDelete)
                            {
                                // The linked ATG list is deleted before the table rows are
                                // cleared.
                                DeleteATGList(relation, template, args, true, t); //delete ATG
                                t.RowParams.Clear();
                            }
                            // After a confirmed delete isUnLock is still false, so that table is
                            // locked; on the other branch it is opened.
                            UpdateListStatus(t, isUnLock);

                            break;

                        }
                    }
                }
                else
                {
                    // Reached when the changed parameter is not the list type or its value did not
                    // change.
                    return null;
                }
            }
            #endregion 
            else
            {
                // Any other kind of args is ignored and yields null.
                return null;
            }
            // Handled cases return the passive blocks unchanged; the changes are made on the
            // tables in the template.
            return passivityBlockDatas;
        }

        /// <summary>
        /// to update the List Status with the status
        /// B.8.3.3.4!	When ListType is none, also GUI table will be locked.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="statusflag"></param>
        private void UpdateListStatus(TableParam table, bool statusflag = false)
        {
            // Add, custom add and delete switch together; batch add and the row flags are left as
            // they are.
            table.CanAdd = statusflag;
            table.CanCustomAdd = statusflag;
            table.CanDelete = statusflag;
        }
    }
}
