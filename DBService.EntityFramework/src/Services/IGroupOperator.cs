/*
 * Declares an internal contract for managing DbUiGroup records, including reordering, lookup by
 * integer id and loading all groups.
 */
using System.Collections.Generic;
using DBService.Common;
using DBService.DBData;
using DBService.DBUtils;

namespace DBService.Services
{
    interface IGroupOperator
    {
        /// <summary>
        /// A new group is added under a page given by its integer id.
        /// </summary>
        int AddGroup(DbUiGroup uiGroup,int parentPageId);
        int UpdateGroup(DbUiGroup uiGroup);
        int DeleteGroup(DbUiGroup uiGroup);
        int MoveUp(DbUiGroup uiGroup);
        int MoveDown(DbUiGroup uiGroup);
        DbUiGroup FindGroup(int groupId);

        ICollection<DbUiGroup> LoadGroups();
    }
}
