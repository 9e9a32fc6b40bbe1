using System.Resources;

namespace EvreRex
{
	/// <summary>
	/// Gives the wheel its texts (exception and message strings) from ResourceProvider.resx, which
	/// the build embeds under the root namespace and the file's folder path:
	/// EvreRex.src.EvreRex.ResourceProvider.resources.
	/// </summary>
	internal static class ResourceProvider
	{
		private static ResourceManager resourceManager;

		public static ResourceManager GetResourceManager()
		{
			if( resourceManager == null )
			{
				resourceManager = new ResourceManager( "EvreRex.src.EvreRex.ResourceProvider", typeof( ResourceProvider ).Assembly );
			}
			return resourceManager;
		}
	}
}
