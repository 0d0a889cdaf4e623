using System;
using System.Drawing.Design;

namespace RevitModelingHost.ViewModels
{
    /// <summary>
    /// Content view model.
    /// </summary>
    public class ContentViewModel : SettingsViewModel
    {
        private string _DefaultPipingPath;
        private string _DefaultPipeAccessoryPath;
        private string _DefaultEquipmentPath;
        private bool _AutomaticallyLoadFamilies;

        /// <summary>
        /// Gets or sets the default piping metalsmith path.
        /// </summary>
        public string DefaultPipingPath
        {
            get { return _DefaultPipingPath; }
            set
            {
                _DefaultPipingPath = value;
                RaisePropertyChanged("DefaultPipingPath");
            }
        }
        /// <summary>
        /// Gets or sets the default pipe accessory metalsmith path.
        /// </summary>
        public string DefaultPipeAccessoryPath
        {
            get { return _DefaultPipeAccessoryPath; }
            set
            {
                _DefaultPipeAccessoryPath = value;
                RaisePropertyChanged("DefaultPipeAccessoryPath");
            }
        }
        /// <summary>
        /// Gets or sets the default equipment metalsmith path.
        /// </summary>
        public string DefaultEquipmentPath
        {
            get { return _DefaultEquipmentPath; }
            set
            {
                _DefaultEquipmentPath = value;
                RaisePropertyChanged("DefaultEquipmentPath");
            }
        }
        /// <summary>
        /// Gets or sets the automatically load families.
        /// </summary>
        public bool AutomaticallyLoadFamilies
        {
            get { return _AutomaticallyLoadFamilies; }
            set
            {
                _AutomaticallyLoadFamilies = value;
                RaisePropertyChanged("AutomaticallyLoadFamilies");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentViewModel" /> class.
        /// </summary>
        public ContentViewModel()
        {
            // DefaultPipingPath is not set here, so it stays null until assigned.
            // AutomaticallyLoadFamilies starts false.
            DefaultPipeAccessoryPath = @"C:\ProgramData\Autodesk\RME 2017\Libraries\US Metric\Pipe";
            DefaultEquipmentPath = @"C:\ProgramData\Autodesk\RME 2017\Libraries\US Metric\Plumbing\MEP\Equipment";
        }

    }

    /// <summary>
    /// Represents the object mapping p n id info.
    /// </summary>
    public class ObjectMappingPnIdInfo
    {
        /// <summary>
        /// Gets or sets the identifier of the p n id table.
        /// </summary>
        /// <value>
        /// The identifier of the p n id table.
        /// </value>
        public string PnIDTableId { get; set; }

        /// <summary>
        /// Gets or sets the p n id display name.
        /// </summary>
        /// <value>
        /// The p n id display name.
        /// </value>
        public string PnIDDisplayName { get; set; }

        /// <summary>
        /// Gets or sets the p n id image id.
        /// </summary>
        /// <value>
        /// The p n id image id.
        /// </value>
        public string PnIDClassImage { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectMappingPnIdInfo"/> class.
        /// </summary>
        /// <param name="pnIDTableId">The p n id table identifier.</param>
        /// <param name="pnIDDisplayName">The p n id display name.</param>
        /// <param name="pnIDClassImage">The p n id image id.</param>
        public ObjectMappingPnIdInfo(string pnIDTableId, string pnIDDisplayName, string pnIDClassImage = null)
        {
            PnIDTableId = pnIDTableId;
            PnIDDisplayName = pnIDDisplayName;
            PnIDClassImage = pnIDClassImage;

            // Only a null image is replaced, so PnIDClassImage is never null. An explicit empty
            // string passes through unchanged.
            if (PnIDClassImage == null)
            {
                PnIDClassImage = String.Empty;
            }
        }


        /// <summary>
        /// Initializes an empty instance of the <see cref="ObjectMappingPnIdInfo"/> class.
        /// </summary>
        public ObjectMappingPnIdInfo()
        {
            // Every text member starts as an empty string so that callers can read it without a
            // null check.
            PnIDTableId = String.Empty;
            PnIDDisplayName = String.Empty;
            PnIDClassImage = String.Empty;
        }
    }
}
