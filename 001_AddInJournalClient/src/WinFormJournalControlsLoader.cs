/*
 * Discovers custom journal control classes and registers them with the WinForms or WPF journal
 * managers. Load picks a folder named AddInJrnCtls, either under the playback data path or beside
 * this assembly. LoadDirectory walks that folder for .jc XML files, LoadFile reads the assembly
 * paths listed in each file, and LoadAssembly scans each assembly for attributed control classes.
 * Failures are caught per assembly entry, per file and for the whole folder, and are only written
 * as journal comments, so one broken entry does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using AddInJournalEngine;

namespace AddInJournalClient
{
    /// <summary>
    /// This attribute is placed on a journal control class to name the UI control type it handles,
    /// and LoadAssembly registers that pair. Because Inherited is false, a subclass needs its own
    /// attribute to be registered.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class JournalControlAttribute: Attribute
    {
        public System.Type ControlType{ get; private set; }

        public JournalControlAttribute(System.Type controlType)
        {
            ControlType = controlType;
        }
    }

    internal class WinFormJournalControlsLoader
    {
        /// <summary>
        /// Loading customer journal controls according to the customer journal control library configuration files. 
        /// Configuration file extension name is jc.
        /// </summary>
        internal static void Load()
        {
            // First check all journal control files under "AddInJrnCtls".
            const string c_dataPath = "AddInJrnCtls";
            string revitPath = DataSharing.PlaybackPath;
            // The playback path is used only when it is set and already contains AddInJrnCtls.
            // Otherwise the folder holding this assembly is searched.
            if (String.IsNullOrEmpty(revitPath) || (System.IO.Directory.Exists(Path.Combine(revitPath, c_dataPath)) == false))        // Not use Data Sharing
            {
                revitPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }

            revitPath = Path.Combine(revitPath, c_dataPath);

            // A missing folder means there are no custom controls, and nothing is logged.
            if (!System.IO.Directory.Exists(revitPath))
            {
                return;
            }
            JournalWriter.WriteComment("AddInJournalClient is loading journal controls from path {0}", revitPath);
            try
            {
                LoadDirectory(revitPath);
            }
            catch (Exception exception)
            {
                JournalWriter.WriteComment("AddInJournalClient fail to load journal controls from path {0} due to {1}", revitPath, exception.ToString());
            }
        }
        private static void LoadDirectory(string directoryPath)
        {
            // This matches *.jc files in subfolders too. Enumeration is lazy and sits outside the
            // per-file try, so an error while walking the tree is caught in Load.
            IEnumerable<string> files = System.IO.Directory.EnumerateFiles(directoryPath, "*.jc", SearchOption.AllDirectories);
            foreach (var file in files)
            {
                try
                {
                    LoadFile(file);
                }
                catch (Exception exception)
                {
                    JournalWriter.WriteComment("AddInJournalClient fail to load journal control file {0} due to {1}", file, exception.ToString());
                }
            }
        }

        private static void LoadFile(string filePath)
        {
            // The expected shape is a JournalControls root holding JournalControl elements, each
            // with one or more Assembly elements whose text is a DLL path. Other element names are
            // ignored. Malformed XML throws here and is caught in LoadDirectory.
            var xDoc = XDocument.Load(filePath);
            var jrnCtlsNodes = xDoc.Elements("JournalControls");
            foreach (var jrnCtlsNode in jrnCtlsNodes)
            {
                var jrnCtlNodes = jrnCtlsNode.Elements("JournalControl");
                foreach (var jrnCtlNode in jrnCtlNodes)
                {
                    var dllNodes = jrnCtlNode.Elements("Assembly");
                    foreach (var dllNode in dllNodes)
                    {
                        string assemblyPath = dllNode.Value;
                        try
                        {
                            // A relative path such as sub\X.dll is resolved against the folder of
                            // the .jc file, not the current directory.
                            if (!Path.IsPathRooted(assemblyPath))
                            {
                                assemblyPath = Path.Combine(Path.GetDirectoryName(filePath), assemblyPath);
                            }
                            if (!File.Exists(assemblyPath))
                            {
                                JournalWriter.WriteComment("AddInJournalClient encounter an invalid assembly path {0} when loading journal control file {1}", assemblyPath, filePath);
                                continue;
                            }
                            LoadAssembly(assemblyPath);
                            // The first attribute of JournalControl, whatever its name, is logged
                            // as the label for the assembly.
                            if (jrnCtlNode.FirstAttribute != null)
                            {
                                JournalWriter.WriteComment("AddInJournalClient load journal control: {0} = {1}",
                                    jrnCtlNode.FirstAttribute.Value, assemblyPath);
                            }
                            else
                            {
                                JournalWriter.WriteComment("AddInJournalClient load journal control: {0}", assemblyPath);
                            }
                        }
                        catch(Exception exception)
                        {
                            JournalWriter.WriteComment("AddInJournalClient fail to load journal control: {0}  due to {1}", assemblyPath, exception.ToString());
                        }
                    }
                }
            }
        }

        private static void LoadAssembly(string assemblyPath)
        {
            Assembly assembly = Assembly.LoadFrom(assemblyPath);
            foreach (Type type in assembly.GetTypes())
            {
                // Only types that derive from a journal control base and carry
                // JournalControlAttribute are registered, and the WinForms base is checked first.
                // GetTypes throws when a type in the assembly fails to load, and LoadFile's catch
                // logs that.
                if (typeof(WinformJournalControl).IsAssignableFrom(type) &&
                    type.IsDefined(typeof(JournalControlAttribute)))
                {
                    JournalControlAttribute attribute = (JournalControlAttribute)Attribute.GetCustomAttribute(type, typeof(JournalControlAttribute));
                    WinformJournalManager.Register(attribute.ControlType, type);
                }
                else if (typeof(WPFJournalControl).IsAssignableFrom(type) &&
                    type.IsDefined(typeof(JournalControlAttribute)))
                {
                    JournalControlAttribute attribute = (JournalControlAttribute)Attribute.GetCustomAttribute(type, typeof(JournalControlAttribute));
                    WPFJournalManager.Register(attribute.ControlType, type);
                }
            }
        }
    }
}
