/*
 * Contract that AppearanceModelOperator fulfils: look up one appearance model by id or load all.
 */
using System.Collections.Generic;
using DBService.DBData;

namespace DBService.Services
{
	internal interface IAppearanceModelOperator
	{
		DbAppearanceModel FindAppearanceModel(int appearanceModelId);
		ICollection<DbAppearanceModel> LoadAppearanceModels();
	}
}
