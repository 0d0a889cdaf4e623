/*
 * Exception that carries an ErrorCode and a project name, and can only be built through the static
 * Create overloads because its constructor is private.
 */
namespace PnIDModeler
{
    using System;

    // Enforce the creation with a specific function
    public class PlantProjectException : Exception
    {
        /// <summary>
        /// The two-argument Create passes a null message, so the base Exception supplies its
        /// default message text.
        /// </summary>
        PlantProjectException(ErrorCode error, string a360prjname, string message) : base(message)
        {
            Error = error;
            A360PrjName = a360prjname;
        }

        public static PlantProjectException Create
          (ErrorCode error, string a360PrjName)
        {
            return new PlantProjectException(error, a360PrjName, null);
        }
     
        public static PlantProjectException Create
          (ErrorCode error, string a360PrjName, string message)
        {
            return new PlantProjectException(error, a360PrjName, message);
        }

        public ErrorCode Error { get; private set; }
        public string A360PrjName { get; set; }
    }
}
