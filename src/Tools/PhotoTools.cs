using System.Windows.Media.Imaging;
using System.IO;
using System.Windows;
using System;

namespace ECUTesterSoftware.Tools {
    public static class PhotoTools {

        /// <summary>
        /// Reads the image's StreamSource from its start. This only works for images built from a
        /// stream, such as those from ToBitmap.
        /// </summary>
        public static byte[] FromBitmap(BitmapImage image) {

            var stream = image.StreamSource;
            stream.Position = 0;

            Byte[] byteArr = new Byte[stream.Length];
            stream.Read(byteArr, 0, (int)stream.Length);

            return byteArr;

        }

        public static BitmapImage ToBitmap(this byte[] data) {

            // The stream stays open as StreamSource so that FromBitmap can read it back.
            var stream = new MemoryStream(data);

            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = stream;
            bitmapImage.EndInit();

            return bitmapImage;

        }

    }
}
