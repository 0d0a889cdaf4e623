/*
 * Creates a .collaboration archive by passing a folder and a destination path inside that same
 * folder to a native zip routine, then returns that path. Any exception is written to the journal
 * and rethrown.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SharedViews
{
    public static class SimpleShareDataWrapper
    {
        [DllImport("SimpleShareDataWrapper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        static extern void SimpleShareDataWrapper_Zip([MarshalAs(UnmanagedType.LPWStr)] string sourceDirectoryPath,
            [MarshalAs(UnmanagedType.LPWStr)] string destinationFilePath);

        public static string GenerateCollaborationFile(string sourceFolder, string fileName)
        {
            try
            {
                // The output path lies inside sourceFolder itself, so folder C:\Temp\A with name X
                // gives C:\Temp\A\X.collaboration.
                string collaborationFilePath = Path.Combine(sourceFolder, $"{fileName}.collaboration");
                SimpleShareDataWrapper_Zip(sourceFolder, collaborationFilePath);
                return collaborationFilePath;
            }
            catch(Exception ex)
            {
                Utility.LogJournal("Exception happened when generating collaboration file: " + ex.Message, false);
                throw;
            }
        }
    }
}
