/*
 * Each image is drawn anew on every access as a filled bitmap, 32 pixels square for the large ones
 * and 16 for the _S ones, one colour per command.
 */
using System.Drawing;

namespace RFAToAXMAddon.Properties
{
    /// <summary>The part's ribbon images: plain squares, large and small.</summary>
    internal static class Resources
    {
        internal static Bitmap ConvertContent => Square(32, Color.SteelBlue);
        internal static Bitmap ConvertContent_S => Square(16, Color.SteelBlue);
        internal static Bitmap RFAToFormIt => Square(32, Color.SeaGreen);
        internal static Bitmap RFAToFormIt_S => Square(16, Color.SeaGreen);

        /// <summary>
        /// The Graphics object is disposed right after Clear; the bitmap itself goes to the caller.
        /// </summary>
        private static Bitmap Square(int size, Color color)
        {
            var bitmap = new Bitmap(size, size);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(color);
            }
            return bitmap;
        }
    }
}
