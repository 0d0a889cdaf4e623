/*
 * Supplies the side-menu entries: storage limits, cache location and about, each with a localized
 * label. The getter builds a new list on every read, so a selection flag set on an item isn't kept
 * for the next read.
 */
using RevitAccelerator.UI.Properties;
using System.Collections.Generic;

namespace RevitAccelerator.UI.ViewModels
{
    public class SideMenuViewModel
    {
        public class MenuItemsData
        {
            /// <summary>
            /// No entry sets this flag, so all three start unselected.
            /// </summary>
            public bool IsItemSelected { get; set; }
            public string MenuText { get; set; }
        }
        
        /// <summary>
        /// Each access allocates fresh items, so a binding that reads this twice gets different
        /// instances.
        /// </summary>
        public List<MenuItemsData> ItemsList
        {
            get
            {
                return new List<MenuItemsData>()
                {
                    new MenuItemsData()
                    {
                        MenuText = Resources.SideMenu_Label_StorageLimits
                    },
                    new MenuItemsData()
                    {
                        MenuText = Resources.SideMenu_Label_CacheLocation
                    },
                    new MenuItemsData()
                    {
                        MenuText = Resources.SideMenu_Label_About
                    }
                };
            }
        }
    }
}
