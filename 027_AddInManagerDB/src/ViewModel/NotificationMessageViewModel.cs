namespace AddInManagerDB.ViewModel {
    /// <summary>
    /// The title and text of a notification message box.
    /// </summary>
    public class NotificationMessageViewModel {
        public string Title { get; set; }

        public string Message { get; set; }
    }
}
