/*
 * Import rule 5003, using ImportRuleBase's import steps unchanged.
 */
using WELRITO.Data;

namespace WELRITO.DataCheck
{
	public class DMOImportRule : ImportRuleBase
	{
		public override int Rule
		{
			get
			{
				return 5003;
			}
		}
	}
}
