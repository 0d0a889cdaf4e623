/*
 * Holds the file path used to import or export the part-type mapping and reports changes to it for
 * data binding. Constructing it makes sure the default mapping file exists, creating an empty file
 * when it is missing, and then starts with that default path.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace PnIDModeler.ViewModels
{
    class ImportExportPartTypeMappingViewModel : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Used as the property name in change notices, so it must match the name of the property
        /// it announces.
        /// </summary>
        public static string PartTypeMappingFilePathText = "PartTypeMappingFilePath";
        public static string DefaultPartTypeMappingFilePath = @"C:\ProgramData\Autodesk\Revit\Addins\2016\PartTypeMapping.xml";
        public static string PartTypeFileName = "PartTypeMapping.xml";

        /// <summary>Field used for PartTypeMappingFilePath property.</summary>
        private string m_partTypeMappingFilePath;
        #endregion

        #region INotifyPropertyChanged Interface

        /// <summary>
        /// Raised when PropertyValue has changed on the object.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Simple way to raise the PropertyChanged event.</summary>
        protected void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
       
        #endregion
        #region Public Properties

        public string PartTypeMappingFilePath
        {
            get { return this.m_partTypeMappingFilePath; }
            set
            {
                // Notifies on every assignment, even when the value is unchanged.
                this.m_partTypeMappingFilePath = value;
                NotifyPropertyChanged(PartTypeMappingFilePathText);
            }
        }

        #endregion

        #region Constructors

        public ImportExportPartTypeMappingViewModel()
        {
            // File.Create returns an open stream, and disposing it at once leaves an empty file
            // and releases the handle. If the folder does not exist, this throws.
            if (!File.Exists(DefaultPartTypeMappingFilePath))
                File.Create(DefaultPartTypeMappingFilePath).Dispose();

            this.m_partTypeMappingFilePath = DefaultPartTypeMappingFilePath;
        }        
        #endregion
    }
}
