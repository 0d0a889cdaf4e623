/*
 * Temporarily changes the console text colour inside a using block. Each Red, Yellow or Green
 * access builds a new instance that switches the colour at once, and disposing it restores the
 * previous colour.
 */
using System;

namespace ATFRevitGrpcInterface
{
    public class TextColor : IDisposable
    {
        private readonly ConsoleColor m_color;

        public static TextColor Red { get { return new TextColor(ConsoleColor.Red); } }
        public static TextColor Yellow { get { return new TextColor(ConsoleColor.Yellow); } }
        public static TextColor Green { get { return new TextColor(ConsoleColor.Green); } }

        private TextColor(ConsoleColor color)
        {
            // The colour in effect before the switch is saved so Dispose can put it back, which
            // also lets nested using blocks unwind in order.
            m_color = Console.ForegroundColor;
            Console.ForegroundColor = color;
        }

        public void Dispose()
        {
            Console.ForegroundColor = m_color;
        }
    }
}
