/*
 * Creates on first access a ResourceManager over this assembly, with its base name taken from
 * StringTable. After that the same instance is returned. Culture is only stored here and is not
 * used by this code.
 */
using System.CodeDom.Compiler;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
internal sealed class StringResources
{
  private static ResourceManager resourceManager;
  private static CultureInfo resourceCulture;
  internal StringResources()
  {
  }
  public static ResourceManager ResourceManager
  {
    get
    {
      if (object.ReferenceEquals(resourceManager, null))
      {
        resourceManager = new ResourceManager(StringTable.Get(746927545), typeof(StringResources).Assembly);
      }
      return resourceManager;
    }
  }
  public static CultureInfo Culture
  {
    get
    {
      return resourceCulture;
    }
    set
    {
      resourceCulture = value;
    }
  }
}
