/*
 * Declares a public contract for adding, changing, removing, reordering and loading DbUiCategory
 * records.
 */
using System.Collections.Generic;
using DBService.Common;
using DBService.DBData;
using DBService.DBUtils;

namespace DBService.Services
{
    public interface ICategoryOperator
    {
        /// <summary>
        /// The parent's type is a generic argument, and the signature puts no constraint on T.
        /// </summary>
        int AddCategory<T>(DbUiCategory category,T parent);
        int UpdateCategory(DbUiCategory category);
        int DeleteCategory(DbUiCategory category);
        int MoveUp(DbUiCategory category);
        int MoveDown(DbUiCategory category);

        ICollection<DbUiCategory> LoadbUiCategories();
    }
}
