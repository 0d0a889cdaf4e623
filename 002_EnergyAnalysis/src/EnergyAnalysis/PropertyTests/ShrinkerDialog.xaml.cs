/*
 * Lets a user pick one property from a combined list and run the shrinker on it against the Revit
 * document given to the dialog. A click builds a Shrinker from the selected property, reads a step
 * count from the text box, and appends debug output to a text file.
 */
using PropertyTesting;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Autodesk.Revit.DB;

using Autodesk.UI.Windows;
namespace EnergyAnalysis.PropertyTests
{
    /// <summary>
    /// Interaction logic for ShrinkerDialog.xaml
    /// </summary>
    public partial class ShrinkerDialog : ChildWindow
    {

        private readonly Document doc;
        /// <summary>
        /// The order is all EAM properties, then the gbXML ones, then the slow EAM ones. The list
        /// is built once and shared by every dialog instance.
        /// </summary>
        public static readonly List<IProperty> properties =
            [..PropertyTesting.EamProps.EAMProperties
            .Cast<IProperty>()
            .Concat(PropertyTesting.GbxmlProps.GbxmlProperties
            .Cast<IProperty>()
            .Concat(PropertyTesting.EamProps.SlowEAMProperties
            .Cast<IProperty>()))];
        public ShrinkerDialog(Document doc)
        {
            this.InitializeComponent();
            this.PropsListBox.ItemsSource = properties;
            this.doc = doc;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var prop = this.PropsListBox.SelectedItem as IProperty;
            using StreamWriter dbgOut = File.AppendText("shrinker.txt");

            // The writer just above appends to shrinker.txt in the current directory, so output
            // from successive runs accumulates. The using declaration closes it even on the early
            // return below.
            var shrinker = new Shrinker() { RevitDoc = doc, Prop = prop!, DebugOutput = dbgOut };
            // Empty or non-numeric text in the step box means no shrinking starts.
            if (!Int32.TryParse(this.shrink_steps.Text, out int steps))
                return;
            shrinker.Shrink(steps);
            dbgOut.Close();
        }


    }
}
