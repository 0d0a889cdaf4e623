/*
 * Lets the user pick an XML file of part type mappings, then either load it into the application's
 * class mapping or write the current mapping to it. Browse fills the path text box, whose text
 * turns red while it does not name an existing .xml file. Import parses the file and, on success,
 * replaces ClientApp.ClassMapping and closes. Export writes the static PartTypeMappingInstance to
 * the path, falling back to ClientApp.ClassMapping. Because that field is static, a mapping set by
 * one dialog's import is what a later dialog exports.
 */
using PnIDModeler.Models;
using PnIDModeler.ViewModels;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Forms = System.Windows.Forms;

namespace PnIDModeler
{
    /// <summary>
    /// Interaction logic for ImportExportPartTypeMappingDialog.xaml
    /// </summary>
    public partial class ImportExportPartTypeMappingDialog : Window
    {
        /// <summary>
        /// Shared by every dialog instance, so it outlives a single dialog: import sets it and
        /// export writes it.
        /// </summary>
        public static PnIDRevitClassMapping PartTypeMappingInstance = null;

        /// <summary>
        /// Text box foreground captured at construction, so the text can go back to it after being
        /// shown in red.
        /// </summary>
        Brush m_defaultBlkColor;
        public ImportExportPartTypeMappingDialog()
        {
            InitializeComponent();

            DataContext = new ImportExportPartTypeMappingViewModel();

            // Must come after InitializeComponent, which creates the text box.
            m_defaultBlkColor = mappingFilePathTextbox.Foreground;
        }

        

        private void browse_Path_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Show file browser dialog
            using (Forms.OpenFileDialog openFileDialog = new Forms.OpenFileDialog())
            {
                openFileDialog.Multiselect = false;
                openFileDialog.CheckFileExists = true;
                openFileDialog.CheckPathExists = true;
                // Browsing starts in the folder of the default mapping file.
                openFileDialog.InitialDirectory = Path.GetDirectoryName(ImportExportPartTypeMappingViewModel.DefaultPartTypeMappingFilePath);
                openFileDialog.RestoreDirectory = true;

                // Ensure the path is valid - the browse button does this for you
                if (openFileDialog.ShowDialog() == Forms.DialogResult.OK)
                {
                    string strFileName = openFileDialog.FileName;

                    if (string.IsNullOrEmpty(strFileName))
                    {
                        return;
                    }

                    // Setting Text raises TextChanged, so the path colour is checked again.
                    mappingFilePathTextbox.Text = strFileName;
                }
            }
        }

        private void import_Mapping_Click(object sender, RoutedEventArgs e)
        {
            string strFilename = mappingFilePathTextbox.Text;

            if (!IsTextValid(strFilename))
            {
                Forms.MessageBox.Show("Please enter a valid mapping file.");

                return;
            }

            try
            {
                // A null result means the file did not parse as a mapping; the dialog then stays
                // open and the instance is set to the current application mapping.
                var temp = PnIDRevitClassMapping.FromXmlFile(strFilename);
                if (temp == null)
                {
                    Forms.MessageBox.Show("The format of the imported file is incorrect. Please fix and reimport.", "Error!");
                    temp = ClientApp.ClassMapping;
                }
                else
                {
                    Forms.MessageBox.Show("Import Mapping Succeeded!", "Success!");
                    ClientApp.ClassMapping = temp;
                    this.Close();
                }
                PartTypeMappingInstance = temp;
            }
            catch
            {
                // Read or parse exceptions show the same message as a null result and leave both
                // mappings unchanged.
                Forms.MessageBox.Show("The format of the imported file is incorrect. Please fix and reimport.", "Error!");
            }
        }

        private void export_Mapping_Click(object sender, RoutedEventArgs e)
        {
            string strFilename = mappingFilePathTextbox.Text;

            // Only the extension is checked, ignoring case (for example "out.XML" passes), because
            // the target file need not exist yet; a path that fails returns without any message.
            if (string.IsNullOrEmpty(strFilename) || string.Compare(Path.GetExtension(strFilename), ".xml", true) != 0)
            {
                return;
            }

            try
            {
                if (PartTypeMappingInstance == null)
                {
                    PartTypeMappingInstance = ClientApp.ClassMapping;
                }

                PartTypeMappingInstance.ToXmlFile(strFilename);

                Forms.MessageBox.Show(string.Format("Mapping file exported to {0}.", strFilename), "Success!");
               this.Close();
            }
            catch
            {
                Forms.MessageBox.Show("Unable to export mapping file.", "Error!");
            }
        }

        private void mappingFilePathTextbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!IsTextValid(mappingFilePathTextbox.Text))
            {
                // Pure red marks a path that is empty, missing or not .xml.
                mappingFilePathTextbox.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
            }
            else
            {
                mappingFilePathTextbox.Foreground = m_defaultBlkColor;
            }
        }
        private bool IsTextValid(string strFileName)
        {
            // Existence is checked before the extension, so a path such as "a.xml" that does not
            // exist fails here.
            if (string.IsNullOrEmpty(strFileName) || !File.Exists(strFileName))
            {
                return false;
            }

            string ext = Path.GetExtension(strFileName);
            if (string.Compare(ext, ".xml", true) != 0)
            {
                return false;
            }

            return true;
        }
    }
}
