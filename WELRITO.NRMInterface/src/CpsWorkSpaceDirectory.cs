/*
 * Selects which workspace directory the service's GetCpsWorkSpaceDirectoryPath returns.
 */
namespace WELRITO.NRMInterface
{
	public enum CpsWorkSpaceDirectory
	{
		Plug,
		Config,
		Template
	}
}
