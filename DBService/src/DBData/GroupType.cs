using DBService.Common;

namespace DBService.DBData
{
	/// <summary>
	/// 分组类型
	/// </summary>
	public enum GroupType
	{
		/// <summary>
		/// Values are implicit from 0 in declaration order, so inserting a member shifts every
		/// later value.
		/// </summary>
		[Display("基本组")]
		Basic,
		[Display("一维组")]
		Table,
		[Display("二维组")]
		Table2D,
		[Display("表显示组")]
		TableColoum,
		[Display("双击弹出组")]
		Popup,
		[Display("附属组")]
		AttachParams,
		/// <summary>
		/// 双击弹出组 + 表显示组
		/// </summary>
		[Display("双击弹出组 + 表显示组")]
		TablePopupColoum,//一组双击组下面必须只有一个TableColoum组
		/// <summary>
		/// Groups whose parameters count as the parent's own (013 UiPageExtension.GetParamBase).
		/// Without a Display name they stay out of EnumDatas.GroupTypes.
		/// </summary>
		Param,
		SpecialParam,
		TitleParam,
		// the names the parameter editor (045) uses
		Ordinary = Basic, 一般区 = Basic, 表格区 = Table,
		// with no counterpart above
		dgPage = 100, gridPage, dgGroup, UiPage, Carousel, UI_LABEL, UI_VIRTUAL, GroupID, TwoDimens_Header,
	}
}
