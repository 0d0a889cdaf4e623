/*
 * Declares an internal class with no fields, whose only member is a public constructor with an
 * empty body.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

using Microsoft.SolidWorks.Interop.sldworks;
using Microsoft.SolidWorks.Interop.swconst;

namespace AddInJournaling
{
    class AddInJournalWriter
    {
        public AddInJournalWriter()
        {

        }
    }
}
