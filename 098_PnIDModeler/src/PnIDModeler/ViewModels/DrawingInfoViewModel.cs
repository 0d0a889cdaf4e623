/*
 * Wraps one drawing row as a WPF-bindable view model, reading its name, path, id, viewer URN,
 * thumbnail and cloud id straight from the row's property dictionary on every get. Progress is
 * computed on demand: the drawing's line list is looked up in the shared modeler context and the
 * lines' own progress values are averaged. ProgressByAngle turns that fraction into whole degrees.
 * The exporter class takes a snapshot of name, id and both progress values into plain public
 * fields.
 */
using Autodesk.ProcessPower.P360.Data;
using PnIDModeler.Models;
using PnIDModeler.Web;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Media.Imaging;
using Utils = PnIDModeler.Web.Utils;

namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// Values are copied once when the constructor runs, so later progress changes in the view
    /// model do not reach an existing exporter.
    /// </summary>
    public class DrawingInfoViewModelExporter
    {
        // default constructor should not be called
        // it is used for companiing way to XmlSerialize & DeserialeObject

        public string DrawingName;
        public string DrawingId;

        public int ProgressByAngle;
        public double Progress;

        private DrawingInfoViewModelExporter()
        {
        }
        public DrawingInfoViewModelExporter(
            DrawingInfoViewModel drawingInfoViewModel)
        {
            DrawingName = drawingInfoViewModel.DrawingName;
            DrawingId = drawingInfoViewModel.DrawingId;

            // Reading ProgressByAngle also reads Progress, so these two lines do the context
            // lookup and averaging twice.
            ProgressByAngle = drawingInfoViewModel.ProgressByAngle;
            Progress = drawingInfoViewModel.Progress;
        }
    }
    public class DrawingInfoViewModel : INotifyPropertyChanged
    {
        #region Define the fields
        private Row _DWGRow;
        /// <summary>
        /// Every other property reads from this row, so they reflect its current contents on each
        /// access instead of cached values.
        /// </summary>
        private Row DWGRow
        {
            get
            {
                return _DWGRow;
            }
            set
            {
                _DWGRow = value;
                this.RaisePropertyChanged("DrawingPath");
                this.RaisePropertyChanged("DrawingName");
                this.RaisePropertyChanged("ViewURL");
            }
        }
        #endregion

        public string DrawingPath
        {
            get
            {
                return DWGRow.Properties["Path"] as string;
            }
        }
        public string DrawingName
        {
            get
            {
                var fileName = DWGRow.Properties["Dwg Name"] as string;
                // The stored name must contain a dot: "Plant01.dwg" gives index 7 and returns
                // "Plant01", while a name without one gives -1 and Remove throws.
                var index = fileName.LastIndexOf('.');
                var drawingName = fileName.Remove(index, fileName.Length - index);
                return drawingName;
            }
        }
        public string DrawingId
        {
            get
            {
                return this.DWGRow.Id;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<LineInfoViewModel> SearchedLineList
        {
            get
            {
                PnIdModelerContext modelerContext = Models.PnIdModelerContext.getPnIdModelerContext();
                // This key uses the selected project's id plus the drawing id, while Progress
                // builds its key from the drawing id alone.
                PnIDKey key = new PnIDKey(modelerContext.SelectedProject.Id, DrawingId, null, null, null);
                var lineViewModelList = modelerContext.getLineInfoList(key);
                if (lineViewModelList != null) return lineViewModelList;

                // When the context has no list, a new empty collection is returned on every get.
                return new System.Collections.ObjectModel.ObservableCollection<LineInfoViewModel>();
            }
        }

        public string ViewerURN
        {
            get
            {
                if ((this.DWGRow.Properties.ContainsKey("Urn")) && (this.DWGRow.Properties["Urn"] != null))
                {
                    var urn = this.DWGRow.Properties["Urn"] as string;
                    urn = Utils.ToSafeBase64String(urn);

                    return urn;
                }

                return string.Empty;
            }
        }

        public string ViewURL
        {
            get
            {
                if ((this.DWGRow.Properties.ContainsKey("Urn")) && (this.DWGRow.Properties["Urn"] != null))
                {
                    var urn = this.DWGRow.Properties["Urn"] as string;
                    // The URN is UTF-8 encoded, Base64 encoded and then URL-escaped, so '+', '/'
                    // and '=' in the Base64 text survive inside the query string.
                    var bytes = System.Text.Encoding.UTF8.GetBytes(urn);
                    urn = Uri.EscapeDataString(Convert.ToBase64String(bytes));

                    var accessToken = AdWebServices.GetAccessToken(false);
                    // If the first token request yields null or empty, it is requested again with
                    // the argument true before building the URL.
                    if (string.IsNullOrEmpty(accessToken))
                    {
                        accessToken = AdWebServices.GetAccessToken(true);
                    }

                    var url = $"{ProjectsService.Instance.P360APIRoot}Views/RevitPlugIn_BasicViewer.aspx?document={urn}&accessToken={accessToken}";
                    return url;
                }

                return "www.vendor.example";
            }
        }

        public string AccessToken
        {
            get
            {
                var accessToken = AdWebServices.GetAccessToken(true);
                // The token is URL-decoded here, while ViewURL inserts the token exactly as it was
                // returned.
                accessToken = System.Web.HttpUtility.UrlDecode(accessToken);
                return accessToken;
            }
        }

        public BitmapSource ThumbnailImage
        {
            get
            {
                // This returns null when the key is missing, when its value is null, or when the
                // value is not a BitmapSource.
                if ((this.DWGRow.Properties.ContainsKey("ThumbnailBitmap")) && (this.DWGRow.Properties["ThumbnailBitmap"] != null))
                {
                    var thumbnailImage = this.DWGRow.Properties["ThumbnailBitmap"] as BitmapSource;
                    return thumbnailImage;
                }

                return null;
            }
        }

        public string ThumbnailImageString
        {
            get
            {
                String imageString = string.Empty;
                try
                {
                    JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                    System.IO.MemoryStream memorystream = new System.IO.MemoryStream();
                    // A null thumbnail throws here, and the empty catch below turns that or any
                    // encoding failure into an empty string.
                    encoder.Frames.Add(BitmapFrame.Create(this.ThumbnailImage.Clone()));
                    encoder.Save(memorystream);
                    memorystream.Position = 0;
                    byte[] byteArray = new byte[memorystream.Length];
                    memorystream.Position = 0;
                    memorystream.Read(byteArray, 0, (int)memorystream.Length);
                    memorystream.Close();
                    // The thumbnail is re-encoded as JPEG, and the resulting bytes are returned as
                    // plain Base64 text.
                    imageString = System.Convert.ToBase64String(byteArray);
                }
                catch { }
                return imageString;
            }
        }

        #region Notify Interface
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            // Copying the handler first means a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion Notify Interface Implementation

        #region Constructor
        public DrawingInfoViewModel(Row dwgRow)
        {
            DWGRow = dwgRow;
        }
        #endregion

        public int ProgressByAngle
        {
            get
            {
                // Adding 0.5 before truncating rounds to the nearest degree for non-negative
                // values: 0.25 gives 90.5 and then 90, and 0.999 gives 360.14 and then 360.
                return (int)(this.Progress * 360 + 0.5);
            }
        }

        public double Progress
        {
            get
            {
                PnIdModelerContext modelerContext = Models.PnIdModelerContext.getPnIdModelerContext();
                // A missing context or a missing list counts as no progress, while an empty list
                // counts as fully done (1).
                if (modelerContext == null) return 0;

                PnIDKey key = PnIDKey.NewDrawingIdKey(this.DrawingId, null);
                var lineViewModelList = modelerContext.getLineInfoList(key);
                if (lineViewModelList == null) return 0.0;
                if (lineViewModelList.Count == 0) return 1;

                double searchedCount = 0;
                foreach (var lineViewModel in lineViewModelList)
                {
                    searchedCount += lineViewModel.Progress;
                }
                // Three lines at 1, 0.5 and 0 sum to 1.5 and give 0.5, which ProgressByAngle turns
                // into 180.
                return searchedCount / lineViewModelList.Count;
            }
        }

        public long DrawingSequence { get; set; }

        public string DrawingCloudMainId
        {
            get
            {
                if ((this.DWGRow.Properties.ContainsKey("CloudMasterId")) && (this.DWGRow.Properties["CloudMasterId"] != null))
                {
                    // Any non-null value is converted with ToString, so the stored type does not
                    // need to be a string.
                    return this.DWGRow.Properties["CloudMasterId"].ToString();
                }

                return string.Empty;
            }
        }

    }
}
