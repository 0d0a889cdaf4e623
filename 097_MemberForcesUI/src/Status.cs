using System.Windows;
using System.Windows.Controls;

namespace MemberForcesUI
{
    /// <summary>
    /// Unit status enum
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// Released cells are disabled in the table.
        /// </summary>
        Single,
        Multiple,
        Released
    }
}
