/*
 * Declares the view-model contract for managing Navisworks links: a bindable collection of links,
 * plus commands to add, remove, reload, unload, place and save links, and to react to a changed
 * path type.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.CoordinationModelDB;
using Autodesk.Revit.WPFFramework;

namespace Autodesk.CoordinationModelUI
   {
   public interface ILinksManagementViewModel : IViewModel
      {
      ObservableCollection<NavisworksLink> Links { get; set; }
      void AddFile(NavisworksLinkPositionType positioning);
      void RemoveFiles(IList<NavisworksLink> files);
      void Save();
      void OnSavedPathTypeChanged(NavisworksLink selectedItem, NavisworksLinkPathType newPathType);
      void Reload(NavisworksLink file);
      void ReloadFrom(NavisworksLink file);
      void Unload(NavisworksLink file);
      void PlaceInstance(NavisworksLink file, NavisworksLinkPositionType positioning);
      }
   }
