/*
 * Two page display kinds, Nb and Ap, each carrying a Display name.
 */
using DBService.Common;

namespace DBService.DBData
{
	/// <summary>
	/// 数据显示类型
	/// </summary>
	public enum PageDisplayType
	{
		[Display("窄带页面")]
		Nb,
		[Display("宽带页面")]
		Ap
	}
}
