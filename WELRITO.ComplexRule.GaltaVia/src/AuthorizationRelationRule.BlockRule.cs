/*
 * Applies an authorization relation to a template. It copies the visibility of the relation's
 * initiative parameters onto eight fixed parameters of one product store and switches enable
 * states and values between two modes. It calls the class's open and close helpers and collects
 * 0/1 flags keyed by localized page and category names, which are raised in one event. A
 * model-number check also trims option "7" from some range lists. SettingZone separately moves
 * zone table rows from one channel type to another, adding a related row when the target type is
 * missing and batch-deleting the old rows through link services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using DotNet.Language;
using WELRITO.DataManager;
using WELRITO.Data.ProductDataService;
using DotNet.Utility;
using DBService;
using System.Windows;

namespace WELRITO.ComplexRule
{
    public partial class AuthorizationRelationRule : ComlpexRuleBase
    {
        /// <summary>
        /// Returns null when it does nothing and an empty list when it runs, so callers get no
        /// changed blocks back either way. The real output is the event raised at the end, plus the
        /// parameter values it edits in place.
        /// </summary>
        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args,WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            // Null or empty inputs mean there is nothing to relate, so the rule is skipped.
            if ((initiativeParamBases == null) || (passivityBlockDatas == null) || (relation == null) || (!initiativeParamBases.Any()) || (!passivityBlockDatas.Any()))
            {
                return null;
            }

            // The rule runs only when no source args are passed; any non-null args skips it.
            if(args != null)
            {
                return null;
            }

            if ((template == null) || string.IsNullOrEmpty(template.ModelNumber))
            {
                return null;
            }

            // Only the first character of the model number is tested, so any model number starting
            // with '3' takes the extra page flags near the end.
            bool isGM3000Model = (template.ModelNumber[0] == '3');

            // Each initiative parameter is the one whose Id matches the ParamId at slot Index 0 to
            // 8 in the relation; a variable stays null when no supplied parameter has that Id.
            ParamBase inititativeParam1 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 0).ParamId == x.Id);
            ParamBase inititativeParam2 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 1).ParamId == x.Id);
            ParamBase inititativeParam3 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 2).ParamId == x.Id);
            ParamBase inititativeParam4 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 3).ParamId == x.Id);
            ParamBase inititativeParam5 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 4).ParamId == x.Id);
            ParamBase inititativeParam6 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 5).ParamId == x.Id);
            ParamBase inititativeParam7 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 6).ParamId == x.Id);
            ParamBase inititativeParam8 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 7).ParamId == x.Id);
            ParamBase inititativeParam9 = initiativeParamBases.FirstOrDefault(x => relation.InitiativeParamCollection.FirstOrDefault(m => m.Index == 8).ParamId == x.Id);
            // Both dictionaries are filled with Add, which throws on a repeated key, so each page
            // or category name may be added once unless it is checked first, as OneTouchCall and
            // Network are further down.
            Dictionary<string, int> catalogDictionary = new Dictionary<string, int>();
            Dictionary<string, int> catagoryDictionary = new Dictionary<string, int>();

            // Assumes the template has a param store keyed "253" with at least one product file;
            // the eight passive parameters are looked up by fixed Id in the first file's Params.
            var products = template.ParamStores.FirstOrDefault(x => x.Key == "253").ProductFiles.FirstOrDefault().Params;
            ParamBase passivityParam1 = products.FirstOrDefault(x => x.Id == 6636);
            ParamBase passivityParam2 = products.FirstOrDefault(x => x.Id == 6637);
            ParamBase passivityParam3 = products.FirstOrDefault(x => x.Id == 6638);
            ParamBase passivityParam4 = products.FirstOrDefault(x => x.Id == 6639);
            ParamBase passivityParam5 = products.FirstOrDefault(x => x.Id == 6640);
            ParamBase passivityParam6 = products.FirstOrDefault(x => x.Id == 6641);
            ParamBase passivityParam7 = products.FirstOrDefault(x => x.Id == 6642);
            ParamBase passivityParam8 = products.FirstOrDefault(x => x.Id == 6643);

            // This test reads inititativeParam2 before the digital branch below may reset it to
            // "0", so the RadioInformation flag reflects the value that came in.
            if (inititativeParam2.Value == "1") //信道设置敏感
            {
                // Each passive parameter is only ever switched on here, never off, so one that is
                // already visible stays visible even when its initiative counterpart is hidden.
                catagoryDictionary.Add(LanguagePackage.FindKey("RadioInformation"), 0);
                if (inititativeParam1.Visiable)
                {
                    passivityParam1.Visiable = true;
                }
                if (inititativeParam2.Visiable)
                {
                    passivityParam2.Visiable = true;
                }
                if (inititativeParam3.Visiable)
                {
                    passivityParam3.Visiable = true;
                }
                if (inititativeParam4.Visiable)
                {
                    passivityParam4.Visiable = true;
                }
                if (inititativeParam5.Visiable)
                {
                    passivityParam5.Visiable = true;
                }
                if (inititativeParam6.Visiable)
                {
                    passivityParam6.Visiable = true;
                }
                if (inititativeParam7.Visiable)
                {
                    passivityParam7.Visiable = true;
                }
                if (inititativeParam9.Visiable)
                {
                    passivityParam8.Visiable = true;
                }
            }
            else
            {
                // Every passive parameter is hidden at once, whatever the initiative visibility
                // is.
                catagoryDictionary.Add(LanguagePackage.FindKey("RadioInformation"), 1);
                passivityParam1.Visiable = false;
                passivityParam2.Visiable = false;
                passivityParam3.Visiable = false;
                passivityParam4.Visiable = false;
                passivityParam5.Visiable = false;
                passivityParam6.Visiable = false;
                passivityParam7.Visiable = false;
                passivityParam8.Visiable = false;
            }
            // If neither this test nor the next passes, no page flags for the analog or digital
            // groups are added and those pages keep whatever state the handler already has.
            if (inititativeParam1.Value == "1") //数模式
            {
                // Clearing inititativeParam2 here affects the OneTouchCall check below. In this
                // branch inititativeParam7 is forced to "0", so TwoToneClose runs, and with
                // inititativeParam2 now "0" no OneTouchCall flag is added unless the model check
                // adds it.
                inititativeParam2.Value = "0";
                PureDigitalOpen(template);
                inititativeParam7.Enable = false;
                inititativeParam7.Value = "0";
                inititativeParam3.Enable = true;
                inititativeParam4.Enable = true;
                inititativeParam5.Enable = true;
                inititativeParam6.Enable = true;
                inititativeParam8.Enable = true;

                catalogDictionary.Add(LanguagePackage.FindKey("AnalogSetting"), 1);
                catalogDictionary.Add(LanguagePackage.FindKey("AnalogChannel"), 1);
                catalogDictionary.Add(LanguagePackage.FindKey("AnalogEmergency"), 1);
                catalogDictionary.Add(LanguagePackage.FindKey("VoiceService"), 0);
                catalogDictionary.Add(LanguagePackage.FindKey("Network"), 0);
                catalogDictionary.Add(LanguagePackage.FindKey("DigitalChannel"), 0);
                catalogDictionary.Add(LanguagePackage.FindKey("DigitalEmergency"), 0);
                catalogDictionary.Add(LanguagePackage.FindKey("RadioAlias"), 0);
                catagoryDictionary.Add(LanguagePackage.FindKey("DigitalSetting"), 0);
                catagoryDictionary.Add(LanguagePackage.FindKey("Contacts"), 0);
            }
            else if (inititativeParam2.Value == "1") //模数混合
            {
                // Parameters 3, 4, 5, 6 and 8 are both disabled and zeroed. Because 4 and 8 become
                // "0", the roam and encrypt close steps below always run in this branch.
                PureAnalogOpen(template, inititativeParam7);
                inititativeParam3.Enable = false;
                inititativeParam4.Enable = false;
                inititativeParam5.Enable = false;
                inititativeParam6.Enable = false;
                inititativeParam8.Enable = false;
                inititativeParam3.Value = "0";
                inititativeParam4.Value = "0";
                inititativeParam5.Value = "0";
                inititativeParam6.Value = "0";
                inititativeParam8.Value = "0";
                inititativeParam7.Enable = true;

                catalogDictionary.Add(LanguagePackage.FindKey("AnalogSetting"), 0);
                catalogDictionary.Add(LanguagePackage.FindKey("AnalogChannel"), 0);
                catalogDictionary.Add(LanguagePackage.FindKey("AnalogEmergency"), 0);
                catalogDictionary.Add(LanguagePackage.FindKey("VoiceService"), 1);
                catalogDictionary.Add(LanguagePackage.FindKey("Network"), 1);
                catalogDictionary.Add(LanguagePackage.FindKey("DigitalChannel"), 1);
                catalogDictionary.Add(LanguagePackage.FindKey("DigitalEmergency"), 1);
                catalogDictionary.Add(LanguagePackage.FindKey("RadioAlias"), 1);
                catagoryDictionary.Add(LanguagePackage.FindKey("DigitalSetting"), 1);
                catagoryDictionary.Add(LanguagePackage.FindKey("Contacts"), 1);
            }

            // Runs in either mode, or in neither, whenever inititativeParam4 holds "0"; there is
            // no open counterpart here for the other value.
            if(inititativeParam4.Value == "0")
            {
                RoamClose(template);
                catagoryDictionary.Add(LanguagePackage.FindKey("Roam"), 1);
            }

            if(inititativeParam8.Value == "0")
            {
                // Receives both mode parameters after the branch above may have changed
                // inititativeParam2.
                EncryptClose(template, inititativeParam2, inititativeParam1);
                catalogDictionary.Add(LanguagePackage.FindKey("Encrypt"), 1);
            }

            // The AnalogService category flag is always set from this test, but the OneTouchCall
            // page flag is set in the else path only when inititativeParam2 is still "1".
            if(inititativeParam7.Value == "1")
            {
                TwoToneOpen(template);
                catagoryDictionary.Add(LanguagePackage.FindKey("AnalogService"), 0);
                catalogDictionary.Add(LanguagePackage.FindKey("OneTouchCall"), 0);
            }
            else
            {
                TwoToneClose(template, inititativeParam2);
                catagoryDictionary.Add(LanguagePackage.FindKey("AnalogService"), 1);
                if(inititativeParam2.Value == "1")
                {
                    catalogDictionary.Add(LanguagePackage.FindKey("OneTouchCall"), 1);
                }
            }

            // Uses the indexer when the key exists, because Add would throw on a key that one of
            // the mode branches already inserted. Example: in mixed mode Network is already 1 and
            // is simply set to 1 again; in digital mode its 0 is overwritten with 1.
            if(isGM3000Model)
            {
                if(catalogDictionary.ContainsKey(LanguagePackage.FindKey("OneTouchCall")))
                {
                    catalogDictionary[LanguagePackage.FindKey("OneTouchCall")] = 1;
                }
                else
                {
                    catalogDictionary.Add(LanguagePackage.FindKey("OneTouchCall"), 1);
                }
                if (catalogDictionary.ContainsKey(LanguagePackage.FindKey("Network")))
                {
                    catalogDictionary[LanguagePackage.FindKey("Network")] = 1;
                }
                else
                {
                    catalogDictionary.Add(LanguagePackage.FindKey("Network"), 1);
                }
            }

            // Requires ModelNumber to hold at least 41 characters, otherwise Substring throws
            // ArgumentOutOfRangeException; the two characters at offset 39 are compared with "31".
            if (template.ModelNumber.Substring(39,2) == "31") //M43模组选择警示音后不能选择3毫秒静噪延迟时间
            {
                var blockData = BlockDataFactory.Instance.FindBlockData(50, template, false);

                // Only parameters of block 50 with these Ids are trimmed; Ids not present in the
                // block are simply not matched.
                int[] keys = { 6105, 6106,1466,1461 ,6124, 6125, 6126,6127,6128,6129 ,6468, 6469 };

                var items = blockData.Params.Where(x=> keys.Contains(x.Id));
                if(items != null && items.Count() > 0)
                {
                    foreach(var item in items)
                    {
                        if (item.CollectionRange != null && item.CollectionRange.Values != null && item.CollectionRange.Values.Count > 0)
                        {
                            // The range is copied into a new dictionary before "7" is removed, so
                            // the parameter's own CollectionRange.Values is not edited while it is
                            // being read. SetRange is called only when the key was really present.
                            var values = new Dictionary<string, string>(item.CollectionRange.Values);
                            var p = item.Value;
                            if (values.ContainsKey("7"))
                            {
                                values.Remove("7");
                                item.SetRange(values, true);
                            }
                        }
                    }
                }
            }

            // Both dictionaries go out in one event with IsInit set. Page names map to
            // UiPageVisibilityRelation and category names map to UiCatagoryVisibilityRelation.
            OnAuthorizationRelationHandler(new AuthorizationRelationEventArgs() { UiPageVisibilityRelation = catalogDictionary, UiCatagoryVisibilityRelation = catagoryDictionary, IsInit = true });
            return new List<BlockData>();
        }

        /// <summary>
        /// Works on block 7's 2D table. Rows whose param 136 equals channelType are later removed,
        /// and a replacement row of targetChannelType is added when a table has none. Example:
        /// channelType "0" and targetChannelType "1", with type-"0" rows at indices 1 and 3 and no
        /// type-"1" row. One related row is appended, then rows 3 and 1 are deleted, then virtual
        /// params are refreshed.
        /// </summary>
        private void SettingZone(WELRITO.Data.BusinessData.TemplateBase template, string channelType, string targetChannelType)//(1:数字,0:模拟)
        {
            var blockData = BlockDataFactory.Instance.FindBlockData(7, template, false);
            var itemParam = blockData.Table2D.DataTemplate;
            // Setting param 136 on the shared data template means rows created from it below start
            // as targetChannelType.
            itemParam.GetParamByParamId(136).Value = targetChannelType;
            foreach (var tableParam in blockData.Table2D.TableParams)
            {
                // Indices are collected before any row is appended, so the new row can never fall
                // into the delete list.
                var indexItems = new Dictionary<int, RowItemParam>();
                for (int i = 0; i < tableParam.RowParams.Count; i++)
                {
                    if (tableParam.RowParams[i].GetParamByParamId(136).Value == channelType)
                    {
                        indexItems.Add(i, tableParam.RowParams[i]);
                    }
                }
                bool isChanged = false;
                // A replacement is added only when the table holds no row of the target type at
                // all; an existing one is kept as the table's row of that type.
                if (tableParam.RowParams.FirstOrDefault(x => x.GetParamByParamId(136).Value == targetChannelType) == null)
                {
                    
                    var datas = LinkRuleService.Instance.QueryRelatedRows(template, tableParam, itemParam);
                    if (datas != null && datas.Any())
                    {
                        // Picks the first related row that fits the target type. A source with
                        // param 2 is rejected when the target is "1" or its param 4019 is "1". A
                        // source with param 78 is rejected when the target is "0". Any other
                        // source is accepted.
                        var item = datas.FirstOrDefault(x =>
                        {
                            if (x.SourceItem.GetParamByParamId(2) != null)
                            {
                                if (targetChannelType == "1")
                                {
                                    return false;
                                }

                                if (x.SourceItem.GetParamByParamId(4019).Value == "1")
                                {
                                    return false;
                                }
                            }
                            else if (x.SourceItem.GetParamByParamId(78) != null)
                            {
                                if (targetChannelType == "0")
                                {
                                    return false;
                                }
                            }

                            return true;
                        });
                        if (item != null)
                        {
                            // Without a complex rule for block 7 no row is added, and isChanged
                            // stays false unless rows are deleted.
                            var complexLink = ComplexRelateAdapter.Instance.GetComplexRule(7);
                            if (complexLink != null)
                            {
                                RowItemParam newRowItem = new RowItemParam(7, itemParam);
                                ParamBase index = newRowItem.GetParamByParamId(complexLink.IndexParamId);
                                ParamBase type = newRowItem.GetParamByParamId(complexLink.TypeParamId);
                                if (type != null)
                                {
                                    // The type is copied only when the row has a type parameter,
                                    // while the index parameter is written with no null check.
                                    type.SetRamValue(item.Type, false);
                                }
                                index.SetRamValue(item.Index, false);
                                var virtualParams = newRowItem.VirtualParams;
                                if (virtualParams != null)
                                {
                                    // Only the first virtual parameter takes the related row's
                                    // value.
                                    var virtual1 = virtualParams.FirstOrDefault();
                                    if (virtual1 != null)
                                    {
                                        virtual1.Value = item.Value;
                                    }
                                }
                                tableParam.RowParams.Add(newRowItem);
                                isChanged = true;
                            }
                        }
                    }
                }
                if (indexItems != null && indexItems.Count > 0)
                {
                    // The keys are sorted from highest to lowest before the args are built, so the
                    // batch delete receives indices and rows in matching descending order.
                    indexItems = indexItems.OrderByDescending(x => x.Key).ToDictionary(x => x.Key, x => x.Value);
                    var arg = new CommonBase.BaseDefine.BatchDeleteRowArgs(indexItems.Select(x => x.Key).ToList(), indexItems.Select(x => x.Value).ToList(), tableParam);
                    ComplexLinkService.Instance.TryAppliedLink(template, arg);
                    isChanged = true;
                }
                // Virtual parameters are refreshed once per table after any add or delete, so the
                // table's derived values follow the new row set.
                if (isChanged)
                {
                    var vArg = new CommonBase.BaseDefine.UpdateVirtualArgs(tableParam);
                    ComplexLinkService.Instance.TryAppliedLink(template, vArg);
                }
            }
        }
    }
}
