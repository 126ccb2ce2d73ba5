/*
 * Static access to process-wide native settings: the logger instance, the GUID alias database, and
 * the application's executable path and directory. Logger reads map a zero pointer to null, and
 * writes map null to the native reset call. The alias database wrapper is created on first read
 * and cached in a static field. The path getters wrap a fresh native string on each call.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
  public static class Utils
  {
    [DllImport(Constants.INTEROP_DLL)]
    private static extern void Mvx2_Utils_SetMVXLoggerInstance(IntPtr logger);

    [DllImport(Constants.INTEROP_DLL)]
    private static extern void Mvx2_Utils_ResetMVXLoggerInstance();

    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_Utils_GetMVXLoggerInstance();

    public static MVCommon.Logger MVXLoggerInstance
    {
      get
      {
        // Each read builds a new Logger wrapper around the native pointer, so two reads return
        // different managed objects.
        IntPtr loggerInstance = Mvx2_Utils_GetMVXLoggerInstance();
        if (loggerInstance == IntPtr.Zero)
        {
          return null;
        }

        return new MVCommon.Logger(loggerInstance);
      }

      set
      {
        // Null resets the native logger instead of passing a zero handle.
        if (value == null)
        {
          Mvx2_Utils_ResetMVXLoggerInstance();
        }
        else
        {
          Mvx2_Utils_SetMVXLoggerInstance(value.nativeLoggerObject);
        }
      }
    }

    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_Utils_GetMVXGuidAliasDatabase();

    private static MVCommon.GuidAliasDatabase m_mvxGuidAliasDatabase;
    public static MVCommon.GuidAliasDatabase MVXGuidAliasDatabase
    {
      get
      {
        // Created on first read and reused afterwards, so the native pointer is fetched only once.
        if (m_mvxGuidAliasDatabase == null)
          m_mvxGuidAliasDatabase = new MVCommon.GuidAliasDatabase(Mvx2_Utils_GetMVXGuidAliasDatabase());

        return m_mvxGuidAliasDatabase;
      }
    }

    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_Utils_GetAppExeFilePath();

    public static MVCommon.String GetAppExeFilePath()
    {
      // A new MVCommon.String is made on every call.
      return new MVCommon.String(Mvx2_Utils_GetAppExeFilePath());
    }

    [DllImport(Constants.INTEROP_DLL)]
    private static extern IntPtr Mvx2_Utils_GetAppExeDirectory();

    public static MVCommon.String GetAppExeDirectory()
    {
      return new MVCommon.String(Mvx2_Utils_GetAppExeDirectory());
    }
  }
}
