/*
 * Contract for loading all UI categories, implemented by CategoryOperator.
 */
using System.Collections.Generic;
using DBService.DBData;

namespace DBService.Services
{
	internal interface ICategoryOperator
	{
        ICollection<DbUiCategory> LoadbUiCategories();
    }
}
