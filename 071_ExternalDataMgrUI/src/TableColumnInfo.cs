/*
 * Holds the settings for one table column: the header text, the accessor string and the optional
 * width, visibility and filter flags, where null means the value was not given. Clone copies all
 * five values into a new instance, so the copy's properties can be changed without touching the
 * original.
 */
using System;

namespace ExternalDataMgrUI
{
    public class TableColumnInfo : ICloneable
    {
        public string Header { get; set; }
        public string Accessor { get; set; }
        public double? Width { get; set; }
        public bool? IsVisible { get; set; }
        public bool? DisableFilters { get; set; }

        public TableColumnInfo(
            string header,
            string accessor,
            double? width,
            bool? isVisible,
            bool? disableFilters
        )
        {
            Header = header;
            Accessor = accessor;
            Width = width;
            IsVisible = isVisible;
            DisableFilters = disableFilters;
        }

        public object Clone()
        {
            return new TableColumnInfo(Header, Accessor, Width, IsVisible, DisableFilters);
        }
    }
}
