using System.Drawing;
using System.Drawing.Imaging;

namespace QualaRix.Properties
{
    /// <summary>
    /// The program's images: blank placeholders of the sizes the windows use (the top bar, the
    /// left menu's background, the floating window connected and not connected).
    /// </summary>
    public class Resources
    {
        public static Bitmap top
        {
            get { return Blank(1000, 70); }
        }

        public static Bitmap leftBackImg
        {
            get { return Blank(162, 630); }
        }

        public static Bitmap bg_xuanzhuan
        {
            get { return Blank(90, 90, Color.FromArgb(220, 46, 139, 87)); }
        }

        public static Bitmap bg_xuanzhuan1
        {
            get { return Blank(90, 90, Color.FromArgb(220, 128, 128, 128)); }
        }

        private static Bitmap Blank(int width, int height, Color? color = null)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(color ?? Color.FromArgb(255, 240, 240, 240));
            }
            return bitmap;
        }
    }
}
