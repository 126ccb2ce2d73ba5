using System;
using System.Runtime.InteropServices;

namespace Mvx2API
{ 
    /// <summary>
    /// MouseDownEvent allows to create an instance of this kind of input event from C# managed code
    /// </summary>
    public class MouseDownEvent : InputEvent
    {
        /// <summary>
        /// The button code and the x, y position are passed to native code unchanged. No range or
        /// sign check is made here, so negative coordinates reach the native side as they are.
        /// </summary>
        public MouseDownEvent(int button, int x, int y)
            : base(Mvx2_MouseDownEvent_Create(button, x, y))
        {
        }

        [DllImport("Mvx2")]
        private static extern nint Mvx2_MouseDownEvent_Create(int button, int x, int y);
    }

    /// <summary>
    /// MouseUpEvent allows to create an instance of this kind of input event from C# managed code
    /// </summary>
    public class MouseUpEvent : InputEvent
    {
        /// <summary>
        /// Takes the same arguments as MouseDownEvent, with no checks.
        /// </summary>
        public MouseUpEvent(int button, int x, int y)
            : base(Mvx2_MouseUpEvent_Create(button, x, y))
        {
        }

        [DllImport("Mvx2")]
        private static extern nint Mvx2_MouseUpEvent_Create(int button, int x, int y);
    }

    /// <summary>
    /// MouseDoubleClickEvent allows to create an instance of this kind of input event from C# managed code
    /// </summary>
    public class MouseDoubleClickEvent : InputEvent
    {
        /// <summary>
        /// Takes the same arguments as MouseDownEvent, with no checks.
        /// </summary>
        public MouseDoubleClickEvent(int button, int x, int y)
            : base(Mvx2_MouseDoubleClickEvent_Create(button, x, y))
        {
        }

        [DllImport("Mvx2")]
        private static extern nint Mvx2_MouseDoubleClickEvent_Create(int button, int x, int y);
    }

    /// <summary>
    /// MouseMoveEvent allows to create an instance of this kind of input event from C# managed code
    /// </summary>
    public class MouseMoveEvent : InputEvent
    {
        /// <summary>
        /// Carries only a position and has no button argument.
        /// </summary>
        public MouseMoveEvent(int x, int y)
            : base(Mvx2_MouseMoveEvent_Create(x, y))
        {
        }

        [DllImport("Mvx2")]
        private static extern nint Mvx2_MouseMoveEvent_Create(int x, int y);
    }

    /// <summary>
    /// MouseWheelEvent allows to create an instance of this kind of input event from C# managed code
    /// </summary>
    public class MouseWheelEvent : InputEvent
    {
        /// <summary>
        /// delta is a float, so fractional wheel steps are kept. Its sign and scale are passed
        /// through exactly as the caller gives them.
        /// </summary>
        public MouseWheelEvent(float delta, int x, int y)
            : base(Mvx2_MouseWheelEvent_Create(delta, x, y))
        {
        }

        [DllImport("Mvx2")]
        private static extern nint Mvx2_MouseWheelEvent_Create(float delta, int x, int y);
    }
}
