/*
 * Converts two imported parameters, the selected folder and the default group, into choice
 * parameters on the template. ImportConvert picks out the two source values and the folder list
 * table, then calls SetSelectFolder before SetDefaultGroup. Both setters find the selected folder
 * by its name in the folder list, so they agree on which folder is meant. Choice keys are
 * positions written as strings, with -1 standing for the localized None entry. When a value cannot
 * be resolved, the usual fallback is a None-only choice, while an unmatched name in the last step
 * keeps the built choices with -1 selected. The constructor registers both parameter ids and
 * declares the group list and folder list blocks as dependencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Language;
using WELRITO.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataConvertService
{
    /// <summary>
    /// FileDefaultGroupSetting(993),FileDefaultGroupSetting(991)
    /// </summary>
    internal class DRANONODefaultGroupImport : ImportConvertBase
    {
        readonly int _selectedFolderParamId = 993;
        readonly int _defaultGroupParamId = 991;
        readonly int _groupListBlockId = 12; //Group List
        //pid and groupname have two parms in folderlist is different,so need read two(-15,526)
        readonly int _groupNameId = 893; //group name( from group list)
        readonly int _folderListBlockId=25; //folder list
        readonly int _folderGroupNameId = -15;//Group Name(folder list align id)
        /// <summary>
        /// Key of the None entry in every choice range built here; a ram value of -1 means nothing
        /// is selected.
        /// </summary>
        readonly int _noneValue = -1;

        public DRANONODefaultGroupImport()
        {
            ParamIds.Add(_selectedFolderParamId);
            ParamIds.Add(_defaultGroupParamId);
            DependencyItems.Add(new DependencyItem(_groupListBlockId));
            DependencyItems.Add(new DependencyItem(_folderListBlockId));
        }

        public override void ImportConvert(object sourceData, FileBusinessData businessData, WELRITO.Data.BusinessData.TemplateBase template)
        {
            if (null == sourceData || null == businessData || null == template)
                return;

            // Any other source shape, or an empty sequence, leaves the template untouched.
            if (!(sourceData is IEnumerable<ParamInformation>))
                return;
            var sourceParams = sourceData as IEnumerable<ParamInformation>;
            if (!sourceParams.Any())
                return;

            var sourceSelectFolderParam = sourceParams.FirstOrDefault(p => p.Id == _selectedFolderParamId);
            var sourceDefaultGroupParam = sourceParams.FirstOrDefault(p => p.Id == _defaultGroupParamId);
            // The folder list comes from the imported 2D tables, not from sourceData; if it is
            // missing, both setters fall back to None.
            var sourceFolderList = businessData.Table2DsData.FirstOrDefault(p => p.BlockId == _folderListBlockId);

            SetSelectFolder(businessData, template, sourceFolderList, sourceSelectFolderParam);
            
            SetDefaultGroup(businessData, template, sourceFolderList,sourceSelectFolderParam, sourceDefaultGroupParam);
        }

        private void SetSelectFolder(FileBusinessData businessData,WELRITO.Data.BusinessData.TemplateBase template, Table2DInformation sourceFolderList, ParamInformation sourceSelectFolderParam)
        {
             var targetSelectFolderParam = template.GetParamBase(_selectedFolderParamId);
            if (null == targetSelectFolderParam)
                return;

            var noneValue = LanguagePackage.FindKey("None");
            // Comparing with the localized None text means a source value equal to the word None
            // in the current language counts as no selection.
            if (null == sourceFolderList || !sourceFolderList.TablesData.Any() || null == sourceSelectFolderParam || sourceSelectFolderParam.Value.Equals(noneValue))
            {
                SetParamValueToNone(targetSelectFolderParam);
                return;
            }
            //folderlist1-name
            var folderNames = sourceFolderList.TablesData.Select(p => p.Name).ToList();

            // Keys follow folder order: folders A and B with a source value of B give {-1: None,
            // 0: A, 1: B} and a ram value of 1.
            var choices = new Dictionary<string, string>{ { _noneValue.ToString(),noneValue} };
            for (int index = 0; index < folderNames.Count; index++)
            {
                choices.Add(index.ToString(), folderNames[index]);
            }

            targetSelectFolderParam.SetUiType(ParamUiType.Choice);
            targetSelectFolderParam.SetRange(choices, true);

            // IndexOf returns the first match, so with duplicate folder names the earlier folder
            // wins. A name not in the list keeps the choices but selects -1.
            var folderIndex = folderNames.IndexOf(sourceSelectFolderParam.Value);
            if (folderIndex < 0)
            {
                targetSelectFolderParam.SetRamValue(_noneValue.ToString());
                return;
            }

            targetSelectFolderParam.SetRamValue(folderIndex.ToString());
        }

        private void SetDefaultGroup(FileBusinessData businessData, WELRITO.Data.BusinessData.TemplateBase template, Table2DInformation sourceFolderList, ParamInformation sourceSelectFolderParam, ParamInformation sourceDefaultGroupParam)
        {
            var targetDefaultGroupParam = template.GetParamBase(_defaultGroupParamId);
            if (null == targetDefaultGroupParam)
                return;

            var noneValue = LanguagePackage.FindKey("None");
            if (null == sourceDefaultGroupParam || sourceDefaultGroupParam.Value.Equals(noneValue))
            {
                SetParamValueToNone(targetDefaultGroupParam);
                return;
            }

            //group list
            var sourceGroupList = businessData.TablesData.FirstOrDefault(p => p.BlockId == _groupListBlockId);
            // A default group only has meaning inside a selected folder, so this step needs the
            // group list, the folder list and a real folder selection.
            if (null == sourceGroupList || !sourceGroupList.TableData.Any() || null == sourceFolderList || !sourceFolderList.TablesData.Any() || null == sourceSelectFolderParam || sourceSelectFolderParam.Value.Equals(noneValue))
            {
                SetParamValueToNone(targetDefaultGroupParam);
                return;
            }
            //folderlist1-name
            var folderNames = sourceFolderList.TablesData.Select(p => p.Name).ToList();

            // The folder is located by name exactly as in SetSelectFolder, so both parameters
            // refer to the same page.
            var folderIndex = folderNames.IndexOf(sourceSelectFolderParam.Value);
            if (folderIndex < 0)
            {
                SetParamValueToNone(targetDefaultGroupParam);
                return;
            }

            var sourceFolderData=sourceFolderList.TablesData[folderIndex];
            // Group names come from two sources: column -15 of the folder page lists the groups
            // that folder uses, and column 893 of the group list gives each group's position.
            var sourceFolderGroupNames = GetAliases(sourceFolderData, _folderGroupNameId);
            var sourceGroupNames = GetAliases(sourceGroupList, _groupNameId);
            if (!sourceFolderGroupNames.Any() || !sourceGroupNames.Any())
            {
                SetParamValueToNone(targetDefaultGroupParam);
                return;
            }
            //from folder list group
            var choices = new Dictionary<string, string>{ { _noneValue.ToString(),noneValue} };
            foreach (var item in sourceFolderGroupNames)
            {
                var index = sourceGroupNames.IndexOf(item);  //index is default group id
                if (index >= 0)
                {
                    // If a folder lists the same group name twice, the repeated key keeps a
                    // single entry.
                    choices[index.ToString()] = item;
                }
            }
            
            targetDefaultGroupParam.SetUiType(ParamUiType.Choice);
            targetDefaultGroupParam.SetRange(choices, true);

            // The stored key is the default group's position in the full group list, the same
            // numbering as the choice keys; in the example above, a source value of G1 stores 0.
            var defaultGroupIndex = sourceGroupNames.IndexOf(sourceDefaultGroupParam.Value);
            if (defaultGroupIndex < 0)
            {
                targetDefaultGroupParam.SetRamValue(_noneValue.ToString());
                return;
            }

            targetDefaultGroupParam.SetRamValue(defaultGroupIndex.ToString());
        }


        /// <summary>
        /// set param choices to none,ramvalue to none
        /// </summary>
        /// <param name="param"></param>
        private void SetParamValueToNone(ParamBase param)
        {
            var choices = new Dictionary<string, string> { { _noneValue.ToString(), LanguagePackage.FindKey("None") } };
            param.SetUiType(ParamUiType.Choice);
            param.SetRange(choices, true);
            param.SetRamValue(_noneValue.ToString());
        }

        private List<string> GetAliases(TableInformation table,int aliasId)
        {
            var result = new List<string>();
            if (null == table || !table.TableData.Any())
                return result;

            //get first valid table data index
            var param = table.TableData.FirstOrDefault().GetParamInformation( aliasId);
            if (null == param)
                return result;
            // The column position is taken from the first row only and reused for every row, so
            // all rows must list their parameters in the same order. If the alias is the third
            // entry of row 0, entry 2 is read from each row.
            var index = table.TableData.FirstOrDefault().ParamsData.IndexOf(param);
            foreach (var groupItem in table.TableData)
            {
                //ignore the null value
                var aliasParam = groupItem.ParamsData[index];
                if (null != aliasParam)
                {
                    result.Add(aliasParam.Value);
                }
            }
            return result;
        }
    }
}
