using System;

namespace MVCommon
{
  /// <summary>
  /// A native guid alias database; the native side keeps it.
  /// </summary>
  public class GuidAliasDatabase : NativeObjectHolder
  {
    public GuidAliasDatabase(IntPtr nativeGuidAliasDatabase)
      : base(nativeGuidAliasDatabase)
    {
    }

    /// <summary>
    /// Empty: disposing never frees the native database.
    /// </summary>
    protected override void DestroyNativeObject()
    {
    }
  }
}
