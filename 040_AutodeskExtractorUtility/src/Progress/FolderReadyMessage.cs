namespace Autodesk.ExtractorUtility.Progress
{
    /// <summary>
    /// Progress notice for one ready folder. It is sent with the "[[new-folder-available]]:" title.
    /// </summary>
    public class FolderReadyMessage : IProgressMessage
    {
        // When you create a [x] progress message object, you will need to
        // pass the new [x] progress message object's param into a postProgressMessageToC2()
        // for it to be sent to Revit. Ex. FileReadyMessage -> postProgressMessageToC2(content)
        public FolderReadyMessage()
        { }

        // GetTitle() & GetMessage():
        // 1. Formatting my progress message's member fields to a valid JSON notation,
        //    so the receiver can parse it as such
        // 2. I am using a separator that can be used when splitting in C# (i.e. this mMessage),
        //    and fortunately the character doesn't exist in the json I am embedding
        public string GetMessage()
        {
            // The flag is written as the quoted string "true" or "false", not as a JSON boolean,
            // so receivers compare strings.
            string tempSubFolderReady = "false";
            if (SubFoldersReady)
            {
                tempSubFolderReady = "true";
            }
            // A null Path gives "path": "". Example: C:\a with sub-folders ready gives {"path":
            // "C:\\a", "subfolders-ready": "true"} after the doubling below.
            string mMessage = "{\"path\": \"" + Path + "\", \"subfolders-ready\": \"" + tempSubFolderReady + "\"}";

            // Additional changes between original Newtonsoft and new c#
            mMessage = mMessage.Replace(@"\", @"\\");
            return mMessage;
        }

        public string GetTitle()
        {
            return "[[new-folder-available]]:";
        }

        /// <summary>
        /// Directory (LMV PDB folder representation to
        /// a Bubble.DClass)
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// Are the LMV PDB sub-folders ready to be processed;
        /// if false, this folder/directory is a leaf-node
        /// </summary>
        public bool SubFoldersReady { get; set; }
    }
}
