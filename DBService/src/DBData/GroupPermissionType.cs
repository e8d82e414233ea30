/*
 * Two group permission kinds, Nb and Ap, each carrying a Display name.
 */
using DBService.Common;

namespace DBService.DBData
{
	public enum GroupPermissionType
	{
		[Display("窄带组")]
		Nb,
		[Display("宽带组")]
		Ap
	}
}
