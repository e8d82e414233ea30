/*
 * Limits folder-index parameters to the folders that a two-dimensional folder table marks as
 * visible in a COU_DRANONO_DEMO template. AppliedPassivityParamRule builds a map from keys to
 * names that starts with "-1" mapped to the localized "None". It then adds each named, visible
 * folder under its folder-index value and gives every passivity parameter that map as its range. A
 * parameter whose current value is not a key is reset to "-1", so a choice pointing at a hidden or
 * missing folder falls back to None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// DRANONO 2차원테이블에 스캔리스트폴더가 있는것에 데이터ㄹ 제거
    /// </summary>
    public class DRANONOSelectedFolderIndexRule : ComlpexRuleBase
    {
        private readonly int Scan_Visiblty = 1111;
        private const int NoneValue = -1;
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.COU_DRANONO_DEMO;
        }

        public override int GetLinkType()
        {
            return (int)LinkRuleType.DRANONOSelectedFolderIndexRule;
        }

        public override void CalculateTableRulePattern(WELRITO.Config.ComplexLink relation, BaseSourceArgs args)
        {
        }
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
                                                                   ICollection<ParamBase> passivityParamBases,
                                                                    WELRITO.Config.ComplexLink relation,
                                                                   BaseSourceArgs args,
                                                                   TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            Dictionary<string, string> folderNames = new Dictionary<string, string>();
            folderNames.Add(NoneValue.ToString(), LanguagePackage.FindKey("None"));
            {
                var initparam = relation.InitiativeParamCollection.First();
                var folder2DBlock = BlockDataFactory.Instance.FindBlockData(initparam.BlockId, template, false);
                if (folder2DBlock == null || folder2DBlock.Table2D == null || folder2DBlock.Table2D.TableParams == null) { return null; }

                //폴더 인덱스 아이디 
                int DRANONOStaticScanListID = relation.InitiativeParamCollection.FirstOrDefault(x => (int)ParamUiType.FolderIndex == x.Index).ParamId;
                //테이블 로우 목록을 순회하며 Folder_Visibility != 0 집합을 수집한다. 이때 탐색 데이터는 staticScanList 이다.
                for (int i = 0; i < folder2DBlock.Table2D.TableParams.Count; i++)
                {
                    string folderName = folder2DBlock.Table2D.TableParams[i].Name;
                    if (!string.IsNullOrEmpty(folderName))
                    {
                        // A folder is kept only when its attached item with Id Scan_Visiblty does
                        // not hold "0"; folders with an empty Name are skipped before this check.
                        if (!folder2DBlock.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == Scan_Visiblty).Value.Equals("0"))
                        {
                            ParamBase staticFolderIndex = folder2DBlock.Table2D.TableParams[i].AttachedData.FirstOrDefault(x => x.Id == DRANONOStaticScanListID);
                            // A folder with no attached folder-index item uses key "0"; when two
                            // folders share a key, the first one in table order keeps its name.
                            string key = null == staticFolderIndex ? "0" : staticFolderIndex.Value; 
                            if (!folderNames.ContainsKey(key))
                            {
                                folderNames.Add(key, folderName);
                            }
                        }
                    }
                }
            }
            foreach (var param in passivityParamBases)
            {
                if (null == param) { continue; }
                // HadDefaultValue is cleared before the value check, and SetRange replaces the
                // parameter's choices with the whole map, including the "-1" None entry.
                param.HadDefaultValue = false;
                var uivalues = param.UIValues;
                if (!folderNames.ContainsKey(param.Value))
                {
                    param.Value = NoneValue.ToString();
                }
                param.SetRange(folderNames,true);
            }

            return passivityParamBases;
        }
    }
}
