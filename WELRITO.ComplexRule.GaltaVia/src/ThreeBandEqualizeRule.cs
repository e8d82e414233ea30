/*
 * Switches which of two nine-param groups in a block is visible, based on the value of the
 * relation's first initiative param on S35 templates. The value "8" shows the standardParamIds
 * group and hides the whisperParamIds group, "9" does the reverse, and any other value leaves
 * visibility as it was. In both cases every param in both groups is enabled, so only visibility
 * differs. The param rule takes the value from the changed param in a ValueChangedArgs, while the
 * block rule runs only with null args and reads the value stored in the block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DotNet.Language;
using WELRITO.Controls;

namespace WELRITO.ComplexRule
{
    public class ThreeBandEqualizeRule : ComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return 20134;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.S35Plus;
        }
        /// <summary>
        /// Returns null when rejected and an empty list otherwise, because the params are updated
        /// in place.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null)
            {
                return null;
            }

            if (!ModelNumberHelper.IsS35(template.ModelNumber))
            {
                return null;
            }

            var valueChangedArgs = args as ValueChangedArgs;

            if (valueChangedArgs == null)
            {
                return null;
            }

            // Entry 0 of the initiative collection identifies the block that holds both groups,
            // and the groups are found in that block rather than in the passed collections.
            int originParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int blockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            BlockData block = BlockDataFactory.Instance.FindBlockData(blockId, template, false);

            // Only membership is used: Contains filters the block's params, so the order of the
            // ids does not matter, and an id missing from the block is simply skipped.
            int[] whisperParamIds = new int[] { 6969,6970,6971,6977,6978,6979,6984,6985,6986 };
            int[] standardParamIds = new int[] { 6927,6928,6935,6929,6933,6934,6940,6941,6942 };

            List<ParamBase> whisperParams = block.Params.Where(x => whisperParamIds.Contains(x.Id)).ToList();
            List<ParamBase> standardParams = block.Params.Where(x => standardParamIds.Contains(x.Id)).ToList();
            // The value comes from the event's own param, and a value other than "8" or "9"
            // changes neither group.
            if (valueChangedArgs.CurrentParamBase.Value == "8")
            {
                if (standardParams != null)
                {
                    standardParams.ForEach(x =>
                    {
                        // Both groups stay enabled, and only Visiable marks the active one.
                        x.Visiable = true;
                        x.Enable = true;
                    });
                }
                if (whisperParams != null)
                {
                    whisperParams.ForEach(x =>
                    {
                        x.Visiable = false;
                        x.Enable = true;
                    });
                }
            }
            else if(valueChangedArgs.CurrentParamBase.Value == "9")
            {
                if (whisperParams != null)
                {
                    whisperParams.ForEach(x =>
                    {
                        x.Visiable = true;
                        x.Enable = true;
                    });
                }
                if (standardParams != null)
                {
                    standardParams.ForEach(x =>
                    {
                        x.Visiable = false;
                        x.Enable = true;
                    });
                }
            }

            return new List<ParamBase>();
        }
        /// <summary>
        /// Runs only when args is null, applying the same switch from the block's stored value
        /// instead of from an event.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }
            if (!ModelNumberHelper.IsS35(template.ModelNumber))
            {
                return null;
            }
            if (args != null)
            {
                return null;
            }
            int originParamId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId;
            int blockId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).BlockId;
            BlockData block = BlockDataFactory.Instance.FindBlockData(blockId, template, false);

            int[] whisperParamIds = new int[] { 6969, 6970, 6971, 6977, 6978, 6979, 6984, 6985, 6986 };
            int[] standardParamIds = new int[] { 6927, 6928, 6935, 6929, 6933, 6934, 6940, 6941, 6942 };

            // Unlike the param rule, the deciding value here is the one stored in the block under
            // entry 0's ParamId.
            ParamBase startParam = block.Params.First(x => x.Id == originParamId);
            List<ParamBase> whisperParams = block.Params.Where(x => whisperParamIds.Contains(x.Id)).ToList();
            List<ParamBase> standardParams = block.Params.Where(x => standardParamIds.Contains(x.Id)).ToList();
            // For example, a stored "8" leaves the standard nine visible and the whisper nine
            // hidden, "9" flips them, and "7" leaves both as they were.
            if (startParam.Value == "8")
            {
                if (standardParams != null)
                {
                    standardParams.ForEach(x =>
                    {
                        x.Visiable = true;
                        x.Enable = true;
                    });
                }
                if (whisperParams != null)
                {
                    whisperParams.ForEach(x =>
                    {
                        x.Visiable = false;
                        x.Enable = true;
                    });
                }
                
            }
            else if(startParam.Value == "9")
            {
                if (whisperParams != null)
                {
                    whisperParams.ForEach(x =>
                    {
                        x.Visiable = true;
                        x.Enable = true;
                    });
                }
                if (standardParams != null)
                {
                    standardParams.ForEach(x =>
                    {
                        x.Visiable = false;
                        x.Enable = true;
                    });
                }
            }

            // Success returns an empty block list, since all changes were made directly on the
            // block's params.
            return new List<BlockData>();
        }
    }
}
