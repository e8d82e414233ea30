/*
 * Contract for listing UI pages or finding one by id, as PageOperator does.
 */
using System.Collections.Generic;
using DBService.DBData;

namespace DBService.Services
{
	internal interface IPageOperator
	{
		DbUiPage FindUiPage(int pageId);
		ICollection<DbUiPage> LoadPages();
	}
}
