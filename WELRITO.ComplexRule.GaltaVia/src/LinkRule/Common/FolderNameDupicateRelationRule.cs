/*
 * Rejects a table name that already exists in another block linked by the same relation. The rule
 * only works when args is a ValueChangedArgs. The changed parameter's new value is compared with
 * the table names of every other initiative block, each resolved through BlockDataFactory against
 * the template. At the first match, an error is sent through the caller-supplied rulebase's
 * MessageHandler. HasExistName does the lookup, and ResetTableName restores PrevName on the
 * matching table in the changed parameter's own block. The class does not derive from
 * ComlpexRuleBase, so the caller must pass rulebase.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using DotNet.Language;
using WELRITO.DataManager;


namespace WELRITO.ComplexRule.LinkRule.Common
{
    /// <summary>
    /// 检测是否有重复的Table名称
    /// </summary>
    public class FolderNameDupicateRelationRule
    {
        /// <summary>
        /// 判断是否有重复的名称
        /// </summary>
        /// <param name="blockdata"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool HasExistName(BlockData blockdata,string name)
        {
            // A block without Table2D has no names to clash with. The names are compared with
            // string ==, which is exact and case-sensitive.
            if (blockdata.Table2D == null)
            {
                return false;
            }
            foreach (var tb in blockdata.Table2D.TableParams)
            {
                if (tb.Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 数据块数据重置table名称
        /// </summary>
        /// <param name="bd"></param>
        /// <param name="aftername"></param>
        private void ResetTableName(BlockData bd, string aftername)
        {
            // Only the first table whose Name equals the rejected name is reverted, and it takes
            // back its PrevName.
            if (bd != null && bd.Table2D.TableParams.Any())
            {
                var tb = bd.Table2D.TableParams.FirstOrDefault(tab => tab.Name == aftername);
                if (tb != null)
                {
                    tb.Name = tb.PrevName;
                }
            }
        }

        public ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template, ComlpexRuleBase rulebase)
        {
            // The template is required because every block is resolved against it.
            if ((initiativeParamBases == null) || (!initiativeParamBases.Any()) ||
                (passivityParamBases == null) || (!passivityParamBases.Any()) ||
                (relation == null) || (template == null))
            {
                return null;
            }
            
            // Null args or any other args type skip the check and return the passive collection
            // unchanged.
            if (args != null && args is ValueChangedArgs)
            {
                var cargs = args as ValueChangedArgs;
                // The block of the initiative entry whose ParamId equals the changed parameter's
                // Id is the one reverted. If no entry matches, curblock stays null and
                // ResetTableName does nothing.
                var curconfig = relation.InitiativeParamCollection.FirstOrDefault(p=>p.ParamId==cargs.CurrentParamBase.Id);
                BlockData curblock=null;
                if (curconfig != null)
                {
                    curblock = BlockDataFactory.Instance.FindBlockData(curconfig.BlockId, template, false);
                }

                foreach (var initiativeconfig in relation.InitiativeParamCollection)
                {
                    // The entry for the changed parameter itself is skipped, so its block is not
                    // searched through that entry.
                    if (initiativeconfig.ParamId != cargs.CurrentParamBase.Id)
                    {
                        var initiativeblock = BlockDataFactory.Instance.FindBlockData(initiativeconfig.BlockId, template, false);
                        if (initiativeblock != null)
                        {
                            if (HasExistName(initiativeblock, cargs.CurrentParamBase.Value))
                            {
                                // The localized "TabParamNameExist" text is formatted with the
                                // rejected name as its argument.
                                string datastr = string.Format(LanguagePackage.FindKey("TabParamNameExist"),cargs.CurrentParamBase.Value);
                                if (rulebase.MessageHandler != null)
                                {

                                    rulebase.MessageHandler(new MessageEventArgs(datastr, MessageTypeEnum.Error));
                                }

                                // The revert follows the message, and the method returns null at
                                // once. Blocks after the first duplicate are therefore not
                                // checked.
                                ResetTableName(curblock, cargs.CurrentParamBase.Value);
                                
                                return null;
                            }
                        }
                        else
                        {
                            // If any other initiative block cannot be found, the rule returns null
                            // without checking the remaining entries.
                            return null;
                        }
                    }
                }
            }
           
            // This is reached when no duplicate was found or args was not a value change.
            return passivityParamBases;
        }
    }
}
