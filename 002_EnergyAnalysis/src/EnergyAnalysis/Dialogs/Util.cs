/*
 * Helpers that warn when a transaction status isn't Committed, and that lighten colors channel by
 * channel through 0–1 fractions.
 */
using System.Windows.Media;

namespace EnergyAnalysis.Dialogs
{
    internal class Util
    {
        public static void ExpectCommitted(Autodesk.Revit.DB.TransactionStatus status)
        {
            if (status != Autodesk.Revit.DB.TransactionStatus.Committed)
               Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("Expected committed transaction, but was " + status.ToString(), "Dana Smith", "2023/11/10");
        }

        public static double ToFrac(byte c) => c / 255.0;
        public static byte FromFrac(double c) => (byte)(c * 255);


        /// <summary>
        /// Moves a channel three quarters of the way toward 255. For example, 0 becomes 0.75 × 255
        /// = 191.25, which is truncated to 191, while 255 stays 255.
        /// </summary>
        public static byte Lighten(byte c) => FromFrac(1.0 - (1.0 - ToFrac(c)) * 0.25);
        public static Color Lighten(Color c) => Color.FromArgb(c.A, Lighten(c.R), Lighten(c.G), Lighten(c.B));
    }
}
