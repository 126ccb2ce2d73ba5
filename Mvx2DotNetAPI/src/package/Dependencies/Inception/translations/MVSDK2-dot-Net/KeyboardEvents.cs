using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{ 
    /// <summary>
    /// KeyDownEvent allows to create an instance of this kind of input event from C# managed code
    /// </summary>
    public class KeyDownEvent : InputEvent
    {
        /// <summary>
        /// The key code is passed to native code unchanged, with no range check. The native event
        /// is created before the base constructor takes ownership of it.
        /// </summary>
        public KeyDownEvent(int key)
            : base(Mvx2_KeyDownEvent_Create(key))
        {
        }

        [DllImport("Mvx2")]
        private static extern nint Mvx2_KeyDownEvent_Create(int key);
    }

    /// <summary>
    /// KeyUpEvent allows to create an instance of this kind of input event from C# managed code
    /// </summary>
    public class KeyUpEvent : InputEvent
    {
        /// <summary>
        /// Handles the key code the same way as KeyDownEvent.
        /// </summary>
        public KeyUpEvent(int key)
            : base(Mvx2_KeyUpEvent_Create(key))
        {
        }

        [DllImport("Mvx2")]
        private static extern nint Mvx2_KeyUpEvent_Create(int key);
    }
}
