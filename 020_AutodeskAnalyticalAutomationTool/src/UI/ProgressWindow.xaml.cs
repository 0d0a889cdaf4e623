/*
 * Shows a step-by-step progress window on its own STA thread with its own dispatcher, driven from
 * another thread through static methods that share the static Instance. StartStatusWindow must
 * come first; it blocks until the window is shown. Each UpdateStatus then fills the next row. The
 * first call builds a table with one row per step, each holding three text cells and a hidden tick
 * image, and every later call also ticks the row before it. ScriptProgressFinished ticks the last
 * row, and CloseStatusWindow closes the window and ends its thread. The cancel button sets flags
 * that IsOperationAborted reports once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Autodesk.AnalyticalAutomationTools.UI
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml
    /// </summary>
    public partial class ProgressWindow : Window
    {
        /// <summary>
        /// Grid columns of one row: the first three hold status, step and message text, the fourth
        /// the tick image; the same values build the cell names and later look them up.
        /// </summary>
        private int[] columnsIndex = { 1, 3, 5, 7};
        /// <summary>
        /// Keyed "cell_{row}_{column}", so the message cell of row 2 is "cell_2_5".
        /// </summary>
        private Dictionary<string, TextBlock> textBlocks = new Dictionary<string, TextBlock>();
        private Dictionary<string, Image> images = new Dictionary<string, Image>();
        /// <summary>
        /// Number of rows; stays 0 when scriptInput is null, which makes UpdateStatusMessage return
        /// without drawing anything.
        /// </summary>
        private int MaxValue;
        /// <summary>
        /// Zero-based row the next update fills; only changed inside the dispatcher callback.
        /// </summary>
        private int Counter = 0;
        private const int statusGridHeight = 26; // status row height
        /// <summary>
        /// Static so the caller's thread can read it through IsOperationAborted, which clears it on
        /// each read.
        /// </summary>
        private static bool cancelPressed = false; // flag needed when cancel was pressed
        private static ProgressWindow Instance { get; set; }
        /// <summary>
        /// Unlike cancelPressed, reading this does not clear it; only ResetCancelStatus does.
        /// </summary>
        public static bool OperationCanceled { get; private set; }
        /// <summary>
        /// Only CreateStatusWindow calls this, on the window's own thread.
        /// </summary>
        private ProgressWindow(DynamoScriptInput scriptInput)
        {
            InitializeComponent();
            grid_status.Visibility = Visibility.Collapsed; 
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.Closed += WindowClosed;
            DataContext = this;
            if(scriptInput != null)
            {
                MaxValue = scriptInput.NumberOfSteps;
            }
            ResetCancelStatus();
        }
        private static void ResetCancelStatus()
        {
            cancelPressed = false;
            OperationCanceled = false;
        }

        /// <summary>
        /// Runs inside the dispatcher callback before Counter is incremented, filling row Counter;
        /// with Counter 2 and MaxValue 5 the step cell reads "3/5".
        /// </summary>
        private void UpdateState(string message)
        {
            if (textBlocks.TryGetValue($"cell_{Counter}_{columnsIndex[0]}", out var statusTextBlock))
            {
                statusTextBlock.Text = Properties.Resources.R151;
            }

            if (textBlocks.TryGetValue($"cell_{Counter}_{columnsIndex[1]}", out var stepTextBlock))
            {
                stepTextBlock.Text = $"{Counter + 1}/{MaxValue}";
            }

            if (textBlocks.TryGetValue($"cell_{Counter}_{columnsIndex[2]}", out var messageTextBlock))
            {
                messageTextBlock.Text = message;
            }
            // Row 0 has no earlier row to tick; the last row is ticked by ScripExecutionFinished.
            if (Counter > 0)
            {
                // previous step image should be Checked 
                OperationFinished(Counter - 1); // because we are dealing with ZERO-based indexing
            }
        }

        private void UpdateStatusMessage(string message)
        {
            if(Instance == null || MaxValue == 0)
            {
                return;
            }
            // When Counter equals MaxValue the call still runs, but that row has no cells, so the
            // lookups miss and only the previous row's tick is set.
            if (Counter > MaxValue)
            {
                return;
            }

            // Invoke blocks the calling thread until the window thread has run this at Background
            // priority.
            this.Dispatcher.Invoke(() =>
            {
                if (Counter == 0)
                {
                    CancelButton.Visibility = Visibility.Visible;
                    // collapse mainText and build table
                    mainText.Visibility = Visibility.Collapsed;
                    // One fixed-height row per step, e.g. 4 steps give 4 * 26 = 104.
                    grid_status.Height = MaxValue * statusGridHeight;
                    for (int i = 0; i < MaxValue; i++)
                    {
                        RowDefinition rowDefinition = new RowDefinition();
                        rowDefinition.Height =  new GridLength(statusGridHeight);
                        grid_status.RowDefinitions.Add(rowDefinition);

                        for (int j = 0; j < 3; j++) // for statuses
                        {
                            TextBlock textBlock = new TextBlock();
                            var name = $"cell_{i}_{columnsIndex[j]}";
                            textBlock.Name = name;
                            textBlock.Text = "";
                            textBlock.VerticalAlignment = VerticalAlignment.Center;
                            textBlock.HorizontalAlignment = HorizontalAlignment.Left;
                            textBlock.Height = 20;
                            textBlock.FontFamily = new FontFamily("Artifakt");
                            textBlock.FontSize = 14;
                            textBlock.FontWeight = FontWeights.Medium;

                            Grid.SetRow(textBlock, i);
                            Grid.SetColumn(textBlock, columnsIndex[j]);

                            grid_status.Children.Add(textBlock);
                            textBlocks[name] = textBlock;
                        }
                        var imageName = $"img{i}";
                        Image floatingImage = new Image
                        {
                            Name = imageName,
                            Source = new BitmapImage(new Uri($"pack://application:,,,/Autodesk.AnalyticalAutomationTools;component/Resources/checked.ico")),
                            Height = 16,
                            Width = 16,
                            Visibility = Visibility.Collapsed,
                        };
                        Grid.SetRow(floatingImage, i);
                        Grid.SetColumn(floatingImage, columnsIndex[3]);
                        grid_status.Children.Add(floatingImage);
                        images[imageName] = floatingImage;
                    }
                    grid_status.Visibility = Visibility.Visible;
                    // Beyond five rows the window, the outer grid and the line2 row each grow by
                    // one row height per extra step, e.g. MaxValue 8 adds (8 - 5) * 26 = 78.
                    if (MaxValue > 5)
                    {
                        var newHeight = (MaxValue - 5) * statusGridHeight;
                        Height += newHeight;
                        grid.Height += newHeight;
                        line2.Height = new GridLength(line2.Height.Value + newHeight);
                    }
                }
                UpdateState(message);
                Counter++;
            }, DispatcherPriority.Background);
        }

        /// <summary>
        /// Ends Dispatcher.Run in CreateStatusWindow so the window thread can finish; clearing
        /// Instance makes later static calls return early.
        /// </summary>
        private void WindowClosed(object sender, EventArgs e)
        {
            // when window is closed through the upper right [x] application exits
            if (Instance != null)
            {
                Dispatcher.InvokeShutdown();
                Instance = null;
            }
        }
        /// <summary>
        /// Close raises Closed, so WindowClosed also shuts down this window's dispatcher.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // if clicked on x, cancel, revit closed
            OperationCanceled = true;
            cancelPressed = true;
            Close();
        }
        /// <summary>
        /// Takes a zero-based row index; an index outside the range or without an image is ignored.
        /// </summary>
        private void OperationFinished(int counter)
        {
            if(counter > MaxValue || counter < 0)
            {
                return;
            }
            if (images.TryGetValue($"img{counter}", out Image tick))
            {
                tick.Visibility = Visibility.Visible;
            }
        }

        private void ScripExecutionFinished()
        {
            this.Dispatcher.Invoke(() =>
            {
                // The last row, index MaxValue-1, is ticked here;
                // UpdateState only ticks earlier rows.
                OperationFinished(MaxValue - 1); // set image to last item
            }, DispatcherPriority.Background);
        }
        /// <summary>
        /// WPF windows need an STA thread. The caller's UI culture is copied so resources resolve
        /// alike, and as a background thread it does not keep the process alive. WaitOne returns
        /// only after the window is shown, so Instance is set when this returns.
        /// </summary>
        internal static void StartStatusWindow(DynamoScriptInput scriptInput)
        {
            var progressWindowHandle = new System.Threading.AutoResetEvent(false);
            var t = new System.Threading.Thread(() => CreateStatusWindow(progressWindowHandle, scriptInput));
            t.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            t.SetApartmentState(System.Threading.ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
            var signaled = progressWindowHandle.WaitOne();
        }
        /// <summary>
        /// Clears the cancel flags first, so a cancel not yet read is dropped. Close runs on the
        /// window thread and triggers WindowClosed.
        /// </summary>
        public static void CloseStatusWindow()
        {
            ResetCancelStatus();
            if(Instance != null)
            {
                Instance.Dispatcher.Invoke(Instance.Close);
            }
        }
        /// <summary>
        /// Runs on the thread made by StartStatusWindow.
        /// </summary>
        static void CreateStatusWindow(System.Threading.AutoResetEvent handle, DynamoScriptInput scriptInput)
        {
            if(Instance != null)
            {
                // Closes an earlier window on that window's own thread before Instance is
                // replaced.
                CloseStatusWindow(); // failsafe
            }
            Instance = new ProgressWindow(scriptInput);
            Instance.Show();
            // Queued, so handle.Set runs only once Dispatcher.Run starts pumping, after Show.
            Dispatcher.CurrentDispatcher.BeginInvoke(handle.Set);
            // Blocks this thread, pumping messages until WindowClosed calls InvokeShutdown.
            Dispatcher.Run();
        }
        public static void UpdateStatus(string statusMessage)
        {
            if (Instance == null)
            {
                return;
            }
            Instance.UpdateStatusMessage(statusMessage);
        }
        /// <summary>
        /// Read-and-clear makes a cancel show up once: a second call returns false unless cancel is
        /// pressed again.
        /// </summary>
        public static bool IsOperationAborted()
        {
            // must read as this
            var operationAborted = cancelPressed;
            // and always resert cancel pressed flag
            cancelPressed = false;
            return operationAborted;
        }
        public static void ScriptProgressFinished()
        {
            if(Instance == null)
            {
                return;
            }
            Instance.ScripExecutionFinished();
        }

        /// <summary>
        /// Opens the host application's contextual help for the given context ID.
        /// </summary>
        private void OnHelpClick(object sender, RoutedEventArgs e)
        {
            var hepWindow = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.ContextId, "HID_HOW_ANALYTICAL_MODEL_WORKS");
            hepWindow.Launch();
        }
    }
}
