/*
 * Loads every UI category record and converts each to a DbUiCategory via DbDataConvert; unlike the
 * neighbouring operators it offers no lookup by id and no GetInstance.
 */
using System.Collections.Generic;
using XMLStudio.DBService.DAL.Entities;
using DBService.DBData;

namespace DBService.Services
{
	internal class CategoryOperator : OperatorBase, ICategoryOperator
	{
		private const int Up = 0;
		private const int Down = 1;

        public ICollection<DbUiCategory> LoadbUiCategories()
        {
            var result = new List<DbUiCategory>();
            // Records keep the store's order and null entries are skipped.
            var uiCategories = _entities.Query.QueryAllRecords<UiCategory>();

            foreach (var uiCategory in uiCategories)
            {
                if (uiCategory == null)
                {
                    continue;
                }
                result.Add(DbDataConvert.Convert(uiCategory));
            }

            return result;
        }

	    public CategoryOperator()
		{

		}
		
	}
}
