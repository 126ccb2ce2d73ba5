using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{
    /// <summary>
    /// Graph allows to get read access to this object from C# managed code
    /// </summary>
    public class Graph : MVCommon.NativeObjectHolder
    {
        internal nint nativeGraphObject
        {
            get
            {
                return nativeObject;
            }
        }

        /// <summary>
        /// This constructor is internal, so only SDK code wraps a native graph. The instance owns
        /// the handle and deletes it in DestroyNativeObject.
        /// </summary>
        internal Graph(nint nativeObject)
            : base(nativeObject)
        {
        }

        protected override void DestroyNativeObject()
        {
            Mvx2_Graph_Delete(nativeObject);
        }

        [DllImport("Mvx2")]
        private static extern void Mvx2_Graph_Delete(nint nativeObject);
    }
}
