/*
 * Holds the display state of one row in a bindable list of views: whether it is included, its icon
 * path, name, name color and weight, element id, view object, view type, visibility and whether it
 * can be changed. Each setter stores its value and then raises PropertyChanged with the property's
 * name, so a WPF binding rereads it. The static brushes and weights supply each new row's starting
 * look.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.CloudWorksharing.UI.ExportViewSelector
{
    internal class ExportViewListItemData : INotifyPropertyChanged
    {
        private bool mIncluded;
        private string mTypeIconUri = string.Empty;
        private string mViewName = string.Empty;
        /// <summary>
        /// These initializers copy the static defaults when a row is built, so each new row starts
        /// with a blue name at normal weight.
        /// </summary>
        private Brush mViewNameColor = _defaultViewNameColor;
		private FontWeight mViewNameFontWeight = _defaultViewNameFontWeight;
		private ViewType mViewType;
		private ElementId mId;
        private View mView;
        private bool mVisible;
        private bool mModifiable;

        /// <summary>
        /// Shared by all rows; reassigning one later affects only rows built afterward, since
        /// existing rows keep their own copied value.
        /// </summary>
        public static Brush _defaultViewNameColor = Brushes.Blue;
        public static Brush _activeViewNameColor = Brushes.Black;
        /// <summary>
        /// OpenType weight 400 is normal and 800 is extra-bold, so the active pair draws a darker,
        /// heavier name.
        /// </summary>
        public static FontWeight _defaultViewNameFontWeight = FontWeight.FromOpenTypeWeight(400);
        public static FontWeight _activeViewNameFontWeight = FontWeight.FromOpenTypeWeight(800);

        public event PropertyChangedEventHandler? PropertyChanged;

        public bool Included
        {
            get
            {
                return mIncluded;
            }
            set
            {
                mIncluded = value;
                // The event fires even when the value is unchanged; only Visible skips equal
                // values.
                EmitPropertyChanged("Included");
            }
        }

        public string TypeIconUri
        {
            get
            {
                return mTypeIconUri;
            }
            set
            {
                mTypeIconUri = value;
                EmitPropertyChanged("TypeIconUri");
            }
        }

        public string ViewName
        {
            get
            {
                return mViewName;
            }
            set
            {
                mViewName = value;
                EmitPropertyChanged("ViewName");
            }
        }

        public Brush ViewNameColor
        {
            get
            {
                return mViewNameColor;
            }
            set
            {
                mViewNameColor = value;
                EmitPropertyChanged("ViewNameColor");
            }
		}

		public FontWeight ViewNameFontWeight
		{
			get
			{
				return mViewNameFontWeight;
			}
			set
			{
				mViewNameFontWeight = value;
				EmitPropertyChanged("ViewNameFontWeight");
			}
		}

		public ElementId Id
		{
			get
			{
				return mId;
			}
			set
			{
				mId = value;
				EmitPropertyChanged("Id");
			}
		}

		public View View
        {
            get
            {
                return mView;
            }
            set
            {
                mView = value;
                EmitPropertyChanged("View");
            }
        }

        public bool Visible
        {
            get
            {
                return mVisible;
            }

            set
            {
                // Returning early on an equal value sends no redundant notification to listeners.
                if (mVisible == value) return;
                mVisible = value;
                EmitPropertyChanged("Visible");
            }
        }
        public ViewType ViewType
        {
            get
            {
                return mViewType;
            }
            set
            {
                mViewType = value;
                EmitPropertyChanged("ViewType");
            }
        }

        public bool Modifiable
        {
            get
            {
                return mModifiable;
            }
            set
            {
                mModifiable = value;
                EmitPropertyChanged("Modifiable");
            }
        }

        /// <summary>
        /// Callers pass the literal property name, which must match exactly or a binding will not
        /// refresh.
        /// </summary>
        private void EmitPropertyChanged(string property)
        {
            // PropertyChanged is null until something subscribes, so this check lets a row without
            // bindings be set without throwing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
