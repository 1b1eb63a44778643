/*
 * Captures what a hosted web browser control currently displays and returns it as a scaled-down
 * image. OLE draws the control's content into a bitmap the size of the control, which is then
 * resampled to the requested size, with a wait cursor shown throughout.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace fub
{
    public static class WebThumbnail
    {
        [DllImport("ole32.dll", EntryPoint = "OleDraw")]
        private static extern int OleDraw(IntPtr pUnk, Int32 dwAspect, IntPtr hdcDraw, ref Rectangle lprcBounds);

        /// <summary>
        /// The caller owns and must dispose the returned image; the full-size bitmap is disposed
        /// here.
        /// </summary>
        public static Image GetWebBrowserImage(AxSHDocVw.AxWebBrowser browser, Size size)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                // The bitmap matches the control's current pixel size, so a zero width or height
                // makes the Bitmap constructor throw.
                using (Bitmap bmp = new Bitmap(browser.Width, browser.Height))
                {
                    using (Graphics gSource = Graphics.FromImage(bmp))
                    {
                        // Get an IUnknown for the WebBrowser
                        IntPtr pUnk = Marshal.GetIUnknownForObject(browser.GetOcx());

                        // Get the native device context associated with the graphics object.
                        // You must "release" this hDC when you are done using it.
                        IntPtr hdcDraw = gSource.GetHdc();

                        Rectangle drawnRect = new Rectangle(0, 0, bmp.Width, bmp.Height); ;

                        // DVASPECT_CONTENT = 0x00000001
                        OleDraw(pUnk, 1, hdcDraw, ref drawnRect);

                        // Releasing the reference that GetIUnknownForObject added, and returning
                        // the device context, must both happen before the Graphics is disposed.
                        Marshal.Release(pUnk);
                        gSource.ReleaseHdc(hdcDraw);
                    }

                    // Not wrapped in using because it is returned. The width and height scale
                    // independently, so 800x600 drawn at 200x200 becomes distorted.
                    Bitmap bmpThumb = new Bitmap(size.Width, size.Height);
                    using (Graphics gThumb = Graphics.FromImage(bmpThumb))
                    {
                        gThumb.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        gThumb.DrawImage(bmp, 0, 0, size.Width, size.Height);
                    }

                    return bmpThumb;
                }
            }
            finally
            {
                // Runs even when drawing throws, so the wait cursor is never left showing.
                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }
        }
    }
}
