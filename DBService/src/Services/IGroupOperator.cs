/*
 * Contract for listing UI groups or finding one by id, as GroupOperator does.
 */
using System.Collections.Generic;
using DBService.DBData;

namespace DBService.Services
{
	internal interface IGroupOperator
	{
		DbUiGroup FindGroup(int groupId);
		ICollection<DbUiGroup> LoadGroups();
	}
}
