/*
 * Code-behind for the substitution list view; pressing the search box's clear button empties the
 * bound view-model's SearchText.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace TwinmotionForRevit
{
	public partial class SubstitutionCollectionView : UserControl
	{
		public SubstitutionCollectionView()
		{
			InitializeComponent();
		}

		private void PART_ContentHostClearButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			SubstitutionViewModel vm = DataContext as SubstitutionViewModel;
			vm.SearchText = "";
		}
	}
}
