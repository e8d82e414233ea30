/*
 * Bridges business data and spreadsheet sheets through the shared AliasMapHelper. Both mapping
 * entry points first load the template's aliases into that helper and then walk the
 * FileBusinessData. MapToFileData renames entries by id and flattens them into SheetInfo lists.
 * MapBusinessDataIds resolves display names back to ids for a template type chosen from the
 * template's Type and SubType. GetTerminalData reads one terminal value out of a group by alias,
 * and one process-wide instance is reached through Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Plug.Excle.IService;
using WELRITO.BusinessData;
using WELRITO.DataMapService.Extensions;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataMapService
{
    public class DataMapServer
    {
        private static DataMapServer _instance = null;
        private static object _thisLock = new object();

        public static DataMapServer Instance
        { 
            get
            {
                // Double-checked creation: the outer test skips the lock once the instance exists,
                // and the inner test stops a second thread that also saw null from building
                // another instance after the first one releases the lock.
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DataMapServer();
                        }
                    }
                }
                return _instance;
            }
        }

        public List<SheetInfo> MapToFileData(FileBusinessData data,TemplateBase template)
        {
            // Null input gives null here, not the empty list that ToSheetList returns for null
            // data.
            if (data == null||template==null) return null;
            // Aliases must be loaded first, because every alias lookup in MapBusinessDataAliases
            // and ToSheetList goes through this shared helper.
            AliasMapHelper.Instance.LoadTemplateAliasData(template);
            data.MapBusinessDataAliases();
            return data.ToSheetList();
        }

        public string GetTerminalData(Group group, int terminalDataType)
        {
            if (group == null || !group.ParamInfos.Any())
                return string.Empty;
            // Only a group whose name is the terminal information alias is searched, and every
            // failed check in this method yields an empty string rather than null.
            if (!AliasMapHelper.Instance.IsTerminalInformationAlias(group.Name))
            {
                return string.Empty;
            }
            // Casting an int to an enum never fails, so the number is checked first; otherwise an
            // undefined value would reach the alias lookup.
            if (!Enum.IsDefined(typeof(TerminalDataAliasType), terminalDataType))
                return string.Empty;

            TerminalDataAliasType type = (TerminalDataAliasType)terminalDataType;
            // The first parameter whose name matches the alias for the requested type wins, and
            // later duplicates are ignored.
            var item = group.ParamInfos.FirstOrDefault(p => AliasMapHelper.Instance.IsTerminalDataAlias(p.Name, type));

            if (item == null)
            {
                return string.Empty;
            }
            return item.Value;
        }

        public void MapBusinessDataIds(FileBusinessData businessData, TemplateBase template)
        {
            if (businessData == null || template == null) return;
            AliasMapHelper.Instance.LoadTemplateAliasData(template);
            var type = GetMapTemplateType(template);
            businessData.MapBusinessDataIds(type);
        }

        /// <summary>
        /// Only these Type/SubType pairs are recognised, and the comparisons are case-sensitive.
        /// For example, Type "IXSANIX" with SubType "QEU" gives QEU. Lorbeno ignores SubType, and every
        /// other pair gives None.
        /// </summary>
        private TemplateType GetMapTemplateType(TemplateBase template)
        {
            if (template == null)
            {
                return TemplateType.None;
            }
            if ("IXSANIX" == template.Type && "IXSANIX" == template.SubType)
            {
                return TemplateType.IXSANIX;
            }
            if ("IXSANIX" == template.Type && "QEU" == template.SubType)
            {
                return TemplateType.QEU;
            }
            else if("Lorbeno"==template.Type)
            {
                return TemplateType.Lorbeno;
            }
            return TemplateType.None;
        }
    }
}
