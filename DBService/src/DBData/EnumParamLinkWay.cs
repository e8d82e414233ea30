/*
 * Names how a parameter takes part in a link, from none to bidirectional.
 */
namespace DBService.DBData
{
	public enum EnumParamLinkWay
	{
		None = 0,
		InitiativeLink = 1,
		PassivityLink = 2,
		BidirectionalLink = 3

	}
}
