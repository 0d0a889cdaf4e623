namespace SectionProperties
{
    /// <summary>
    /// A filter of the browser's nodes: the browser shows a node only when it passes every filter.
    /// </summary>
    public interface IBrowerNodeFilter
    {
        bool PassesFilter(BrowserNode node);
    }
}
