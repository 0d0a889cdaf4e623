namespace AlignMultipleAnnotations
{
    /// <summary>The line that the selected annotations are aligned to.</summary>
    public enum AlignType
    {
        Left,
        CenterHor,
        Right,
        Top,
        CenterVert,
        Bottom,
    }

    /// <summary>The view axis whose coordinates an alignment compares: X for horizontal, Y for vertical.</summary>
    public enum AlignDirection
    {
        Horizontal,
        Vertical,
    }

    /// <summary>The view axis along which annotations are spaced evenly.</summary>
    public enum DistributeDirection
    {
        Vertical,
        Horizontal,
    }
}
