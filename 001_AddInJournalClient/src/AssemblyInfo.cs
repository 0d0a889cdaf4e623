namespace AddInJournalClient
{
    /// <summary>
    /// This assembly, as the files that name it ThisAssembly refer to it.
    /// </summary>
    internal static class AssemblyInfo
    {
    }
}
