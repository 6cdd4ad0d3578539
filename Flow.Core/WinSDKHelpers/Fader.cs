namespace Flow.Core.WinSDKHelpers
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;

    public class Fader
    {
        private const int WCA_ACCENT_POLICY = 19;
        private const int ACCENT_DISABLED = 0;
        private const int ACCENT_ENABLE_BLURBEHIND = 3;

        /// <summary>
        /// The layout must match the native structure: four 4-byte ints in this order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct AccentPolicy
        {
            public int AccentState;
            public int AccentFlags;
            public int GradientColor;
            public int AnimationId;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WindowCompositionAttributeData
        {
            public int Attribute;
            /// <summary>
            /// Points to an unmanaged copy of AccentPolicy. SizeOfData is its byte count.
            /// </summary>
            public IntPtr Data;
            public int SizeOfData;
        }

        [DllImport("user32.dll")]
        private static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WindowCompositionAttributeData data);

        /// <summary>
        /// Turns the blur behind the window on or off.
        /// </summary>
        public void EnableBlur(Window window, bool enable)
        {
            var accent = new AccentPolicy { AccentState = enable ? ACCENT_ENABLE_BLURBEHIND : ACCENT_DISABLED };
            // 4 ints × 4 bytes = 16.
            int size = Marshal.SizeOf(accent);
            IntPtr accentPtr = Marshal.AllocHGlobal(size);
            try
            {
                // fDeleteOld is false because the block is freshly allocated and holds nothing to
                // release.
                Marshal.StructureToPtr(accent, accentPtr, false);
                var data = new WindowCompositionAttributeData { Attribute = WCA_ACCENT_POLICY, Data = accentPtr, SizeOfData = size };
                // Handle is zero until the window's source exists, so call this once the window
                // has been shown or its source has been initialized.
                SetWindowCompositionAttribute(new WindowInteropHelper(window).Handle, ref data);
            }
            finally
            {
                // Freed in finally, so the block is released even when the call throws.
                Marshal.FreeHGlobal(accentPtr);
            }
        }
    }
}
