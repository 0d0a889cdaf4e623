/*
 * Code-behind for a parts list of mapping results. Hovering a part button asks the view model to
 * zoom to that part. Hovering a status border of a part mapped with issues builds a popup in code
 * that lists the mismatching Revit values. Image clicks are passed to the host app, and the
 * context-menu buttons only set the view model's ClickType. The state shared across handlers is
 * the static ThisControl set on load, the static SelectedButton set when a context menu opens, and
 * one Popup that is created on the first status hover and refilled on every later one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;

namespace PnIDModeler
{
    /// <summary>
    /// Interaction logic for ESW_PartsList.xaml
    /// </summary>
    public partial class ESW_PartsList : UserControl
    {
        /// <summary>
        /// Assigned only in PartListViewLoaded, and only once DataContext is a PartsListViewModel,
        /// so it holds the most recently loaded instance.
        /// </summary>
        public static ESW_PartsList ThisControl;
        /// <summary>
        /// Set from sender each time a part button's context menu opens; it is null when sender is
        /// not a Button.
        /// </summary>
        public static Button SelectedButton;

        /// <summary>
        /// Created lazily by MappingStatusBorder_MouseEnter before any of its early returns. Each
        /// show replaces the Child, and MouseLeave closes it.
        /// </summary>
        Popup _pop;
        public ESW_PartsList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Uses e.Source rather than sender. All three casts must succeed, otherwise nothing
        /// happens; when they do, hovering alone runs the zoom command with the part's PartId.
        /// </summary>
        private void PartButton_MouseEnter(object sender, MouseEventArgs e)
        {
            Button btn = e.Source as Button;
            if (btn == null)
            {
                return;
            }

            ViewModels.PartsListViewModel pvm = this.DataContext as ViewModels.PartsListViewModel;
            if (pvm == null)
            {
                return;
            }

            ViewModels.PartInfoViewModel pivm = btn.DataContext as ViewModels.PartInfoViewModel;
            if (pivm == null)
            {
                return;
            }

            pvm.ZoomToPartCommand.Execute(pivm.PartId);
        }
        /// <summary>
        /// Shows a popup only for PartStatus.MappedWithIssues. An empty or null elaboration list is
        /// read as an unmapped P&amp;ID class and gives a single red message; otherwise it gives a
        /// header plus blocks built from the class name, Tag and Size entries.
        /// </summary>
        private void MappingStatusBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            if(_pop == null)
            {
                _pop = new Popup();
            }
            Border border = e.Source as Border;
            if (border == null)
            {
                return;
            }
            List<PnIdRevitPropertyMapping> propertyMappingElaboration = null;
            bool pnidClassNotMapped = false;
            
            ViewModels.PartInfoViewModel pivm = border.DataContext as ViewModels.PartInfoViewModel;
            // The else branch also covers a DataContext that is not a PartInfoViewModel.
            if(pivm != null && pivm.MappingStatus == PartStatus.MappedWithIssues)
            {
                propertyMappingElaboration = pivm.MappingStatusElaboration;
                if(propertyMappingElaboration == null || propertyMappingElaboration.Count < 1)
                {
                    pnidClassNotMapped = true;
                }
            }
            else
            {
                return;
            }
            
            if (propertyMappingElaboration == null || propertyMappingElaboration.Count == 0)
            {
                if (!pnidClassNotMapped)
                {
                    return;
                }
            }

            // Anchored to sender, the element whose handler runs, and placed at the mouse
            // position.
            _pop.PlacementTarget = sender as Border;
            _pop.AllowsTransparency = true;
            _pop.PopupAnimation = PopupAnimation.Fade;
            _pop.Placement = PlacementMode.Mouse;

            // The callout is a 280x80 rectangle with Stretch.Fill, so inside the Grid it is scaled
            // to whatever size the dock panel's content gives the grid.
            Path callout = new Path();
            callout.Fill = Brushes.White;
            callout.Stretch = Stretch.Fill;
            callout.Stroke = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#804a4a4a"));
            callout.StrokeThickness = 2;
            callout.HorizontalAlignment = HorizontalAlignment.Stretch;
            callout.VerticalAlignment = VerticalAlignment.Stretch;
            callout.Data = Geometry.Parse("M0,0 L0,80 280,80 280,0 z");

            Label MatchHurdleLabel = new Label();

            if(pnidClassNotMapped)
            {
                TextBlock pnidClassNotMappedTb = new TextBlock();
                pnidClassNotMappedTb.Text = "The P&ID class isn't mapped.";
                pnidClassNotMappedTb.Foreground = Brushes.Red;
                pnidClassNotMappedTb.TextWrapping = TextWrapping.Wrap;
                MatchHurdleLabel.Content = pnidClassNotMappedTb;
            }
            else
            {
                MatchHurdleLabel.Content = "Revit part does not match:";

                // Pipe line rows cover several Revit pipes, so the header names only one of them.
                if (pivm.RowType == PartRowType.PipeLines)
                {
                    MatchHurdleLabel.Content = "One of Revit pipes does not match:";
                }

                MatchHurdleLabel.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#4a4a4a"));
            }
            MatchHurdleLabel.Margin = new Thickness(0, 0, 10, 5);
            MatchHurdleLabel.FontFamily = new System.Windows.Media.FontFamily("SegoeUI");
            MatchHurdleLabel.FontSize = 11;
            MatchHurdleLabel.MaxWidth = 280;
            MatchHurdleLabel.HorizontalAlignment = HorizontalAlignment.Stretch;
            // Dock order is header at the top, click hint at the bottom, then the type stack
            // panel. Because it is added last and LastChildFill is true, the stack panel takes the
            // remaining space.
            DockPanel.SetDock(MatchHurdleLabel, Dock.Top);
            MatchHurdleLabel.HorizontalAlignment = HorizontalAlignment.Center;
            MatchHurdleLabel.VerticalAlignment = VerticalAlignment.Top;

            Label ClickToZoomLabel = new Label();
            ClickToZoomLabel.Content = "Click to view part in model";
            ClickToZoomLabel.Margin = new Thickness(0, 5, 10, 0);
            ClickToZoomLabel.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#9b9b9b"));
            ClickToZoomLabel.FontFamily = new System.Windows.Media.FontFamily("SegoeUI");
            ClickToZoomLabel.FontSize = 10;
            MatchHurdleLabel.MaxWidth = 280;
            DockPanel.SetDock(ClickToZoomLabel, Dock.Bottom);
            ClickToZoomLabel.HorizontalAlignment = HorizontalAlignment.Center;
            ClickToZoomLabel.VerticalAlignment = VerticalAlignment.Bottom;

            StackPanel PartTypeInfoStackPanel = new StackPanel();
            PartTypeInfoStackPanel.Orientation = Orientation.Horizontal;
            PartTypeInfoStackPanel.HorizontalAlignment = HorizontalAlignment.Center;

            DockPanel dp = new DockPanel();
            dp.LastChildFill = true;
            dp.Margin = new Thickness(2);
            dp.HorizontalAlignment = HorizontalAlignment.Center;
            dp.VerticalAlignment = VerticalAlignment.Stretch;

            dp.Children.Add(MatchHurdleLabel);
            dp.Children.Add(ClickToZoomLabel);
            // In the unmapped-class case the stack panel is left out, so the click hint becomes
            // the last, filling child.
            if (!pnidClassNotMapped)
            {
                dp.Children.Add(PartTypeInfoStackPanel);
            }

            // Records whether a thumbnail sits at index 0 of the stack panel, so a Size block can
            // be placed right after it.
            bool partImageFound = false;
            // A null list is iterated as empty.
            foreach (PnIdRevitPropertyMapping rm in propertyMappingElaboration ?? new List<PnIdRevitPropertyMapping>())
            {
                // A class name entry is shown only when its Revit value is non-empty. The continue
                // then skips the Tag and Size checks. An empty value falls through, but matches
                // neither of them, so it adds nothing.
                if (string.Compare(rm.PnIDPropertyName, "PnPClassName", true) == 0)
                {
                    string pnidpropval = rm.PnIDPropertyValue;
                    string valStr = rm.RevitBuiltInParamActualValue;
                    if (!string.IsNullOrEmpty(valStr))
                    {
                        // A thumbnail appears only for a mismatch with a known P&ID class value.
                        // The converter is used as a plain function that returns a relative path
                        // string, or nothing.
                        if(!string.IsNullOrEmpty(pnidpropval) && rm.PropertyMismatch)
                        {
                            PartTypeToImageSourceConverter converter = new PartTypeToImageSourceConverter();
                            string thumbnailPath = converter.Convert(pnidpropval, null, null, null) as string;
                            if(!string.IsNullOrEmpty(thumbnailPath))
                            {
                                Image img = new Image();
                                Uri pnidTypeUri = new Uri(thumbnailPath, UriKind.Relative);
                                BitmapImage thumbnailBitmapImage = new BitmapImage(pnidTypeUri);
                                img.Source = thumbnailBitmapImage;
                                img.Height = 30;
                                img.Width = 30;
                                img.Stretch = Stretch.Uniform;
                                img.Margin = new Thickness(0, 0, 5, 0);
                                // With Size first, the panel goes [size], then [img,size] after
                                // this insert, then [img,size,name]. With the class name first, it
                                // goes [img,name], then Size at index 1 gives [img,size,name].
                                // Either order ends the same.
                                PartTypeInfoStackPanel.Children.Insert(0, img);
                                partImageFound = true;
                            }
                        }

                        //add typename block 
                        TextBlock tb = new TextBlock();
                        tb.Text = valStr;
                        if (rm.PropertyMismatch)
                        {
                            tb.Foreground = Brushes.Red;
                        }
                        else
                        {
                            tb.Foreground = Brushes.Black;
                        }
                        tb.FontFamily = new System.Windows.Media.FontFamily("SegoeUI");
                        tb.FontWeight = FontWeights.SemiBold;
                        tb.FontSize = 10;
                        tb.MaxWidth = 220;
                        tb.HorizontalAlignment = HorizontalAlignment.Center;
                        tb.VerticalAlignment = VerticalAlignment.Center;
                        tb.Margin = new Thickness(5, 0, 10, 0);
                        tb.TextTrimming = TextTrimming.CharacterEllipsis;
                        // Inserting at Count appends, so the type name always follows the
                        // thumbnail and any Size block.
                        PartTypeInfoStackPanel.Children.Insert(PartTypeInfoStackPanel.Children.Count, tb);
                        
                        continue;
                    }
                }
                // Only reached when the entry is not a class name with a value, so one entry adds
                // at most one block.
                if (string.Compare(rm.PnIDPropertyName, "Tag", true) == 0)
                {
                    //add tag block 
                    TextBlock tb = new TextBlock();
                    tb.Text = rm.RevitBuiltInParamActualValue;
                    if (rm.PropertyMismatch)
                    {
                        tb.Foreground = Brushes.Red;
                    }
                    else
                    {
                        tb.Foreground = Brushes.Black;
                    }
                    tb.FontFamily = new System.Windows.Media.FontFamily("SegoeUI");
                    tb.FontWeight = FontWeights.SemiBold;
                    tb.FontSize = 10;
                    tb.MaxWidth = 250;
                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                    tb.VerticalAlignment = VerticalAlignment.Center;
                    tb.Margin = new Thickness(5, 5, 5, 5);
                    // This branch runs only when the list is non-empty, so the stack panel is
                    // present as the last child. The tag is inserted just before it, which keeps
                    // the stack panel as the filling child. Docked Bottom after the click hint,
                    // the tag appears just above that hint. Several Tag entries stack in the same
                    // way.
                    DockPanel.SetDock(tb, Dock.Bottom);
                    //keep the "Click to view part in model" as the last dock panel child.
                    if (dp.Children.Count > 1)
                    {
                        dp.Children.Insert(dp.Children.Count - 1, tb);
                    }
                    else
                    {
                        dp.Children.Add(tb);
                    }
                }
                else if (string.Compare(rm.PnIDPropertyName, "Size", true) == 0)
                {
                    //add parameter size block 
                    TextBlock tb = new TextBlock();
                    tb.Text = rm.RevitBuiltInParamActualValue;
                    if (rm.PropertyMismatch)
                    {
                        tb.Foreground = Brushes.Red;
                    }
                    else
                    {
                        tb.Foreground = Brushes.Black;
                    }
                    tb.FontFamily = new System.Windows.Media.FontFamily("SegoeUI");
                    tb.FontWeight = FontWeights.SemiBold;
                    tb.FontSize = 10;
                    // Size values get a narrow 30-unit limit, unlike the wider type and tag
                    // blocks.
                    tb.MaxWidth = 30;
                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                    tb.VerticalAlignment = VerticalAlignment.Center;
                    tb.Margin = new Thickness(5, 0, 5, 0);
                    // Placed after the thumbnail when one exists, and otherwise first, ahead of
                    // the type name.
                    if (PartTypeInfoStackPanel.Children.Count > 0 && partImageFound)
                    {
                        PartTypeInfoStackPanel.Children.Insert(1, tb);
                    }
                    else
                    {
                        PartTypeInfoStackPanel.Children.Insert(0, tb);
                    }
                }
            }
            // The callout is added first, so it draws behind the dock panel as its background.
            Grid pnContainer = new Grid();
            pnContainer.Children.Add(callout);
            pnContainer.Children.Add(dp);
            // Assigning a new Child discards the previous hover's content, so blocks never pile up
            // across shows.
            _pop.Child = pnContainer;
            _pop.IsOpen = true;
        }
        /// <summary>
        /// Only closes the shared popup and keeps it for reuse.
        /// </summary>
        private void MappingStatusBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            _pop.IsOpen = false;
        }
        /// <summary>
        /// Passes both the row's view model and its Index to the host app, which decides what the
        /// additional parts are and how to show them.
        /// </summary>
        private void ExtraImage_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            Image image = e.Source as Image;
            if(image== null)
            {
                return;
            }

            ViewModels.PartInfoViewModel pivm = image.DataContext as ViewModels.PartInfoViewModel;
            if (pivm != null)
            {
                ClientApp.HostApp.ShowAdditionalPartsOfPipePart(pivm, pivm.Index);
            }
        }

        /// <summary>
        /// Marks the click handled only after the Source check, so ancestors' ordinary handlers do
        /// not also react to a marker click. A non-Image source returns before this and is not
        /// marked.
        /// </summary>
        private void DisconnectMarker_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            Image marker = e.Source as Image;
            if (marker == null)
            {
                return;
            }

            ViewModels.PartInfoViewModel pivm = marker.DataContext as ViewModels.PartInfoViewModel;
            if (pivm != null)
            {
                ClientApp.HostApp.ShowEndsOfDisconnectedPart(pivm, pivm.Index);
            }
            e.Handled = true;
        }

        /// <summary>
        /// The tooltip is assigned on each hover from ExtraPartsInfo, so it reflects the current
        /// value rather than one bound once.
        /// </summary>
        private void ExtraImage_MouseEnter(object sender, MouseEventArgs e)
        {
            Image image = e.Source as Image;
            if (image == null)
            {
                return;
            }

            ViewModels.PartInfoViewModel ext = image.DataContext as ViewModels.PartInfoViewModel;
            if(ext != null)
            {
                image.ToolTip = ext.ExtraPartsInfo;
            }
        }

        /// <summary>
        /// The direct cast throws if DataContext is some other type; a null DataContext just
        /// returns. On load the handler clears the selection, takes focus, publishes this instance
        /// via ThisControl, and resets the click mode to PlacePart.
        /// </summary>
        private void PartListViewLoaded(object sender, RoutedEventArgs e)
        {
            ViewModels.PartsListViewModel vm = (ViewModels.PartsListViewModel)this.DataContext;
            if(vm == null)
            {
                return;
            }
            vm.SelectedPart = null;
            this.Focus();
            ThisControl = this;

            ViewModels.PartsListViewModel p = this.DataContext as ViewModels.PartsListViewModel;
            if (p == null)
            {
                return;
            }
            p.ClickType = ViewModels.PartsListClickType.PlacePart;
        }

        /// <summary>
        /// Only switches the view model's click mode; any effect happens when the view model next
        /// handles a part click.
        /// </summary>
        private void Button_MapToExisting_Click(object sender, RoutedEventArgs e)
        {
            ViewModels.PartsListViewModel vm = this.DataContext as ViewModels.PartsListViewModel;
            if(vm == null)
            {
                return;
            }

            vm.ClickType = ViewModels.PartsListClickType.MapToExisting;
        }

        /// <summary>
        /// Switches the click mode to ClearMapping and does nothing else here.
        /// </summary>
        private void Button_ClearMapping_Click(object sender, RoutedEventArgs e)
        {
            ViewModels.PartsListViewModel vm = this.DataContext as ViewModels.PartsListViewModel;
            if (vm == null)
            {
                return;
            }

            vm.ClickType = ViewModels.PartsListClickType.ClearMapping;
        }

        /// <summary>
        /// Switches the click mode to IgnorePart and does nothing else here.
        /// </summary>
        private void Button_IgnorePart_Click(object sender, RoutedEventArgs e)
        {
            ViewModels.PartsListViewModel vm = this.DataContext as ViewModels.PartsListViewModel;
            if (vm == null)
            {
                return;
            }

            vm.ClickType = ViewModels.PartsListClickType.IgnorePart;
        }
        /// <summary>
        /// Records the button so code outside this handler can tell which part the opened menu
        /// refers to.
        /// </summary>
        private void PartButton_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            Button btn = sender as Button;
            SelectedButton = btn;
        }
    }
}
