using System;
using System.Collections.Generic;

namespace ATFTranslationServer

{
    // Add-in which provides translation service

    // Registers the IExternalServer and implements required functions
    class ATFTranslationServer : Autodesk.Revit.DB.IATFTranslationServer
    {
        /// <summary>
        /// Execute a function and handle exceptions
        /// </summary>
        /// <typeparam name="T">Data storage type for function</typeparam>
        /// <param name="func">Function to execute</param>
        /// <param name="externalData">External Data to send to function</param>
        /// <returns>True for success</returns>
        static private bool ExecuteTranslation<T>(Func<T, bool> func, T externalData)
        {
            // Translation failures become a false result so the host sees an ordinary failure
            // rather than an exception escaping the add-in.
            try
            {
                return func(externalData);
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException)
            {
                // Host application exceptions are rethrown unchanged, so the host can handle its
                // own errors; this catch must stay above the general one or they would be
                // swallowed.
                throw;
            }
            catch (Exception)
            {
                // Any other exception, including one from argument setup, is reported as false and
                // its details are dropped.
                return false;
            }
        }
        
        /// <summary>
        /// Implement IATFTranslationServer.Translate(ATFTranslationServiceData)
        /// </summary>
        /// <param name="externalDataArg">Arguments passed in</param>
        /// <returns>True for success</returns>
        public bool Translate(Autodesk.Revit.DB.ATFTranslationServiceData externalDataArg)
        {
            // Local function so the generic wrapper can apply the same exception policy to both
            // overloads.
            bool TranslateInternal(Autodesk.Revit.DB.ATFTranslationServiceData externalData)
            {
                // Set up the Translation arguments
                var arguments = new ATFRevitProducerTranslator.ATFPTranslationArguments(externalData.DocumentToTranslate,
                                                                          externalData.OutputLocation,
                                                                          externalData.ExportOptions);

                // Translate using the local application
                var translator = new ATFRevitProducerTranslator.ATFPTranslator(externalData.DocumentToTranslate.Application);
                // The file-output overload sets no result on the service data; the translator is
                // expected to write to the output location itself.
                return translator.Translate(arguments);
            }
            return ExecuteTranslation<Autodesk.Revit.DB.ATFTranslationServiceData>(TranslateInternal, externalDataArg);
        }

        /// <summary>
        /// Implement IATFTranslationServer.Translate(ATFTranslationServiceGeometryData)
        /// </summary>
        /// <param name="externalDataArg">Arguments passed in</param>
        /// <returns>True for success</returns>
        public bool Translate(Autodesk.Revit.DB.ATFTranslationServiceGeometryData externalDataArg)
        {
            // The blob list is filled by the translator through the arguments and is only handed
            // back to the host after a successful translation.
            bool TranslateInternal(Autodesk.Revit.DB.ATFTranslationServiceGeometryData externalData)
            {
                // Set up a Collection to store the Translation data
                var blobData = new List<Autodesk.Revit.DB.Blob>();

                // Set up the Translation arguments
                var arguments = new ATFRevitProducerTranslator.ATFPTranslationArguments(externalData.Document,
                                                                          externalData.SerializationOptions,
                                                                          blobData);

                // Translate using the local application
                var translator = new ATFRevitProducerTranslator.ATFPTranslator(externalData.Document.Application);

                // Set the result if successful
                var success = translator.Translate(arguments);
                // On failure no result is set, so partially filled blob data never reaches the
                // caller.
                if (success)
                {
                    // SetResult is inside the wrapper, so a host error raised here is rethrown
                    // while any other exception turns into false.
                    externalData.SetResult(blobData);
                }

                return success;
            }
            // The type argument is inferred here from the local function's parameter.
            return ExecuteTranslation(TranslateInternal, externalDataArg);
        }

        /// <summary>
        /// Implement IExternalService.GetServerId()
        /// </summary>
        /// <returns>Id for this server</returns>
        public Guid GetServerId()
        {
            // ID: 252F643E-9927-4C06-A704-4A8B3587B979
            var myId = new Guid("252F643E-9927-4C06-A704-4A8B3587B979");
            // This id must stay fixed, because registration activates the server by it; a new Guid
            // on each call would fail to match the added server.
            return myId;
        }

        /// <summary>
        /// Implement IExternalService.GetServiceId()
        /// </summary>
        /// <returns>The ATF Translation service</returns>
        public Autodesk.Revit.DB.ExternalService.ExternalServiceId GetServiceId()
        {
            // Ties this server to the built-in translation service it is registered with at
            // startup.
            return Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.ATFTranslationService;
        }

        /// <summary>
        /// Implement IExternalService.GetName()
        /// </summary>
        /// <returns>The short user visible name of this server </returns>
        public String GetName()
        {
            // Short name shown to users.
            return "ATFTranslationServer";
        }

        /// <summary>
        /// Implement IExternalService.GetVendorId()
        /// </summary>
        /// <returns>The vendor ID</returns>
        public String GetVendorId()
        {
            // Vendor id reported to the host for this server.
            return "JALRANIX";
        }

        /// <summary>
        /// Implement IExternalService.GetDescription()
        /// </summary>
        /// <returns>User visible information on what this server does.</returns>
        public String GetDescription()
        {
            // Description shown to users.
            return "ATFTranslationServer allows translation of Revit documents.";
        }
    }
}
