/*
 * Reads appearance-model records from the inherited entity store and hands them out as
 * DbAppearanceModel objects built by DbDataConvert. Each call queries the records again, so
 * nothing is cached here.
 */
using System.Collections.Generic;
using System.Linq;
using DBService.DBData;
using XMLStudio.DBService.DAL.Entities;

namespace DBService.Services
{
	internal class AppearanceModelOperator : OperatorBase, IAppearanceModelOperator
	{
		private const int Up = 0;
		private const int Down = 1;

		private static AppearanceModelOperator _appearanceModelOperator;
		public AppearanceModelOperator()
		{

		}
		/// <summary>
		/// Creates the shared instance on the first call and returns that same object afterwards;
		/// the public constructor still lets other code build separate instances.
		/// </summary>
		public static AppearanceModelOperator GetInstance()
		{
			if (_appearanceModelOperator == null)
			{
				_appearanceModelOperator = new AppearanceModelOperator();
			}
			return _appearanceModelOperator;
		}

		public DbAppearanceModel FindAppearanceModel(int appearanceModelId)
		{
            // Returns null when no record has the given id; the first match wins if ids repeat.
            var uiAppearanceModel = _entities.Query.QueryAllRecords<UiAppearanceModel>().FirstOrDefault(x => x.Id == appearanceModelId);
            if (uiAppearanceModel == null)
            {
                return null;
            }
            return DbDataConvert.Convert(uiAppearanceModel);
		}
        public ICollection<DbAppearanceModel> LoadAppearanceModels()
        {
            var result = new List<DbAppearanceModel>();
            // The result follows the records' Index order, and null records are skipped rather
            // than converted.
            var uiAppearanceModels = _entities.Query.QueryAllRecords<UiAppearanceModel>().OrderBy(x => x.Index);
            foreach (var uiAppearanceModel in uiAppearanceModels)
            {
                if (uiAppearanceModel == null)
                {
                    continue;
                }
                result.Add(DbDataConvert.Convert(uiAppearanceModel));
            }

            return result;
        }
    }
}
