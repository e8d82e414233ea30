/*
 * Refuses to delete folders from block 25 or 843 when parameter 4722 holds "2" and a deleted
 * table's name equals the UI value of parameter 4723. Every other case, including null inputs,
 * allows the deletion. Both parameters are looked up by id in the given template, and the single
 * check sits on a singleton created on first access.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.Helpers.Lorbeno
{
    public class TMODGNAToFolderDGNASpecifiedFolderHelper
    {
        private static TMODGNAToFolderDGNASpecifiedFolderHelper _instance;

        private const int DRANONOFolderBlockId = 25;
        private const int FavouriteFolderBlockId = 843;
        private const int DGNAToFolderParamId = 4722;
        private const int DGNASpecifiedFolderParamId = 4723;
        
        public static TMODGNAToFolderDGNASpecifiedFolderHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TMODGNAToFolderDGNASpecifiedFolderHelper();
                }
                return _instance;
            }
        }

        private TMODGNAToFolderDGNASpecifiedFolderHelper()
        {
        }

        public bool CanDeleteFolders(Table2dParam currentTable, ICollection<TableParam> deltables, TemplateBase curtemplate)
        {
            if (deltables == null || currentTable == null) return true;
            if (currentTable.BlockID != DRANONOFolderBlockId && currentTable.BlockID != FavouriteFolderBlockId)
            {
                return true;
            }

            ParamBase DGNASpecifiedFolderParam = curtemplate.FindParamBase(new List<int>() { DGNASpecifiedFolderParamId }).FirstOrDefault();

            var paramBases = curtemplate.FindParamBase(new List<int>() { DGNAToFolderParamId });
            // The && short-circuits, so the deleted tables are scanned only when the stored value
            // is exactly the text "2"; names are compared ordinally.
            if (paramBases.FirstOrDefault().Value == "2" // 发送到指定组             
                && deltables.Any(tb => tb.Name == DGNASpecifiedFolderParam.UiValue)) // 删除的也是指定组
            {
                return false;
            }

            return true;
        }
    }
}
