/*
 * Sets which digital-encryption parameters are editable, and resets some of their values, whenever
 * a linked parameter is loaded or changed. CalculateRulePattern and CalculateRowItemRulePattern
 * store a mode in RulePattern, and AppliedPassivityParamRule reads that mode to choose a branch.
 * In Normal mode it greys parameters and then runs SoftwareEncryptRule. In ParamExtended mode it
 * runs ChannelEncryptTypeChanged, and in SelChanged mode it asks for confirmation before switching
 * encryption off. AppliedPassivityBlockRule applies the same on/off logic to every row of a table
 * block. Each parameter is found through its Index slot in the relation's collections, and all
 * values are compared as the strings "0" and "1".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Utility;

namespace WELRITO.ComplexRule
{
    public class DigitalEncryptRule : ComlpexRuleBase
    {
        /// <summary>
        /// Fixed link type code that identifies this rule to the base class.
        /// </summary>
        public override int GetLinkType()
        {
            return 2010;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Digital;
        }

        /// <summary>
        /// RulePattern is the shared state that AppliedPassivityParamRule reads later. Null args
        /// mean Normal mode, and any non-null value-change args mean SelChanged mode.
        /// </summary>
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            RulePattern = (int)RulePatternEnum.Normal;
            if (e != null)
            {
                RulePattern = (int)RulePatternEnum.SelChanged;
            }
        }

        /// <summary>
        /// Row-level counterpart: non-null row args select ParamExtended mode, which sends
        /// AppliedPassivityParamRule to ChannelEncryptTypeChanged.
        /// </summary>
        public override void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
            RulePattern = (int)RulePatternEnum.Normal;
            if (e != null)
            {
                RulePattern = (int)RulePatternEnum.ParamExtended;
            }
        }

        /// <summary>
        /// 根据是否启用数字加密，控制基本加密和基本加密类型是否可编辑
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Each parameter is matched by the ParamId stored at a given Index slot. Initiative
            // slots 0 and 5 are used, and passivity slots 4, 0, 5 and 1; Find yields null when no
            // parameter has that id.
            ParamBase enableDigitalParam = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId);
            ParamBase digitalEncryptParam = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 5).ParamId);
            ParamBase digitalAlgorithmParam = passivityParamBases.ToList().Find(x => x.Id == relation.PassivityParamCollection.Find(e => e.Index == 4).ParamId);
            ParamBase digitalEncryptTypeParam = passivityParamBases.ToList().Find(x => x.Id == relation.PassivityParamCollection.Find(e => e.Index == 0).ParamId);
            ParamBase serviceEncryptionCopyParam = passivityParamBases.ToList().Find(x => x.Id == relation.PassivityParamCollection.Find(e => e.Index == 5).ParamId);
            ParamBase algorithmParam = passivityParamBases.ToList().Find(x => x.Id == relation.PassivityParamCollection.Find(e => e.Index == 1).ParamId);
            // Normal mode: initial state with no triggering change.
            if (RulePattern == (int)RulePatternEnum.Normal)
            {
                // Greying happens only when there are no args. An initiative slot-5 value of "0"
                // disables all five related parameters, while "1" re-enables only the slot-0
                // parameter and leaves the other four as they were.
                if (args == null && enableDigitalParam != null && digitalEncryptParam != null)
                {
                    if (digitalEncryptParam.Value.Equals("0"))
                    {
                        enableDigitalParam.Enable = false;
                        algorithmParam.Enable = false;
                        digitalEncryptTypeParam.Enable = false;
                        serviceEncryptionCopyParam.Enable = false;//置灰业务加密拷贝信道使能参数 整型
                        digitalAlgorithmParam.Enable = false;
                    }
                    else if (digitalEncryptParam.Value.Equals("1"))
                    {
                        enableDigitalParam.Enable = true;
                    }
                }

                // The Normal branch always ends here, so SoftwareEncryptRule's result, which may
                // be null, becomes this method's result.
                return SoftwareEncryptRule(initiativeParamBases, passivityParamBases, relation, args, template);
            }
            else if (RulePattern == (int)RulePatternEnum.ParamExtended)  //参数扩展变化产生的附属规则(行内参数联动规则)
            {
                return ChannelEncryptTypeChanged(initiativeParamBases, passivityParamBases, relation, args, template);
            }
            else if (RulePattern == (int)RulePatternEnum.SelChanged)
            {
                // Kept separately because the slot-4 check further down runs whether or not the
                // confirmation block below ran.
                ValueChangedArgs valuechanged = args as ValueChangedArgs;
                if (args != null && args is ValueChangedArgs && enableDigitalParam != null && digitalEncryptParam != null)
                {
                    ValueChangedArgs vcarg = args as ValueChangedArgs;
                    // The two initiative parameters are added to the passivity collection, so the
                    // returned collection carries them along with the passive ones.
                    passivityParamBases.Add(enableDigitalParam);
                    passivityParamBases.Add(digitalEncryptParam);
                    // The prompt appears only when the changed parameter is the initiative slot-5
                    // parameter and its new value is "0".
                    if (vcarg.CurrentParamBase.Id == digitalEncryptParam.Id)
                    {
                        if (digitalEncryptParam.Value == "0")
                        {
                            MessageEventArgs message = new MessageEventArgs(LanguagePackage.FindKey("CloseDigitalWarning"), MessageTypeEnum.Confirm);
                            OnMessageHandler(message);
                            // Cancel puts the value back to "1". Confirm writes "0" into the
                            // slot-0 parameter, sets algorithmParam's UI value to "0", and
                            // disables the same five parameters as the Normal branch.
                            if (message.IsCancel)
                            {
                                digitalEncryptParam.Value = "1";
                            }
                            else
                            {
                                enableDigitalParam.SetRamValue("0", false);
                                enableDigitalParam.Enable = false;
                                algorithmParam.Enable = false;
                                algorithmParam.SetUIValue("0", false);
                                digitalEncryptTypeParam.Enable = false;
                                serviceEncryptionCopyParam.Enable = false;//置灰业务加密拷贝信道使能参数 整型
                                digitalAlgorithmParam.Enable = false;
                            }
                        }
                        else if (digitalEncryptParam.Value == "1")
                        {
                            // Switching slot 5 back to "1" re-enables only the slot-0 parameter;
                            // the other four stay greyed until another rule enables them.
                            enableDigitalParam.Enable = true;
                        }

                    }
                }
                if (valuechanged != null)
                {
                    // A change to initiative slot 4 reruns the software-encryption rule and
                    // returns its result instead of the passivity collection.
                    if (valuechanged.CurrentParamBase.Id == relation.InitiativeParamCollection.Find(e => e.Index == 4).ParamId)
                    {
                        return SoftwareEncryptRule(initiativeParamBases, passivityParamBases, relation, args, template);
                    }
                }
                
            }
            // Every other case returns the passivity collection, which may include the two
            // initiative parameters added above.
            return passivityParamBases;
        }

        /// <summary>
        /// 数字加密类型的行内参数联动
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // BasicEncryptChanged runs first and BasicEncryptTypeChanged second, so for rows both
            // handle, the Enable flags set by the second win. Both results are discarded and the
            // input collection is returned.
            BasicEncryptChanged(initiativeParamBases, passivityBlockDatas, relation, args, template);
            BasicEncryptTypeChanged(initiativeParamBases, passivityBlockDatas, relation, args, template);
            return passivityBlockDatas;
        }

        /// <summary>
        /// 根据数字加密选择置灰基本加密参数
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private ICollection<BlockData> BasicEncryptChanged(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null for null or empty inputs, before any parameter lookup.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
                return null;

            //數字加密參數
            ParamBase digitalEncryptParam = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId);



            initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 5).ParamId);

            // The prompt appears only when the change targets the slot-0 parameter, its
            // ChangedValue is "1" and its current Value is "0". Cancelling restores "1", raises a
            // property change for UIValue, and returns before any row is touched.
            if (args != null && args is ValueChangedArgs)
            {
                ValueChangedArgs vcarg = args as ValueChangedArgs;
                if (vcarg.CurrentParamBase.Id == digitalEncryptParam.Id && vcarg.ChangedValue == "1" && vcarg.CurrentParamBase.Value == "0")
                {
                    MessageEventArgs message = new MessageEventArgs(LanguagePackage.FindKey("CloseDigitalWarning"), MessageTypeEnum.Confirm);
                    OnMessageHandler(message);
                    if (message.IsCancel)
                    {
                        if (vcarg.CurrentParamBase.Id == digitalEncryptParam.Id)
                        {
                            digitalEncryptParam.Value = "1";
                            digitalEncryptParam.RaisePropertyChanged("UIValue");
                            return null;
                        }
                        return null;
                    }
                }
            }

            // Only the first block's table rows are processed; a missing table or an empty row
            // list ends the method with null.
            BlockData passivityBlockData = passivityBlockDatas.FirstOrDefault();

            if (passivityBlockData == null || passivityBlockData.Table == null || passivityBlockData.Table.RowParams == null || passivityBlockData.Table.RowParams.Count <= 0)
                return null;

            // ToList builds a new list, so adding the DataTemplate does not change RowParams. The
            // template row receives the same settings as the existing rows.
            List<RowItemParam> rowItems = passivityBlockData.Table.RowParams.ToList();
            rowItems.Add(passivityBlockData.Table.DataTemplate);

            // Each row holds its own instances of the five block parameters, found by
            // passivity-block slots 0 to 4.
            rowItems.ForEach(row =>
                {
                    ParamBase digitalEncryptEnblae = row.GetParamByParamId(relation.PassivityBlockCollection.Find(e => e.Index == 0).ParamId);//数字加密使能

                    ParamBase basicEncryptTypeParam = row.GetParamByParamId(relation.PassivityBlockCollection.Find(e => e.Index == 4).ParamId);//基本加密类型
                    
                    ParamBase basicEncryptParam = row.GetParamByParamId(relation.PassivityBlockCollection.Find(e => e.Index == 1).ParamId);//基本加密
                    
                    ParamBase algorithmChannelCipher = row.GetParamByParamId(relation.PassivityBlockCollection.Find(e => e.Index == 2).ParamId);//算法通道密钥
                    
                    ParamBase algorithmKeyType = row.GetParamByParamId(relation.PassivityBlockCollection.Find(e => e.Index == 3).ParamId);//算法密钥类型
                    
                    
                    // Example: slot 0 is "0", so every row has all five parameters disabled and
                    // four of them reset to "0". Basic encrypt is disabled but keeps its value.
                    if (digitalEncryptParam.Value == "0")
                    {
                            
                        digitalEncryptEnblae.Enable = false;
                        digitalEncryptEnblae.Value = "0";
                        basicEncryptParam.Enable = false;
                        basicEncryptTypeParam.Enable = false;
                        basicEncryptTypeParam.Value = "0";
                        algorithmChannelCipher.Enable = false;
                        algorithmChannelCipher.Value = "0";
                        algorithmKeyType.Enable = false;
                        algorithmKeyType.Value = "0";

                        return;
                    }
                    else
                    {
                        //数字加密使能参数开启
                        digitalEncryptEnblae.Enable = true;

                        //基本加密参数开启
                        basicEncryptParam.Enable = true;

                        //基本加密开启，算法通道密钥、算法密钥参数开启,否则算法通道密钥、算法密钥参数置灰
                        if (basicEncryptParam.Value == "1")
                        {
                            algorithmChannelCipher.Enable = true;
                            algorithmKeyType.Enable = true;
                        }
                        else
                        {
                            algorithmChannelCipher.Enable = false;
                            algorithmKeyType.Enable = false;
                        }

                        //算法通道密钥和算法密钥类型都打开的情况下置灰基本加密类型
                        if (algorithmChannelCipher.Value == "1" && algorithmKeyType.Value == "1")
                        {
                            basicEncryptTypeParam.Enable = false;
                            basicEncryptTypeParam.Value = "0";
                            return;
                        }
                        basicEncryptTypeParam.Enable = true;
                        return;
                    }
                    

                });
            

            // A second block, found by its numeric ID, has its whole table enabled or disabled by
            // the slot-0 value. If that block is missing the method returns null, but the rows
            // have already been updated.
            BlockData blockData = passivityBlockDatas.FirstOrDefault(x=>x.ID == 897);
            if (blockData == null || blockData.Table == null)
                return null;

            if (digitalEncryptParam.Value == "0")
            {
                blockData.Table.Enable = false;
            }
            else
            {
                blockData.Table.Enable = true;
            }

            return passivityBlockDatas;
        }

        /// <summary>
        /// 基本加密类型变化是置灰基本加密
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityBlockDatas"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private ICollection<BlockData> BasicEncryptTypeChanged(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Same guard as BasicEncryptChanged: null or empty inputs end with null.
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
                return null;

            ParamBase digitalEncrypRuleBasicParam = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId);
            //数字加密向导参数开启与否
            if (args != null && args is ValueChangedArgs && ((ValueChangedArgs)args).ChangedValue == digitalEncrypRuleBasicParam.Value)
                return null;

            // Initiative slot 4 holds the digital encryption type that drives the per-row
            // decisions below.
            ParamBase digitalEncryptTypeParam = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 4).ParamId);

            BlockData passivityBlockData = passivityBlockDatas.FirstOrDefault();

            if (digitalEncrypRuleBasicParam == null || digitalEncryptTypeParam == null)
                return null;

            if (passivityBlockData == null || passivityBlockData.Table == null || passivityBlockData.Table.RowParams == null || passivityBlockData.Table.RowParams.Count <= 0)
                return null;
            // When digital encryption is "0", rows keep the disabled state already set by
            // BasicEncryptChanged.
            if (digitalEncrypRuleBasicParam.Value == "0")
                return null;

            // Unlike BasicEncryptChanged, this iterates only the existing rows and not the
            // DataTemplate.
            passivityBlockData.Table.RowParams.ToList().ForEach(row =>
            {
                row.GetParamByParamId(relation.PassivityBlockCollection.Find(e => e.Index == 0).ParamId);//数字加密使能

                ParamBase BasicEncryptType = row.GetParamByParamId(relation.PassivityBlockCollection.Find(e => e.Index == 4).ParamId);//基本加密类型

                ParamBase BasicEncryptEnable = row.GetParamByParamId(relation.PassivityBlockCollection.Find(e => e.Index == 1).ParamId);//基本加密

                ParamBase AlgorithmChannelCipher = row.GetParamByParamId(relation.PassivityBlockCollection.Find(e => e.Index == 2).ParamId);//算法通道密钥

                ParamBase AlgorithmKeyType = row.GetParamByParamId(relation.PassivityBlockCollection.Find(e => e.Index == 3).ParamId);//算法密钥类型

                //数字加密类型为带外主备密钥时置灰基本加密
                if (digitalEncryptTypeParam.Value == "1")
                {
                    BasicEncryptEnable.Enable = false;
                    BasicEncryptType.Enable = false;//基本加密类型
                    AlgorithmChannelCipher.Enable = false;
                    AlgorithmKeyType.Enable = false;
                    return;
                }
                else
                {
                    BasicEncryptEnable.Enable = true;
                    // Cipher and key type are editable only while basic encrypt is "1" in that
                    // row.
                    if (BasicEncryptEnable.Value == "1")
                    {
                        AlgorithmChannelCipher.Enable = true;
                        AlgorithmKeyType.Enable = true;
                    }
                    else
                    {
                        AlgorithmChannelCipher.Enable = false;
                        AlgorithmKeyType.Enable = false;
                    }
                }
                // Same pair rule as in BasicEncryptChanged: both "1" forces the basic encrypt type
                // to disabled and "0".
                if (AlgorithmChannelCipher.Value == "1" 
                    && AlgorithmKeyType.Value == "1")
                {
                    BasicEncryptType.Enable= false;
                    BasicEncryptType.Value = "0";
                    return;
                }
                BasicEncryptType.Enable = true;
                return;
            });
            return passivityBlockDatas;
        }

        /// <summary>
        /// 通道加密类型发送变化产生的联动规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private ICollection<ParamBase> ChannelEncryptTypeChanged(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Guard for null or empty inputs; this path is reached through ParamExtended mode.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
                return null;

            ParamBase digitalEncryptParam = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId);

            // Nothing changes while digital encryption (initiative slot 0) is missing or "0".
            if (digitalEncryptParam == null || digitalEncryptParam.Value == "0")
                return null;

            // In this method the encryption type is read from initiative slot 1, not slot 4 as in
            // the block rule.
            ParamBase digitalEncryptTypeParam = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 1).ParamId);

            // These three are looked up among the passivity parameters using
            // PassivityBlockCollection slots 2, 3 and 4, the same slot numbers the block rules use
            // for row parameters.
            ParamBase algorithmChannelCipher = passivityParamBases.ToList().Find(x => x.Id == relation.PassivityBlockCollection.Find(e => e.Index == 2).ParamId);

            ParamBase algorithmKeyType = passivityParamBases.ToList().Find(x => x.Id == relation.PassivityBlockCollection.Find(e => e.Index == 3).ParamId);

            ParamBase basicEncryptTypeParam = passivityParamBases.ToList().Find(x => x.Id == relation.PassivityBlockCollection.Find(e => e.Index == 4).ParamId);

            if (digitalEncryptTypeParam == null || algorithmChannelCipher == null || algorithmKeyType == null)
                return null;

            // Example: type "1" with cipher "1" and key type "1" enables both and greys the basic
            // encrypt type at "0". Cipher "1" with key type "0" leaves the type enabled.
            if (digitalEncryptTypeParam.Value == "1")
            {
                algorithmChannelCipher.Enable = true;
                algorithmKeyType.Enable = true;
                if (algorithmChannelCipher.Value == "1" && algorithmKeyType.Value == "1")
                {
                    basicEncryptTypeParam.Enable = false;
                    basicEncryptTypeParam.Value = "0";
                }
                else
                {
                    basicEncryptTypeParam.Enable = true;
                }

            }
            else
            {
                // Any other type disables and zeroes both cipher and key type, and makes the basic
                // encrypt type editable.
                algorithmChannelCipher.Enable = false;
                algorithmChannelCipher.Value = "0";
                algorithmKeyType.Enable = false;
                algorithmKeyType.Value = "0";
                basicEncryptTypeParam.Enable = true;
            }

            return passivityParamBases;
        }
        
        /// <summary>
        /// 软件加密联动规则
        /// </summary>
        /// <param name="initiativeParamBases"></param>
        /// <param name="passivityParamBases"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        private ICollection<ParamBase> SoftwareEncryptRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Guard for null or empty inputs; the Normal and SelChanged branches return this null
            // as their result.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
                return null;

            ParamBase DigitalEncrypRuleBasicParam = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 0).ParamId);
            // FirstOrDefault here matches the first id just as Find does in the other lookups.
            ParamBase encryptionAlgorithm = initiativeParamBases.ToList().FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(u => u.Index == 5).ParamId);
            // The rule applies only when both initiative slot 0 and slot 5 exist and neither is
            // "0".
            if (DigitalEncrypRuleBasicParam == null
                || DigitalEncrypRuleBasicParam.Value == "0"
                || encryptionAlgorithm == null
                || encryptionAlgorithm.Value.Equals("0"))
                return null;
            // Initiative slot 4 drives passivity slot 0; both must resolve or the method returns
            // null.
            ParamBase digitalEncrpytParam = initiativeParamBases.ToList().Find(x => x.Id == relation.InitiativeParamCollection.Find(e => e.Index == 4).ParamId);
            ParamBase digitalEncryptAlgorithmParam = passivityParamBases.ToList().Find(x => x.Id == relation.PassivityParamCollection.Find(e => e.Index == 0).ParamId);

            if (digitalEncrpytParam == null || digitalEncryptAlgorithmParam == null)
                return null;

            // A value of "1" disables the passive parameter, and any other value enables it.
            if (digitalEncrpytParam.Value == "1")
            {
                digitalEncryptAlgorithmParam.Enable = false;
            }
            else
            {
                digitalEncryptAlgorithmParam.Enable = true;
            }
            return passivityParamBases;
        }
    }
}
