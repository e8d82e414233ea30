/*
 * Third-level group kinds: Popup and TableColoum only, labelled as in GroupType.
 */
using DBService.Common;

namespace DBService.DBData
{
	/// <summary>
	/// 三级组类型
	/// </summary>
	public enum TableGroupType
	{
		[Display("双击弹出组")]
		Popup,
		[Display("表显示组")]
		TableColoum
	}
}
