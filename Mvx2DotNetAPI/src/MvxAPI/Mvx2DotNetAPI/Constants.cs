/*
 * Holds the native library name that every DllImport in this namespace binds to.
 */
namespace Mvx2API
{
  internal static class Constants
  {
    public const string INTEROP_DLL = "Mvx2";
  }
}
