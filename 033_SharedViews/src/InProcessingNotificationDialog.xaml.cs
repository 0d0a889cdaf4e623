/*
 * Shows a waiting dialog with an animated progress gif and settable name and description text.
 * Cancelling hides the dialog first and then raises onCancelEvent if anything subscribed.
 */
#region Namespaces
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
#endregion // Namespaces

namespace SharedViews
{
  public partial class InProcessingNotificationDialog : NotificationDialog
  {
    public event onCancel onCancelEvent;

    public InProcessingNotificationDialog()
    {
      this.InitializeComponent();
      SetupGifSource();
    }

    private void SetupGifSource()
    {
      // The gif is found in a Resources folder beside the executing assembly's file, so that
      // folder must be deployed next to it.
      string gifFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"Resources\progress-ring.gif");
      mediaElem.Source = new Uri(gifFilePath, UriKind.RelativeOrAbsolute);
    }

    public string DisplayName
    {
      get { return this.displayNameTextBlock.Text; }
      set { this.displayNameTextBlock.Text = value; }
    }

    public string Description
    {
      get { return this.descriptionTextBlock.Text; }
      set { this.descriptionTextBlock.Text = value; }
    }

    public delegate void onCancel();

    private void OnCancel(object sender, RoutedEventArgs e)
    {
      // Hiding comes before notifying, so subscribers run with the dialog already hidden.
      this.Hide();
      if (this.onCancelEvent != null)
      {
        this.onCancelEvent();
      }
    }

    /// <summary>
    /// Moving back near the start when playback ends lets the animation repeat.
    /// </summary>
    private void MediaElement_MediaEnded(object sender, RoutedEventArgs e)
    {
      ((MediaElement)sender).Position = TimeSpan.FromMilliseconds(1);
    }
  }
}
