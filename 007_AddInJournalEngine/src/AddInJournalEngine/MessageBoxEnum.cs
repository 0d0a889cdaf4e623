/*
 * Message box button sets; IsMessageBox rejects dialogs typed Not_MessageBox.
 */
namespace AddInJournalEngine {
    public enum MessageBoxEnum : int
{
#region Fields
Not_MessageBox = 0,
AbortRetryIgnore = 1,
YesNoCancel = 2,
RetryCancel = 3,
OKCancel = 4,
YesNo = 5,
OK = 6,
#endregion
}
}
