/*
 * Renames one parameter inside a named group of a FileData. It picks the alias set that matches
 * the file's language, finds the first group with the group alias, and collects that group's
 * parameters whose alias is in the inherited alias list. It then sets the alias of the match at
 * Position. Any missing input or an out-of-range position makes it return without changing
 * anything.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    /// <summary>数据项替换（根据组位置&数据项别名）的参数处理
    /// </summary>
    public class CommonParamNamePretreatment : ConfigPretreatmentBase
    {
        public string GroupAliasCn { get; set; }
        public string GroupAliasEn { get; set; }
        public string DestAliasCn { get; set; }
        public string DestAliasEn { get; set; }
        /// <summary>
        /// Zero-based index counted only among matching parameters. Negative values are ignored.
        /// </summary>
        public int Position { get; set; }

        public override void Pretreatment(FileData fileData)
        {
            if (fileData == null ||
               fileData.Groups == null || !fileData.Groups.Any())
            {
                return;
            }

            if (Position < 0)
            {
                return;
            }

            List<string> paramAliass = null;
            string groupAlias = null;
            string destAlias = null;

            // Only Chinese and English are handled. Any other language leaves the aliases null, so
            // the check below returns.
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                paramAliass = AliasCn;
                groupAlias = GroupAliasCn;
                destAlias = DestAliasCn;
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                paramAliass = AliasEn;
                groupAlias = GroupAliasEn;
                destAlias = DestAliasEn;
            }

            if (paramAliass == null || !paramAliass.Any() || groupAlias == null || string.IsNullOrEmpty(destAlias))
            {
                return;
            }

            GroupData groupData = fileData.Groups.FirstOrDefault(p => groupAlias == p.Alias);
            if (groupData == null)
            {
                return;
            }

            // Matches keep the group's order. With aliases {A,B} and params A,X,B,A, the matches
            // are A,B,A, so Position 2 renames the second A.
            List<ParamData> searchList = groupData.Params.FindAll(p => paramAliass.Contains(p.Alias));
            if (Position >= searchList.Count)
            {
                return;
            }

            searchList[Position].Alias = destAlias;
        }
    }
}
