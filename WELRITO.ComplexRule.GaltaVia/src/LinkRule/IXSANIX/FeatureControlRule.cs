/*
 * Applies a linked-parameter rule for one product type. When a driving (initiative) parameter
 * changes mode, it rewrites the values, visibility, enablement and option lists of 27 driven
 * (passivity) parameters and raises authorization events that toggle UI pages. Which block runs
 * depends on characters at fixed positions of the template's model number: one block handles mode
 * values "1" and "0", the other "2" and "0". Button option lists are trimmed or refilled by four
 * helpers that remove or add fixed key sets in place. The rule keeps one piece of state between
 * calls: a range of passive parameter 26 saved in mode "2" and reapplied in mode "0".
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using DBService;
using CommonBase.BaseDefine;
using DotNet.Utility;
using WELRITO.Controls;
using System.Windows;
using DotNet.Language;

#endregion

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    /// <summary>
    /// The single instance field _param26Range carries state across calls, so the restore in mode
    /// "0" only works after this same instance has run mode "2" with slot 26 enabled.
    /// </summary>
    public class FeatureControlRule : ComlpexRuleBase
    {
        #region 初始化
        /// <summary>
        /// Keys removed from the button option lists in the B7 mode "1" path. These seven keys are
        /// exactly the keys of _addDigitalList, so a remove followed by an add gives back the same
        /// key set.
        /// </summary>
        private List<string> _romoveDigitalList = new List<string>() { "2", "3", "7", "9", "10","24","31"};
        /// <summary>
        /// Labels used when mode "0" re-adds the keys. An entry is added only when its key is
        /// missing, so a label already in the list is kept.
        /// </summary>
        private Dictionary<string, string> _addDigitalList = new Dictionary<string, string>() 
        { { "2", "信道列表上切"},{"3","信道列表下切"},{"7","扰频"},{"9","静噪打开"},{ "10","监听"},{"24","脱网"},{"31","调整静噪级别"}};

        /// <summary>
        /// Single key stripped from button lists 12–17 in mode "2" of the U1/031 model path;
        /// _addAnalogList restores it.
        /// </summary>
        private List<string> _romoveAnalogList = new List<string>() 
        { "92"};
        private Dictionary<string, string> _addAnalogList = new Dictionary<string, string>() 
        { { "92", "私密通话"} };
        /// <summary>
        /// Range of passive parameter 26 as it was before mode "2" last cut it, so mode "0" can put it back.
        /// </summary>
        private CollectionRange _param26Range;
        /// <summary>
        /// Both overrides return constants, so every instance reports the same link type and
        /// product type.
        /// </summary>
        public override int GetLinkType()
        {
            return 20154;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DMR_Encrypt;
        }
        #endregion 

        /// <summary>
        /// Recomputes the driven parameters from the driving ones. Returns null when the relation
        /// or either collection is null, or when either collection is empty. Returns the passive
        /// collection untouched on a Load update. Returns a one-item list holding the mirrored
        /// param when param 7 or 8 is edited in the B7 mode "1" path. Otherwise it changes members
        /// of the passive collection in place and returns that collection. template is dereferenced
        /// with no null check, so callers must pass it despite the default.
        /// </summary>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            List<ParamBase> result = new List<ParamBase>();

            if (initiativeParamBases == null ||
               passivityParamBases == null ||
               relation == null ||
               !initiativeParamBases.Any() ||
               !passivityParamBases.Any())
            {
                return null;
            }

            // On Load the values read back are returned as they are, so none of the mode rules
            // below overwrite them.
            if (args != null && args.Source == UpdateSource.Load)
            {
                return passivityParamBases;
            }

            #region 取参数
            // Each lookup maps a relation slot index to a ParamId, then finds that param by Id.
            // The relation must define every index used here, because the inner FirstOrDefault
            // result is dereferenced directly. A param absent from the input collection comes back
            // null.
            var initiativeParam_1 = initiativeParamBases
                .FirstOrDefault(pb => pb.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);

            var initiativeParam_2 = initiativeParamBases
                .FirstOrDefault(pb => pb.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);

            var initiativeParam_3 = initiativeParamBases
                .FirstOrDefault(pb => pb.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);

            var initiativeParam_4 = initiativeParamBases
                .FirstOrDefault(pb => pb.Id == relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);
            //----------
            var passivityParam_1 = passivityParamBases
               .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);

            var passivityParam_2 = passivityParamBases
                .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);

            var passivityParam_3 = passivityParamBases
                .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);

            var passivityParam_4 = passivityParamBases
                .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 4).ParamId);

            var passivityParam_5 = passivityParamBases
                .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 5).ParamId);

            var passivityParam_6 = passivityParamBases
                .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 6).ParamId);

            var passivityParam_7 = passivityParamBases
                 .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 7).ParamId);

            var passivityParam_8 = passivityParamBases
                 .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 8).ParamId);

            var passivityParam_9 = passivityParamBases
                 .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 9).ParamId);

            var passivityParam_10 = passivityParamBases
                  .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 10).ParamId);

            var passivityParam_11 = passivityParamBases
                  .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 11).ParamId);

            var passivityParam_12 = passivityParamBases
                  .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 12).ParamId);

            var passivityParam_13 = passivityParamBases
                  .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 13).ParamId);

            var passivityParam_14 = passivityParamBases
                  .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 14).ParamId);

            var passivityParam_15 = passivityParamBases
                  .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 15).ParamId);

            var passivityParam_16 = passivityParamBases
                  .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 16).ParamId);

            var passivityParam_17 = passivityParamBases
                  .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 17).ParamId);

            var passivityParam_18 = passivityParamBases
                  .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 18).ParamId);

            var passivityParam_19 = passivityParamBases
                  .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 19).ParamId);

            var passivityParam_20 = passivityParamBases
                  .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 20).ParamId);

            var passivityParam_21 = passivityParamBases
                  .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 21).ParamId);

            var passivityParam_22 = passivityParamBases
                .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 22).ParamId);

            var passivityParam_23 = passivityParamBases
                .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 23).ParamId);

            var passivityParam_24 = passivityParamBases
                .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 24).ParamId);

            var passivityParam_25 = passivityParamBases
                .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 25).ParamId);

            // Slot 26 is the parameter whose range is saved in mode "2" and restored in mode "0".
            var passivityParam_26 = passivityParamBases
               .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 26).ParamId);

            var passivityParam_27 = passivityParamBases
               .FirstOrDefault(pb => pb.Id == relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 27).ParamId);

            // Fresh clone of driving slot 4's range on every call. The B7 path hands its Values to
            // the digital helpers, which edit the dictionary they receive, so they work on the
            // clone rather than on slot 4's range object.
            CollectionRange passivityParam_2_CollectionRange = (CollectionRange)
                (initiativeParam_4.CollectionRange.Clone());
            #endregion

            #region 2014/09/04新十六进制DMR
            // Positions 17 and 18 of the model number select this path, so the string must be at
            // least 19 characters long. Mode "1" hides most passive params and trims the button
            // lists; mode "0" shows them again and refills the lists; any other value changes
            // nothing here.
            if (template.ModelNumber[17] == 'B' && template.ModelNumber[18] == '7')
            {
                if (initiativeParam_1.Value == "1")
                {
                    #region 值改变事件
                    // In mode "1", editing param 7 or 8 of a row only syncs that pair and returns
                    // early, skipping the bulk updates below. Edits to any other param fall
                    // through to them.
                    if(args != null && args.Source == UpdateSource.ValueChanged)
                    {
                        // The cast result is used without a null check, so a ValueChanged source
                        // is expected to arrive as RowValueChangedArgs.
                        RowValueChangedArgs groupArgsRowsChanged = args as RowValueChangedArgs;
                        if (groupArgsRowsChanged.ParamId == 7)
                        {
                            // Example: setting param 7 to "5" copies "5" into param 8 of the same
                            // row and resets param 31 to "0". Only param 8 is returned, since
                            // param 7 already holds the edited value.
                            groupArgsRowsChanged.CurrentRow.GetParamByParamId(8).Value = groupArgsRowsChanged.CurrentRow.GetParamByParamId(7).Value;
                            groupArgsRowsChanged.CurrentRow.GetParamByParamId(31).Value = "0";
                            result.Add(groupArgsRowsChanged.CurrentRow.GetParamByParamId(8));
                            return result;
                        }
                        else if (groupArgsRowsChanged.ParamId == 8)
                        {
                            groupArgsRowsChanged.CurrentRow.GetParamByParamId(7).Value = groupArgsRowsChanged.CurrentRow.GetParamByParamId(8).Value;
                            groupArgsRowsChanged.CurrentRow.GetParamByParamId(31).Value = "0";
                            result.Add(groupArgsRowsChanged.CurrentRow.GetParamByParamId(7));
                            return result;
                        }
                    }
                    #endregion

                    // Some hidden params are pinned to fixed values: "65535" for slots 1 and 26,
                    // "0" for slots 2, 6, 18 and 19. Slots 3–5 and 7–11 are hidden but keep their
                    // values.
                    passivityParam_1.Value = "65535";
                    passivityParam_1.Visiable = false;
                    passivityParam_26.Value = "65535";
                    passivityParam_26.Visiable = false;
                    passivityParam_2.Value = "0";
                    passivityParam_2.Visiable = false;
                    passivityParam_3.Visiable = false;
                    passivityParam_4.Visiable = false;
                    passivityParam_5.Visiable = false;
                    passivityParam_6.Value = "0";
                    passivityParam_6.Visiable = false;
                    passivityParam_7.Visiable = false;
                    passivityParam_8.Visiable = false;
                    passivityParam_9.Visiable = false;
                    passivityParam_10.Visiable = false;
                    passivityParam_11.Visiable = false;
                    // All six button lists (slots 12–17) get driving slot 4's options minus the
                    // seven _romoveDigitalList keys. The helper returns the same dictionary
                    // instance each time, so after the first call the later removals find nothing
                    // left to remove.
                    passivityParam_12.CollectionRange.SetRange(GetDigitalButtonItemDic(passivityParam_2_CollectionRange.Values));
                    
                    passivityParam_13.CollectionRange.SetRange(GetDigitalButtonItemDic(passivityParam_2_CollectionRange.Values));
                    passivityParam_14.CollectionRange.SetRange(GetDigitalButtonItemDic(passivityParam_2_CollectionRange.Values));
                    passivityParam_15.CollectionRange.SetRange(GetDigitalButtonItemDic(passivityParam_2_CollectionRange.Values));
                    passivityParam_16.CollectionRange.SetRange(GetDigitalButtonItemDic(passivityParam_2_CollectionRange.Values));
                    passivityParam_17.CollectionRange.SetRange(GetDigitalButtonItemDic(passivityParam_2_CollectionRange.Values));
                    passivityParam_18.Value = "0";
                    passivityParam_18.Visiable = false;
                    passivityParam_19.Value = "0";
                    passivityParam_19.Visiable = false;
                    // Sends page visibility with the "模拟信道" entry set to 1 and an empty category
                    // map; mode "0" sends the same key with 0.
                    var premissionRelation = new Dictionary<string, int>();
                    premissionRelation.Add("模拟信道", 1);
                    OnAuthorizationRelationHandler(new AuthorizationRelationEventArgs()
                    {
                        UiPageVisibilityRelation = premissionRelation,
                        UiCatagoryVisibilityRelation = new Dictionary<string, int>(),
                        IsInit = false
                    });
                }
                // This is a separate if, not an else. The mode "1" block never changes
                // initiativeParam_1, so at most one of the two blocks runs.
                if (initiativeParam_1.Value == "0")
                {
                    passivityParam_1.Visiable = true;
                    passivityParam_26.Visiable = true;
                    passivityParam_2.Visiable = true;
                    passivityParam_3.Visiable = true;
                    passivityParam_4.Visiable = true;
                    passivityParam_5.Visiable = true;
                    passivityParam_6.Visiable = true;
                    passivityParam_7.Visiable = true;
                    passivityParam_8.Visiable = true;
                    passivityParam_9.Visiable = true;
                    passivityParam_10.Visiable = true;
                    passivityParam_11.Visiable = true;
                    passivityParam_18.Visiable = true;
                    // Slot 19 is set to "1" here, the opposite of the "0" written in mode "1".
                    // Slots 1, 2, 6, 18 and 26 keep whatever value they hold.
                    passivityParam_19.Value = "1";
                    passivityParam_19.Visiable = true;
                    passivityParam_26.Visiable = true;
                    // Refills slots 12–17 from the fresh clone of slot 4's options, adding back
                    // any of the seven digital keys that are missing.
                    passivityParam_12.CollectionRange.SetRange(AddDigitalButtonItemDic(passivityParam_2_CollectionRange.Values));

                    passivityParam_13.CollectionRange.SetRange(AddDigitalButtonItemDic(passivityParam_2_CollectionRange.Values));
                    passivityParam_14.CollectionRange.SetRange(AddDigitalButtonItemDic(passivityParam_2_CollectionRange.Values));
                    passivityParam_15.CollectionRange.SetRange(AddDigitalButtonItemDic(passivityParam_2_CollectionRange.Values));
                    passivityParam_16.CollectionRange.SetRange(AddDigitalButtonItemDic(passivityParam_2_CollectionRange.Values));
                    passivityParam_17.CollectionRange.SetRange(AddDigitalButtonItemDic(passivityParam_2_CollectionRange.Values));
                    
                    var premissionRelation = new Dictionary<string, int>();
                    premissionRelation.Add("模拟信道", 0);
                    OnAuthorizationRelationHandler(new AuthorizationRelationEventArgs()
                    {
                        UiPageVisibilityRelation = premissionRelation,
                        UiCatagoryVisibilityRelation = new Dictionary<string, int>(),
                        IsInit = false
                    });
                }
            }
            #endregion
            //增加指挥机的映射规则
            if (template.ModelNumber[17] == 'U' && template.ModelNumber[18] == '1'
                    && template.ModelNumber[38] == '0'
                    && template.ModelNumber[39] == '3'
                    && template.ModelNumber[40] == '1'
                )
            {
                // Mode "2" of the path chosen by "U1" at positions 17–18 and "031" at 38–40, so
                // the string must be at least 41 characters long. It cannot run in the same call
                // as the B7 path, because position 17 cannot hold both letters.
                if (initiativeParam_1.Value == "2")
                {
                    passivityParam_2.Value = "1";
                    passivityParam_2.Visiable = false;
                    passivityParam_22.Visiable = false;
                    // Unlike the B7 path, each list is trimmed from its own current options by
                    // removing key "92". Running mode "2" again leaves the lists as they were
                    // after the first run.
                    passivityParam_12.CollectionRange.SetRange(GetAnalogButtonItemDic(passivityParam_12.CollectionRange.Values));
                    passivityParam_13.CollectionRange.SetRange(GetAnalogButtonItemDic(passivityParam_13.CollectionRange.Values));
                    passivityParam_14.CollectionRange.SetRange(GetAnalogButtonItemDic(passivityParam_14.CollectionRange.Values));
                    passivityParam_15.CollectionRange.SetRange(GetAnalogButtonItemDic(passivityParam_15.CollectionRange.Values));
                    passivityParam_16.CollectionRange.SetRange(GetAnalogButtonItemDic(passivityParam_16.CollectionRange.Values));
                    passivityParam_17.CollectionRange.SetRange(GetAnalogButtonItemDic(passivityParam_17.CollectionRange.Values));
                    passivityParam_19.Value = "0";
                    passivityParam_19.Visiable = false;
                    passivityParam_23.Value = "0";
                    passivityParam_23.Visiable = false;
                    passivityParam_1.Value = "65535";
                    Dictionary<string, string> dic = new Dictionary<string, string> { { "65535", LanguagePackage.FindKey("None") } };
                    // The range is saved only while slot 26 is enabled. This block disables slot
                    // 26 below, so a repeated mode "2" call skips the save and keeps the full
                    // range instead of overwriting it with the one-entry range.
                    if (passivityParam_26.Enable && passivityParam_26.CollectionRange != null)
                    {
                        _param26Range = (CollectionRange)(passivityParam_26.CollectionRange.Clone());
                    }
                    // Slot 26 is cut to a single option, key "65535" labelled with the localized
                    // "None" text, and locked to that value.
                    passivityParam_26.SetRange(dic, true);
                    passivityParam_26.Enable = false;
                    passivityParam_26.Value = "65535";

                    // The page map and the category map both receive this one dictionary, with
                    // "数字信道" and "DMR服务" set to 1; mode "0" sends the same keys with 0.
                    var period = new Dictionary<string, int>();
                    period.Add("数字信道", 1);
                    period.Add("DMR服务", 1);
                    OnAuthorizationRelationHandler(new AuthorizationRelationEventArgs()
                    {
                        UiPageVisibilityRelation = period,
                        UiCatagoryVisibilityRelation = period,
                        IsInit = false
                    });
                    //disable 行参数
                    passivityParam_24.Visiable = false;
                    // Slots 24, 25 and 27 are hidden together; mode "0" shows all three again.
                    passivityParam_25.Visiable = false;
                    passivityParam_27.Visiable = false;
                }
                // Mode "0" undoes most mode "2" changes. Slot 2 gets "0", slots 19 and 23 get "1",
                // key "92" is re-added, and slot 26 gets its saved range back. Slot 1 and the
                // value of slot 26 keep "65535".
                if (initiativeParam_1.Value == "0")
                {
                    passivityParam_2.Value = "0";
                    passivityParam_2.Visiable = true;
                    passivityParam_22.Visiable = true;
                    passivityParam_12.CollectionRange.SetRange(AddAnalogButtonItemDic(passivityParam_12.CollectionRange.Values));
                    passivityParam_13.CollectionRange.SetRange(AddAnalogButtonItemDic(passivityParam_13.CollectionRange.Values));
                    passivityParam_14.CollectionRange.SetRange(AddAnalogButtonItemDic(passivityParam_14.CollectionRange.Values));
                    passivityParam_15.CollectionRange.SetRange(AddAnalogButtonItemDic(passivityParam_15.CollectionRange.Values));
                    passivityParam_16.CollectionRange.SetRange(AddAnalogButtonItemDic(passivityParam_16.CollectionRange.Values));
                    passivityParam_17.CollectionRange.SetRange(AddAnalogButtonItemDic(passivityParam_17.CollectionRange.Values));
                    passivityParam_19.Value = "1";
                    passivityParam_19.Visiable = true;
                    passivityParam_23.Value = "1";
                    passivityParam_23.Visiable = true;
                    // If no range was saved (mode "2" never ran on this instance, or slot 26 was
                    // disabled at the time), slot 26 keeps its current range and is only
                    // re-enabled. The saved range is not cleared, so each later restore reuses it.
                    if (_param26Range != null)
                    {
                        passivityParam_26.SetRange(_param26Range.Values, true);
                    }
                    passivityParam_26.Enable = true;
                    var period = new Dictionary<string, int>();
                    period.Add("数字信道", 0);
                    period.Add("DMR服务", 0);
                    OnAuthorizationRelationHandler(new AuthorizationRelationEventArgs()
                    {
                        UiPageVisibilityRelation = period,
                        UiCatagoryVisibilityRelation = period,
                        IsInit = false
                    });
                    //显示独立呼叫行参数
                    passivityParam_24.Visiable = true;
                    passivityParam_25.Visiable = true;
                    passivityParam_27.Visiable = true;
                }
            }
            // All changes were made on the param objects inside the passive collection, so that
            // same collection is returned.
            return passivityParamBases;
        }
        /// <summary>
        /// Removes the _romoveDigitalList keys from the given dictionary itself and returns that
        /// same instance. Keys that are not present are simply skipped by Remove.
        /// </summary>
        public IDictionary<string, string> GetDigitalButtonItemDic(IDictionary<string, string> originalDic)
        {
            foreach (string removeStr in _romoveDigitalList)
            {
                originalDic.Remove(removeStr);
            }
            return originalDic;
        }
        /// <summary>
        /// Adds each _addDigitalList entry whose key is missing, editing and returning the given
        /// dictionary. Example: a list with keys "1" and "2" gains "3", "7", "9", "10", "24" and
        /// "31", while "2" keeps its existing label.
        /// </summary>
        public IDictionary<string, string> AddDigitalButtonItemDic(IDictionary<string, string> originalDic)
        {
            foreach (KeyValuePair<string, string> kvp in _addDigitalList)
            {
                if (!originalDic.ContainsKey(kvp.Key))
                {
                    originalDic.Add(kvp);
                }
            }
            return originalDic;
        }
        /// <summary>
        /// Same in-place removal as GetDigitalButtonItemDic, using the single key in
        /// _romoveAnalogList.
        /// </summary>
        public IDictionary<string, string> GetAnalogButtonItemDic(IDictionary<string, string> originalDic)
        {
            foreach (string removeStr in _romoveAnalogList)
            {
                originalDic.Remove(removeStr);
            }
            return originalDic;
        }
        /// <summary>
        /// Re-adds key "92" with its label from _addAnalogList only if it is absent, so repeated
        /// mode "0" calls never add it twice.
        /// </summary>
        public IDictionary<string, string> AddAnalogButtonItemDic(IDictionary<string, string> originalDic)
        {
            foreach (KeyValuePair<string, string> kvp in _addAnalogList)
            {
                if (!originalDic.ContainsKey(kvp.Key))
                {
                    originalDic.Add(kvp);
                }
            }
            return originalDic;
        }
    }
}
