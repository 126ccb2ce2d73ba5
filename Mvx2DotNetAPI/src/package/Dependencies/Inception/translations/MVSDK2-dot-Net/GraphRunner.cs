/*
 * Abstract base for wrappers around a native graph runner: it deletes the native runner in
 * DestroyNativeObject and can report the runner's source as a SourceInfo.
 */
using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
    /// <summary>
    /// GraphRunner allows to get read access to this object from C# managed code.
    /// </summary>
    public abstract class GraphRunner : MVCommon.NativeObjectHolder
    {
        protected GraphRunner(nint nativeObject)
            : base(nativeObject)
        {
        }

        protected override void DestroyNativeObject()
        {
            Mvx2_GraphRunner_Delete(nativeObject);
        }

        public SourceInfo GetSourceInfo()
        {
            nint nativeSourceInfoObject = Mvx2_GraphRunner_GetSourceInfo(nativeObject);
            // A zero pointer from native code becomes null, so callers must check the result;
            // otherwise each call wraps the pointer in a new SourceInfo.
            if (nativeSourceInfoObject == IntPtr.Zero)
            {
                return null;
            }
            return new SourceInfo(nativeSourceInfoObject);
        }

        [DllImport("Mvx2")]
        private static extern void Mvx2_GraphRunner_Delete(nint nativeObject);

        [DllImport("Mvx2")]
        private static extern nint Mvx2_GraphRunner_GetSourceInfo(nint nativeObject);
    }
}
