/*
 * Names the native library that all the interop declarations load from.
 */
namespace Mvx2BasicIO
{
    static class Constants
    {
        public  const string INTEROP_DLL = "Mvx2BasicIO";
    }
}
