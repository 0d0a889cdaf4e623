/*
 * Presents one view-filter option of a shared ViewSheetSetViewModel as a checkable list entry. The
 * constructor picks a display name from resource strings by filter type, and looks up the sheet
 * collection's name in the document when a valid id is given. IsChecked reads and writes the
 * matching flag on the view model. Collection-sheet flags live in a dictionary keyed by collection
 * id. After each write, the item asks the view model to announce IncludeViewCountInCurrentView and
 * raises Filter on itself.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.Addin.ViewSheetSetUI.Properties;

namespace Autodesk.Revit.Addin.ViewSheetSetUI.ViewModel
{
   internal class ViewFilterItem : INotifyPropertyChanged
   {
      ViewFilterType  _type;
      private ViewSheetSetViewModel _viewModel;
      ElementId _sheetCollectionId;
      /// <summary>
      /// Passes the invalid id and no document, so a ShowCollectionSheets item built through this
      /// overload gets the non-collection sheets name.
      /// </summary>
      public ViewFilterItem(ViewFilterType type, ViewSheetSetViewModel viewModel) 
         : this(type, viewModel, ElementId.InvalidElementId, null)
      {
      }

      public ViewFilterItem(ViewFilterType type, ViewSheetSetViewModel viewModel, ElementId sheetCollectionId, Document doc = null)
      {
         _type = type;
         _viewModel = viewModel;
         _sheetCollectionId = sheetCollectionId;
         if (_type == ViewFilterType.Show2DViews)
         {
            Name = Resources.STR_Filter_2DViews;
         }
         else if (_type == ViewFilterType.Show3DViews)
         {
            Name = Resources.STR_Filter_3DViews;
         }
         else if (_type == ViewFilterType.ShowAllSheets)
         {
            Name = Resources.STR_Filter_AllSheets;
         }
         else if (_type == ViewFilterType.ShowCollectionSheets)
         {
            // A valid id names one sheet collection and requires the document to fetch it; the
            // invalid id takes the non-collection branch instead.
            if (_sheetCollectionId != ElementId.InvalidElementId)
            {
                if (doc == null)
                {
                    throw new ArgumentException("Not supported args for Sheets: Document is Null.");
                }
                // The cast throws if the id resolves to an element of another type.
                SheetCollection sheetCollectionElement = (SheetCollection)doc.GetElement(_sheetCollectionId);
                if (sheetCollectionElement == null)
                {
                    throw new ArgumentException("Unexpected Null Sheet Collection.");
                }
                Name = string.Format(Resources.STR_Filter_CollectionSheets_Template, sheetCollectionElement.Name);
            }
            else
            {
                Name = Resources.STR_Filter_NonCollectionSheets;
            }
         }
         else
         {
            throw new ArgumentException("Not supported ViewFilterType:" + _type.ToString());
         }
      }

      public string Name { get; private set; }

      public ViewFilterType ViewFilterType
      { 
         get {return _type;} 
      }

      public string Filter
      {
         get { return _viewModel.Filter; }
      }

      public bool? IsChecked {
         get
         {
            bool? result;
            if (_type == ViewFilterType.Show2DViews)
            {
               result = _viewModel.Show2DViews;
            }
            else if (_type == ViewFilterType.Show3DViews)
            {
               result = _viewModel.Show3DViews;
            }
            else if (_type == ViewFilterType.ShowAllSheets)
            {
               result = _viewModel.ShowAllSheets;
            }
            else if (_type == ViewFilterType.ShowCollectionSheets)
            {
               // The collection id must already be a key in the view model's map.
               result = _viewModel.ShowCollectionSheets[_sheetCollectionId];
            }
            else
            {
               throw new ArgumentException("Not supported ViewFilterType:" + _type.ToString());
            }
            return result;
         }
         set
         {
            if (_type == ViewFilterType.Show2DViews)
            {
               // Null and false both clear the flag; for example, setting null on the 2D item
               // stores false.
               _viewModel.Show2DViews = (value == true);
            }
            else if (_type == ViewFilterType.Show3DViews)
            {
               _viewModel.Show3DViews = (value == true);
            }
            else if (_type == ViewFilterType.ShowAllSheets)
            {
               // Only the all-sheets flag receives the nullable value unchanged, so it alone can
               // be left indeterminate.
               _viewModel.ShowAllSheets = value;
            }
            else if (_type == ViewFilterType.ShowCollectionSheets)
            {
                bool checkValue = (value == true);
                if (checkValue != _viewModel.ShowCollectionSheets[_sheetCollectionId])
                {
                    // Assigns a modified copy through the property instead of editing the current
                    // dictionary in place, so the view model's setter runs and the earlier
                    // instance stays untouched.
                    Dictionary<ElementId, bool> clonedSheets = new Dictionary<ElementId, bool>(_viewModel.ShowCollectionSheets);
                    clonedSheets[_sheetCollectionId] = checkValue;
                    _viewModel.ShowCollectionSheets = clonedSheets;
                }
            }
            else
            {
               throw new ArgumentException("Not supported ViewFilterType:" + _type.ToString());
            }
            // These notifications fire for every filter type, even when the collection flag was
            // already equal and nothing was written.
            _viewModel.OnPropertyChanged("IncludeViewCountInCurrentView");

            EmitPropertyChanged("Filter");
         }
      }

      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// Raises PropertyChanged for the given name and does nothing when no handler is attached.
      /// </summary>
      public void EmitPropertyChanged(string propertyName)
      {
         if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
   }
}
