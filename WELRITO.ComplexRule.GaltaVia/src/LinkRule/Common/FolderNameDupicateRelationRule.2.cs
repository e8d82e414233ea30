/*
 * Rejects a table name that is already used in another block linked by the same relation. When a
 * value change renames a table, every other initiative block's 2D table names are compared with
 * the new name. On a match a warning is sent through the caller rule's MessageHandler and the
 * renamed table in the current block gets its PrevName back. This class does not derive from
 * ComlpexRuleBase; a rule passes itself in so the warning reaches that rule's handler.
 */
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;
using KeyValueCategaryProject;
using DataElementCategaryProject;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using G2CPS.Common;
using CommonBase.BaseDefine;
namespace WELRITO.ComplexRule.LinkRule.Common
{
    public  class FolderNameDupicateRelationRule
    {

        /// <summary>
        /// Compares names exactly; a block with no Table2D never reports a match.
        /// </summary>
        private bool HasExistName(BlockData blockdata, string name)
        {
            if (blockdata.Table2D == null)
            {
                return false;
            }
            foreach (var item in blockdata.Table2D.TableParams)
            {
                if (item.Name == name)
                { 
                    return true; 
                }
            }
            return false;
        }

        public ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template,ComlpexRuleBase rulebase)
        {
            if (initiativeParamBases == null ||
                !initiativeParamBases.Any() ||
                passivityParamBases == null ||
                !passivityParamBases.Any() ||
                relation == null ||
                template == null)
            {
                return null;
            }
          
            // Only value changes are checked; any other args, or null args, return the passive
            // list untouched.
            if (args != null && args is ValueChangedArgs)
            {
                var e = args as ValueChangedArgs;

                // The changed parameter is matched to its relation entry by id, and that entry's
                // block is the one whose name gets reverted.
                var nameRelation = relation.InitiativeParamCollection.FirstOrDefault(p => p.ParamId == e.CurrentParamBase.Id);

               
                BlockData currentBlockData = null;

                if (nameRelation != null)
                {
                     currentBlockData = BlockDataFactory.Instance.FindBlockData(nameRelation.BlockId, template);
                }

                foreach (var item in relation.InitiativeParamCollection)
                {
                    // The entry for the changed parameter itself is skipped, so a table is never
                    // compared with its own name.
                    if (item.ParamId != e.CurrentParamBase.Id)
                    {
                        BlockData otherBlockData = BlockDataFactory.Instance.FindBlockData(item.BlockId, template);
                        if (otherBlockData == null)
                        {
                            // A missing block stops the whole check with null, and later blocks
                            // are not examined.
                            return null;
                        }
                        if (HasExistName(otherBlockData,e.CurrentParamBase.Value))
                        {
                            var msg = string.Format(LanguagePackage.FindKey("TabParamNameExist"), e.CurrentParamBase.Value);
                            if (rulebase.MessageHandler != null)
                            {
                                rulebase.MessageHandler(new MessageEventArgs(msg, MessageTypeEnum.Warning));
                            }
                            // Revert the name before returning null, so the duplicate is not kept
                            // in the current block.
                            ResetTableName(currentBlockData, e.CurrentParamBase.Value);
                            return null;
                        }
                    }
                }
            }

           return passivityParamBases;
        }

        /// <summary>
        /// Looks up the table by its new name and restores PrevName; nothing happens when the block
        /// is null, has no tables, or no table has that name.
        /// </summary>
        private void ResetTableName(BlockData bd,string aftername)
        {
            if (bd != null && bd.Table2D.TableParams.Any())
            {
                var tb = bd.Table2D.TableParams.FirstOrDefault(x => x.Name == aftername);
                if(tb!=null)
                {
                    tb.Name = tb.PrevName;
                }
            }
           

        }
    }
}
