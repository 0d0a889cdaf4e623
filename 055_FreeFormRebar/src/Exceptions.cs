/*
 * Declares exception types: one for an invalid trim or extend face, with the three standard
 * constructors, and two direction exceptions that take no arguments.
 */
using System;

namespace FreeFormRebar
{
    public class InvalidTrimExtendFaceException : Exception
    {
        public InvalidTrimExtendFaceException() : base() 
        {
        }

        public InvalidTrimExtendFaceException(string message)
                : base(message)
        {
        }

        public InvalidTrimExtendFaceException (string message, Exception inner)
            : base (message, inner) 
        {
        }
    }

    /// <summary>
    /// Has only a parameterless constructor, so a message or inner exception cannot be attached.
    /// </summary>
    public class DirectionExceptionForSwitchinFaces: Exception
    {
        public DirectionExceptionForSwitchinFaces() : base ()
        {
        }

    }

    public class DirectionExceptionForFirstStep : Exception
    {
        public DirectionExceptionForFirstStep() : base()
        {
        }

    }
}
