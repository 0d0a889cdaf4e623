namespace FreeFormRebar
{
  /// <summary>
  /// Ids of the transversal server's constraints and handles; the values are those of barHandleTransversal.
  /// </summary>
  public static class RebarTransversalConstants
  {
    public const int CONSTRAINT_ID_HOST = 0;
    public const int CONSTRAINT_ID_DISTRIB1 = 1;
    public const int CONSTRAINT_ID_DISTRIB2 = 2;
    public const int CONSTRAINT_ID_START_FACE = 3;
    public const int CONSTRAINT_ID_END_FACE = 4;
    public const int CONSTRAINT_ID_ORIENTATION = 5;
    public const int CONSTRAINT_ID_DIR1 = 6;
    public const int CONSTRAINT_ID_DIR2 = 7;
  }
}
