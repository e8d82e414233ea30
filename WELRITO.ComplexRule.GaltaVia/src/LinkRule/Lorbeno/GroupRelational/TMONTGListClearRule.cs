/*
 * Keeps the NTG list rows of each group table in step with that group's NTG-list selector
 * parameter. The group tables come from the 2D table of the initiative block with Index 10. On
 * initialization, any group whose selector is _noneValue or "4294967295" has its rows cleared and
 * adding and deleting disabled. A newly added group table also starts with adding and deleting
 * disabled. When a selector changes to _noneValue, the user is asked to confirm before
 * DeleteATGList runs and the rows are cleared; a change to any other value turns adding and
 * deleting back on. The method returns passivityBlockDatas when it handles the arguments and null
 * otherwise, including when the user cancels.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DotNet.Language;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using CommonBase.BaseDefine;
using WELRITO.Controls;

namespace WELRITO.ComplexRule.LinkRule.Lorbeno.GroupRelational
{
    public class TMONTGListClearRule : LinkRule.Lorbeno.TMONTGListRule
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.LorbenoGroupRelational;
        }
        public override int GetLinkType()
        {
            return 4267;
        }

        // 被动页签被动区块关联规则
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Missing or empty inputs make the method return null.
            if (null == initiativeParamBases || (null == passivityBlockDatas) || (null == relation) || (!initiativeParamBases.Any()) || (!passivityBlockDatas.Any()))
            {
                return null;
            }
          
            //获取正确模板信息
            if (null == template) //模板为null 返回
            {
                return null;
            }
            // The same Index 10 initiative entry supplies both the selector's parameter id and the
            // group block id.
            int ntgListPbID = relation.InitiativeParamCollection.FirstOrDefault(x => 10 == x.Index).ParamId;
            if(null == args) //区块初始化和自定义区块初始化为null  NTGList区块置空
            {
                var torurusTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault( e => e.Index == 10).BlockId, template).Table2D.TableParams;
                foreach (TableParam torurus in torurusTable) //循环扭面组列表
                {
                    // Each group table carries its own selector in AttachedData, so the lookup is
                    // repeated for each table.
                    ParamBase ntgListPb = torurus.AttachedData.FirstOrDefault(p => p.Id.Equals(ntgListPbID));
                    // _noneValue.ToString() is "-1". Either this value or the other literal counts
                    // as having no NTG list.
                    if (ntgListPb.Value == _noneValue.ToString() || ntgListPb.Value == "4294967295")
                    {
                        torurus.RowParams.Clear();
                        UpdateListStatus(torurus);
                    }
                }
            }
            else if(args is AddTableArgs) //添加扭面组
            {
                AddTableArgs addViewArgs = args as AddTableArgs;
                if (addViewArgs.GetBlockId() ==  relation.InitiativeParamCollection.FirstOrDefault(x => 10 == x.Index).BlockId)//扭面组区块
                {
                    // The new table gets the default false flags from UpdateListStatus whatever
                    // its selector value is.
                    UpdateListStatus(addViewArgs.AddTable);
                }
            }
            else if (args is ValueChangedArgs)
            {
                // 参数值发生改变(扭面类型改变前提供删除行功能)
                ValueChangedArgs values = args as ValueChangedArgs;
                var pb = values.CurrentParamBase as ParamBase;
                int id = pb.Id;
                string oldValue = values.ChangedValue;
                string newValue = pb.Value;
                // An unchanged value or a different parameter returns null.
                if (id == ntgListPbID && oldValue != newValue)
                {
                    bool statusFlag = false;
                    bool isClearNTGList = false;
                    // Only a change to "-1" asks for confirmation. If the user cancels, the method
                    // returns null and leaves rows and flags untouched.
                    if (newValue == _noneValue.ToString())
                    {
                        // The answer is read from mea.IsCancel after OnMessageHandler returns. The
                        // message text comes from the "ClearNTGList" language key.
                        MessageEventArgs mea = new MessageEventArgs(string.Format(LanguagePackage.FindKey("ClearNTGList")), MessageTypeEnum.Question);
                        OnMessageHandler(mea);
                        if (mea.IsCancel == false)
                        {
                            isClearNTGList = true;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        // Any other new value re-enables adding and deleting without touching
                        // existing rows.
                        statusFlag = true;
                    }
                    var torurusTable = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 10).BlockId, template).Table2D.TableParams;
                    foreach (TableParam torurus in torurusTable) //循环扭面组列表
                    {
                        ParamBase ntgListPb = torurus.AttachedData.FirstOrDefault(p => p.Id.Equals(ntgListPbID));
                        // Only the group whose selector is the changed parameter is handled, and
                        // the loop stops there. Other groups with the same value keep their rows
                        // and flags.
                        if (ReferenceEquals(ntgListPb, pb))
                        {
                            if (isClearNTGList)
                            {
                                // DeleteATGList receives the table while its rows are still in
                                // place; the rows are cleared only after it returns.
                                DeleteATGList(relation, template, args, true, torurus);
                                torurus.RowParams.Clear(); //清空NTGLIST的行
                            }
                            // After a confirmed clear, statusFlag is still false, so the emptied
                            // list is locked against adding and deleting.
                            UpdateListStatus(torurus, statusFlag);
                            break;
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
            return passivityBlockDatas;
        }

        /// <summary>
        /// Sets CanAdd, CanCustomAdd and CanDelete together. The default of false locks all three,
        /// and other table permissions are left as they are.
        /// </summary>
        private void UpdateListStatus(TableParam table, bool statusflag = false)
        {
            table.CanAdd = statusflag;
            table.CanCustomAdd = statusflag;
            table.CanDelete = statusflag;
        }
        // 无NTGList的值
        private readonly int _noneValue = -1;

    }
}
