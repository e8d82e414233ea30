/*
 * Reads all UI page records, skipping nulls, and converts them to DbUiPage objects; FindUiPage
 * searches that freshly loaded list by id.
 */
using System.Collections.Generic;
using System.Linq;
using DBService.DBData;
using XMLStudio.DBService.DAL.Entities;

namespace DBService.Services
{
	internal partial class PageOperator : OperatorBase, IPageOperator
	{
		private const int Up = 0;
		private const int Down = 1;

        public ICollection<DbUiPage> LoadPages()
        {
            var result = new List<DbUiPage>();
            var uiPages = _entities.Query.QueryAllRecords<UiPage>();

            foreach (var uiPage in uiPages)
            {
                if (uiPage == null)
                {
                    continue;
                }
                result.Add(DbDataConvert.Convert(uiPage));
            }

            return result;
        }

        public DbUiPage FindUiPage(int pageId)
        {
            // Each call converts the whole page table before searching; returns null when no page
            // has the id, the first match if ids repeat.
            return LoadPages().FirstOrDefault(x => x.Id == pageId);
        }
    }
}
