/*
 * Static entry points that load native plugins, either all of those in a folder or a single one by
 * path, passing MVCommon.String native handles to the native loader.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
  public static class PluginsLoader
  {
    [DllImport(Constants.INTEROP_DLL, CharSet = CharSet.Ansi)]
    private static extern void Mvx2_PluginsLoader_LoadPluginsInFolder(IntPtr folder, bool checkCacheFile, bool storeCacheFile, bool checkSubfolders);

    [DllImport(Constants.INTEROP_DLL, CharSet = CharSet.Ansi)]
    private static extern void Mvx2_PluginsLoader_LoadPlugin(IntPtr pluginPath);

    /// <summary>
    /// With the defaults, no cache file is read or written and subfolders are searched.
    /// </summary>
    public static void LoadPluginsInFolder(MVCommon.String folder, bool checkCacheFile = false, bool storeCacheFile = false, bool checkSubfolders = true)
    {
      Mvx2_PluginsLoader_LoadPluginsInFolder(folder.nativeStringObject, checkCacheFile, storeCacheFile, checkSubfolders);
    }

    public static void LoadPlugin(MVCommon.String pluginPath)
    {
      Mvx2_PluginsLoader_LoadPlugin(pluginPath.nativeStringObject);
    }
  };
}
