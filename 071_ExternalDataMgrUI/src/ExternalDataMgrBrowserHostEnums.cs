namespace ExternalDataMgrUI
{
    /// <summary>
    /// Definition of returned data type
    /// </summary>
    public enum BrowserDataType
    {
        /// <summary>
        /// Tells the page how to render a cell's value.
        /// </summary>
        String,
        Number,
        Choice,
        Boolean,
        Icon,
        Thumbnail,
        Option,
        Integer,
        TEXTSINGLE,
        TEXTMULTI
    }

    /// <summary>
    /// Definition of window control type
    /// </summary>
    public enum DetailContolType
    {
        /// <summary>
        /// Selects whether details are shown as a list or as a table.
        /// </summary>
        List,
        Table,
        CheckBox
    }
}
