/*
 * First-level group kinds, repeating the first three GroupType names and display labels.
 */
using DBService.Common;

namespace DBService.DBData
{
	/// <summary>
	/// 一级组组类型
	/// </summary>
	public enum ParentGroupType
	{
		[Display("基本组")]
		Basic,
		[Display("一维组")]
		Table,
		[Display("二维组")]
		Table2D
	}
}
