/*
 * Reads UI group records and converts each to a DbUiGroup through DbDataConvert, with a lazily
 * created shared instance from GetInstance. FindGroup reuses LoadGroups, so each lookup rebuilds
 * the full list before searching. GroupDataIsValid checks a group's shape against its children.
 */
using System.Collections.Generic;
using System.Linq;
using DBService.DBData;
using XMLStudio.DBService.DAL.Entities;

namespace DBService.Services
{
    internal partial class GroupOperator : OperatorBase, IGroupOperator
    {
        private const int Up = 0;
        private const int Down = 1;

        private static GroupOperator _groupOperator;
        public static GroupOperator GetInstance()
        {
            if (_groupOperator == null)
            {
                _groupOperator = new GroupOperator();
            }
            return _groupOperator;
        }

        public ICollection<DbUiGroup> LoadGroups()
        {
            var result = new List<DbUiGroup>();
            var uiGroups = _entities.Query.QueryAllRecords<UiGroup>();

            foreach (var uiGroup in uiGroups)
            {
                if (uiGroup == null)
                {
                    continue;
                }
                result.Add(DbDataConvert.Convert(uiGroup));
            }

            return result;
        }

        public DbUiGroup FindGroup(int groupId)
        {
            // Returns null when no group has the id, and the first match if ids repeat.
            return LoadGroups().FirstOrDefault(x => x.Id == groupId);
        }

        /// <summary>
        /// 判断组是否合法
        /// </summary>
        private bool GroupDataIsValid(DbUiGroup group)
        {
            if (group == null)
            {
                return false;
            }

            if (group.Type == GroupType.Basic)
            {
                // Basic groups are leaves: any child at all makes the group invalid.
                return group.ChildGroups.Any() == false;
            }
             
            // Other types allow any children but at most one TableColoum; e.g. two TableColoum
            // children fail, while three Popup children pass.
            return group.ChildGroups.Count(x => x.Type == GroupType.TableColoum) <= 1;
        }
    }
}
