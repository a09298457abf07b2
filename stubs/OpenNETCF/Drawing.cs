// Stand-in for OpenNETCF's imaging API (OpenNETCF.Drawing.Imaging), which wraps the phone's
// Imaging library: a thumbnail is the picture from a stream scaled to a size, as a Bitmap.
using System.Drawing;
using System.IO;

namespace OpenNETCF.Drawing.Imaging
{
    public interface IBitmapImage
    {
    }

    public static class ImageUtils
    {
        class BitmapImage : IBitmapImage
        {
            public Bitmap Bitmap;
        }

        public static IBitmapImage CreateThumbnail(Stream stream, Size size)
        {
            using (Image source = Image.FromStream(stream))
            {
                Bitmap thumbnail = new Bitmap(size.Width, size.Height);
                using (Graphics g = Graphics.FromImage(thumbnail))
                    g.DrawImage(source, 0, 0, size.Width, size.Height);
                return new BitmapImage { Bitmap = thumbnail };
            }
        }

        public static Bitmap IBitmapImageToBitmap(IBitmapImage image)
        {
            return ((BitmapImage)image).Bitmap;
        }
    }
}
