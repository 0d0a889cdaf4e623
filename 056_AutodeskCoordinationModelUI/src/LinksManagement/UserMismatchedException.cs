/*
 * Exception type that adds only a parameterless constructor to Exception.
 */
using System;

namespace Autodesk.CoordinationModelUI.LinksManagement
   {
   public class UserMismatchedException : Exception
      {
      public UserMismatchedException()
         {
         }
      }
   }
