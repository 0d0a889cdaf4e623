/*
 * Loads localized error message text from a JSON file beside the running assembly and returns it
 * by error code, for code that formats error messages.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Autodesk.ExtractorUtility;
using Autodesk.ExtractorUtility.Progress;
using Autodesk.ExtractorUtility.Log;

using ExtractorToolkitInterop;
using System.Reflection;
using log4net;

namespace Autodesk.RevitExtractor
{
    public class ErrorMessageManager : IMessageCodeGetter
    {
        static readonly ILog log = LogManager.GetLogger(typeof(Program));

        public ErrorMessageManager()
        {
        }
        public static ErrorMessageManager Load()
        {
            // The file is read from the folder that holds the executing assembly. If the file is
            // missing, File.ReadAllText throws and no manager is created.
            var assemblypath = new Uri(Assembly.GetExecutingAssembly().Location).LocalPath;
            var dir = Path.GetDirectoryName(assemblypath);
            var file = Path.Combine(dir, ErrorMessageFileName);
            string jsonString = File.ReadAllText(file);
            return JSONParse(jsonString);
        }



        public const string ErrorMessageFileName = "extractor-Revit.loc.json";
        public const string PrefixOfMessage = "Revit-";

        public string locale { get; set; }
        public string context { get; set; }
        public Dictionary<string, string> Revit { get; set; }

        public string getMessage(string code)
        {
            // RevitInternalError gets a built-in format string with a {0} placeholder instead of a
            // lookup. A code that is not in the table is logged and gives an empty string.
            if(code == ErrorCodes.RevitInternalError.ToString())  {
                return "Revit internal error thrown with message - {0}";
            } else if (this.Revit.ContainsKey(code)) {
                return this.Revit[code];
            } else {
                log.ErrorFormat("Failed to get the message from the code - {0} - from the file - {1}", code, ErrorMessageFileName);
                return string.Empty;
            }
        }

        private static ErrorMessageManager JSONParse(string jsonString)
        {
            var errMgr = new ErrorMessageManager();
            errMgr.Revit = new Dictionary<string, string>();
            errMgr.locale = string.Empty;
            errMgr.context = string.Empty;
            // The keys "@@locale" and "@@context" fill those two fields. Keys that start with
            // "Revit-" are stored without the prefix, so "Revit-X" becomes code "X". Any other key
            // is ignored.
            var dic = JsonSerializer.Parse<Dictionary<string, string>>(jsonString);

            foreach(var key in dic.Keys)
            {
                var msg = dic[key];
                if(key == "@@locale") {
                    errMgr.locale = msg;
                } else if (key == "@@context") {
                    errMgr.context = msg;
                } else if (key.StartsWith(PrefixOfMessage) ){
                    var errorCode = key.Substring(PrefixOfMessage.Length);
                    errMgr.Revit.Add(errorCode, msg);
                }

            }
            return errMgr;
        }
    }
}
