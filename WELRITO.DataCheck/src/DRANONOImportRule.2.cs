/*
 * Import rule 5004, using ImportRuleBase's import steps unchanged.
 */
using WELRITO.Data;

namespace WELRITO.DataCheck
{
	public class DRANONOImportRule : ImportRuleBase
	{
		public override int Rule
		{
			get
			{
				return 5004;
			}
		}
	}
}
