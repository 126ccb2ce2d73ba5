using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
    /// <summary>
    /// InputEvent allows to get read access to this object from C# managed code
    /// </summary>
    public abstract class InputEvent : MVCommon.NativeObjectHolder
    {
        /// <summary>
        /// Exposes the raw native pointer publicly. The pointer is valid only until this wrapper
        /// destroys its native object.
        /// </summary>
        public nint nativeEventObject
        {
            get
            {
                return nativeObject;
            }
        }

        protected InputEvent(nint nativeObject)
            : base(nativeObject)
        {
        }

        protected override void DestroyNativeObject()
        {
            Mvx2_InputEvent_Delete(nativeObject);
        }

        [DllImport("Mvx2")]
        private static extern void Mvx2_InputEvent_Delete(nint nativeObject);
    }
}
