/*
 * Second-level group kinds, a three-member subset of GroupType with the same display labels.
 */
using DBService.Common;

namespace DBService.DBData
{
	/// <summary>
	/// 二级组类型
	/// </summary>
	public enum Table2DGroupType
	{
		[Display("双击弹出组")]
		Popup,
		[Display("附属组")]
		AttachParams,
		[Display("表显示组")]
		TableColoum
	}
}
