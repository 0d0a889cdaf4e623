using System.Collections.Generic;

namespace Autodesk.ExtractorUtility.Progress
{
    /// <summary>
    /// Progress notice that lists files ready for pickup. It is sent with the
    /// "[[new-files-available]]:" title.
    /// </summary>
    public class FileReadyMessage : IProgressMessage
    {
        private List<string> mFiles;

        // When you create a [x] progress message object, you will need to
        // pass the new [x] progress message object's param into a postProgressMessageToC2()
        // for it to be sent to Revit. Ex. FileReadyMessage -> postProgressMessageToC2(content)
        public FileReadyMessage()
        {
            // Starts empty, so GetMessage returns "[]" until files are added. Files must not be
            // set to null before GetMessage runs.
            mFiles = new List<string>();
        }

        // GetTitle() & GetMessage():
        // 1. Formatting my progress message's member fields to a valid JSON notation,
        //    so the receiver can parse it as such
        // 2. I am using a separator that can be used when splitting in C# (i.e. this mMessage),
        //    and fortunately the character doesn't exist in the json I am embedding
        public string GetMessage()
        {
            // Builds a JSON array of quoted paths in list order. Example: a and b give ["a", "b"].
            string mMessage = "[";
            int noOfFiles = mFiles.Count;
            int countDown = noOfFiles - 1;
            for (int i = 0; i < noOfFiles; ++i)
            {
                mMessage += ("\"" + mFiles[i] + "\"");
                if (i != countDown)
                {
                    mMessage += ", ";
                }
            }
            mMessage += "]";

            // Additional changes between original Newtonsoft and new c#
            mMessage = mMessage.Replace(@"\", @"\\"); //special file path will cause JS fail to parse (Ex: a.b\c.txt, \c.txt will be treated as invalid symbol by JS)
            return mMessage;
        }

        public string GetTitle()
        {
            return "[[new-files-available]]:";
        }

        /// <summary>
        /// Ordered list of files that are ready
        /// </summary>
        public List<string> Files
        {
            get { return mFiles; }
            set { mFiles = value; }
        }
    }
}
