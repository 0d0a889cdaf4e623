/*
 * Code-behind for a substitution picker window bound to a SubstitutionViewModel. Substitute closes
 * the dialog with a true result; clearing resets the selection to Guid.Empty and null without
 * closing the window.
 */
using DatasmithRevitExporter;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace TwinmotionForRevit
{
	public partial class RenderingSubstitutionSelection : Autodesk.UI.Windows.ChildWindow
	{
		public RenderingSubstitutionSelection(SubstitutionViewModel vm)
		{
			InitializeComponent();
			DataContext = vm;
		}

		public void OnClickSubstitute(Object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		public void OnClearSelection(Object sender, RoutedEventArgs e)
		{
			if (!(DataContext is SubstitutionViewModel vm))
			{
				return;
			}
			vm.SelectedItemGuid = Guid.Empty;
			vm.SelectedSubstitution = null;
		}
	}
}
