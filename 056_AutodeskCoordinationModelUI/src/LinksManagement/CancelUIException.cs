/*
 * Thrown when sign-in cannot be ensured; callers catch it and return no selection.
 */
using System;

namespace Autodesk.CoordinationModelUI.LinksManagement
   {
   public class CancelUIException : Exception
      {
      public CancelUIException()
         { }
      }
   }
