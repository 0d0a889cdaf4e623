/*
 * Event arguments holding one Visible flag that is fixed when constructed and exposed only through
 * a read-only property.
 */
using System;

namespace Autodesk.Revit.Addin.ViewSheetSetUI
{
   public class ShowUnselectedListItemEventArgs : EventArgs
   {
      private readonly bool _visible;

      public ShowUnselectedListItemEventArgs(bool visible)
      {
         _visible = visible;
      }

      public bool Visible
      {
         get { return _visible; }
      }
   }
}
