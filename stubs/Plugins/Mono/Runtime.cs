// Stand-in for Mono's runtime hook Mono.Runtime: .NET installs its own signal handling, so there is
// nothing to install.
namespace Mono
{
	public static class Runtime
	{
		public static void InstallSignalHandlers()
		{
		}
	}
}
