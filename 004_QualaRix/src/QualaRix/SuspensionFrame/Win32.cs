/*
 * Gives the layered-window code one set of GDI and user32 entry points that works with or without
 * Windows. On Windows each wrapper forwards to its P/Invoke declaration. Elsewhere the calls are
 * emulated through a shared, locked map from fake DC numbers to selected bitmaps:
 * CreateCompatibleDC hands out a new number, SelectObject records the bitmap, UpdateLayeredWindow
 * reads it back and DeleteDC drops the entry. The emulation needs SelectObject on a DC before
 * UpdateLayeredWindow uses it, or the update returns false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace QualaRix.SuspensionFrame
{
    /// <summary>
    /// GDI and user32 calls for a layered window drawn from a 32-bit bitmap with per-pixel alpha.
    /// </summary>
    public class Win32
    {
        public const byte AC_SRC_OVER = 0x00;
        /// <summary>
        /// AC_SRC_ALPHA in BLENDFUNCTION.AlphaFormat asks for the source bitmap's per-pixel alpha,
        /// and ULW_ALPHA tells UpdateLayeredWindow to apply that blend function.
        /// </summary>
        public const byte AC_SRC_ALPHA = 0x01;
        public const int ULW_ALPHA = 0x00000002;

        /// <summary>
        /// Sequential layout makes this match the native POINT, two 32-bit ints, so it can be
        /// passed by ref.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Point
        {
            public int x;
            public int y;

            public Point(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct Size
        {
            public int cx;
            public int cy;

            public Size(int cx, int cy)
            {
                this.cx = cx;
                this.cy = cy;
            }
        }

        /// <summary>
        /// Pack = 1 keeps the four bytes in native BLENDFUNCTION order with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BLENDFUNCTION
        {
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;
        }

        internal static readonly bool OnWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        // Off Windows there is no user32 or gdi32: a memory DC is a number that remembers the
        // bitmap selected into it, and UpdateLayeredWindow shows that bitmap as the form's
        // background at the given place and size (without per-pixel alpha).
        private static readonly Dictionary<IntPtr, IntPtr> selected = new Dictionary<IntPtr, IntPtr>();
        /// <summary>
        /// Interlocked.Increment makes the first fake DC 1, so an emulated DC is not IntPtr.Zero
        /// and two threads never get the same number.
        /// </summary>
        private static int lastDC;

        public static bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref Point pptDst, ref Size psize, IntPtr hdcSrc, ref Point pprSrc, int crKey, ref BLENDFUNCTION pblend, int dwFlags)
        {
            if (OnWindows)
            {
                return NativeUpdateLayeredWindow(hwnd, hdcDst, ref pptDst, ref psize, hdcSrc, ref pprSrc, crKey, ref pblend, dwFlags);
            }
            IntPtr bitmap;
            var form = Control.FromHandle(hwnd) as Form;
            lock (selected)
            {
                // False when the handle is not a form of this process or nothing was selected into
                // the source DC; pprSrc, crKey, pblend and dwFlags are not used on this path.
                if (form == null || !selected.TryGetValue(hdcSrc, out bitmap))
                {
                    return false;
                }
            }
            var old = form.BackgroundImage;
            form.BackgroundImage = Image.FromHbitmap(bitmap);
            form.Location = new System.Drawing.Point(pptDst.x, pptDst.y);
            form.Size = new System.Drawing.Size(psize.cx, psize.cy);
            // The old background is disposed only after the new one is set, so the form never
            // points at a disposed image.
            if (old != null)
            {
                old.Dispose();
            }
            return true;
        }

        public static IntPtr GetDC(IntPtr hWnd)
        {
            // IntPtr.Zero is enough off Windows because the emulated CreateCompatibleDC ignores
            // its argument.
            return OnWindows ? NativeGetDC(hWnd) : IntPtr.Zero;
        }

        public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
        {
            return OnWindows ? NativeReleaseDC(hWnd, hDC) : 1;
        }

        public static IntPtr CreateCompatibleDC(IntPtr hDC)
        {
            return OnWindows ? NativeCreateCompatibleDC(hDC) : new IntPtr(Interlocked.Increment(ref lastDC));
        }

        public static bool DeleteDC(IntPtr hdc)
        {
            if (OnWindows)
            {
                return NativeDeleteDC(hdc);
            }
            lock (selected)
            {
                // False when the DC never had an object selected into it.
                return selected.Remove(hdc);
            }
        }

        public static IntPtr SelectObject(IntPtr hDC, IntPtr hObject)
        {
            if (OnWindows)
            {
                return NativeSelectObject(hDC, hObject);
            }
            IntPtr old;
            lock (selected)
            {
                // Returns the previously selected handle, or IntPtr.Zero on first use, matching
                // the native habit of handing back the old object.
                selected.TryGetValue(hDC, out old);
                selected[hDC] = hObject;
            }
            return old;
        }

        /// <summary>
        /// Off Windows a bitmap handle from GetHbitmap is a GDI+ image.
        /// </summary>
        public static bool DeleteObject(IntPtr hObject)
        {
            // GdipDisposeImage returns status 0 (Ok) on success.
            return OnWindows ? NativeDeleteObject(hObject) : GdipDisposeImage(hObject) == 0;
        }

        /// <summary>
        /// The Native names keep the public wrappers' names free; SetLastError lets callers read
        /// the error with Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "UpdateLayeredWindow", ExactSpelling = true, SetLastError = true)]
        private static extern bool NativeUpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref Point pptDst, ref Size psize, IntPtr hdcSrc, ref Point pprSrc, int crKey, ref BLENDFUNCTION pblend, int dwFlags);

        [DllImport("user32.dll", EntryPoint = "GetDC", ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr NativeGetDC(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "ReleaseDC", ExactSpelling = true)]
        private static extern int NativeReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC", ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr NativeCreateCompatibleDC(IntPtr hDC);

        [DllImport("gdi32.dll", EntryPoint = "DeleteDC", ExactSpelling = true, SetLastError = true)]
        private static extern bool NativeDeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll", EntryPoint = "SelectObject", ExactSpelling = true)]
        private static extern IntPtr NativeSelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("gdi32.dll", EntryPoint = "DeleteObject", ExactSpelling = true, SetLastError = true)]
        private static extern bool NativeDeleteObject(IntPtr hObject);

        [DllImport("gdiplus.dll")]
        private static extern int GdipDisposeImage(IntPtr image);
    }
}
