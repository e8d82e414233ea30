/*
 * Declares an internal contract, since it has no access modifier, for adding, finding by integer
 * id, deleting, updating, reordering and loading DbAppearanceModel records.
 */
using System.Collections.Generic;
using DBService.Common;
using DBService.DBUtils;
using DBService.DBData;

namespace DBService.Services
{
    interface IAppearanceModelOperator
    {
        int AddAppearanceModel(DbAppearanceModel dbAppearanceModel);
        DbAppearanceModel FindAppearanceModel(int appearanceModelId);
        int DeleteAppearanceModel(DbAppearanceModel appearanceModel);
        int UpdateAppearanceModel(DbAppearanceModel dbAppearanceModel);
        /// <summary>
        /// MoveUp and MoveDown take the whole model, not its id.
        /// </summary>
        int MoveUp(DbAppearanceModel dbAppearanceModel);
        int MoveDown(DbAppearanceModel dbAppearanceModel);

        ICollection<DbAppearanceModel> LoadAppearanceModels();
    }
}
