/*
 * Edits one day's 24 hourly fractions in `ds` through a column of percent text boxes built in
 * code. The constructor adds one box per hour and binds it two-way to an int in `Percent`, with
 * `PercentValidationRule` checking each entry. Each box also gets its own
 * `IndexedValueChangeEvent` handler, which writes the parsed value into `ds` as a fraction. `ds`
 * must be assigned before `Refresh`, which copies its values back into the boxes as whole
 * percents.
 */
using static EnergyAnalysis.Dialogs.RevitTransferObjects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;

namespace DayEasy
{
    public partial class EasyDayUsage : UserControl
    {
        public DaySchedule ds;

        /// <summary>
        /// Holds the 24 hour boxes in hour order, so `Refresh` can index them by hour.
        /// </summary>
        readonly List<TextBox> textboxs = new List<TextBox>();

        /// <summary>
        /// Binding source for the boxes, one zero per hour, filled in step with the boxes.
        /// </summary>
        readonly List<int> Percent = new List<int>();


        readonly PercentValidationRule percentValidationRule = new PercentValidationRule();  


        public EasyDayUsage()
        {
            InitializeComponent();
            for (int hour = 0; hour < 24; hour++)
            {
              
                var tb = new TextBox()
                {
                    TextAlignment = System.Windows.TextAlignment.Right,
                    Name = "HourTextBox" + hour.ToString()
                };
                // A separate handler object per box carries its hour, so a single handler method
                // can tell which entry of `ds` to update.
                tb.TextChanged += new IndexedValueChangeEvent(hour, this).Text_ValueChanged;
                Percent.Add(0);
                // PropertyChanged makes each keystroke push the text to the binding at once,
                // rather than only on focus loss.
                tb.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding("[" + hour.ToString() + "]")
                {
                    Source = Percent,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                    UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
                });
                var textBoxBinding = System.Windows.Data.BindingOperations.GetBinding(tb, TextBox.TextProperty);
                textBoxBinding.ValidationRules.Add(percentValidationRule);
                textboxs.Add(tb);
                // Hours 0–23 go into grid rows 1–24 of column 1, so row 0 holds none of these
                // boxes.
                Grid.SetRow(tb, hour + 1);
                Grid.SetColumn(tb, 1);
                grid.Children.Add(tb);
            }
        }


        public void Refresh()
        {
            // Setting each Text fires `TextChanged`, which writes the rounded value back into
            // `ds`, so `Refresh` also rounds `ds` to whole percents.
            for (int i = 0; i < 24; i++)
            {
                // Example: 0.456 gives `Convert.ToInt32(45.6)` = 46, shown as "46" and written
                // back as 0.46.
                textboxs[i].Text = Convert.ToInt32(ds[i] * 100).ToString();
            }
            
        }


        private class IndexedValueChangeEvent
        {
            public readonly int hour;
            public readonly EasyDayUsage parent;

            public IndexedValueChangeEvent(int hour, EasyDayUsage parent)
            {
                this.hour = hour;
                this.parent = parent;  
            }

            public void Text_ValueChanged(Object sender, TextChangedEventArgs e)
            {
                if (parent.ds != null)
                {
                    try
                    {

                        TextBox text = (TextBox)sender;

                        // Runs whether or not validation accepts the text; out-of-range values are
                        // clamped, so "150" stores 1.0 and "-5" stores 0.0. Text that does not
                        // parse, such as an empty box, leaves `ds` unchanged.
                        parent.ds[hour] = Math.Max(0.0, Math.Min(Int32.Parse(text.Text) / 100.0, 1.0));
                    } catch (FormatException) { } catch (OverflowException) { }
                }
            }
        }


       

        public class PercentValidationRule : ValidationRule
        {
            /// <summary>
            /// Accepts only whole numbers from 0 to 100; anything else returns a failed result with
            /// a message.
            /// </summary>
            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                try {
                    int percent = 0;
                    percent = Int32.Parse((string)value);
                    if (percent < 0 || percent > 100)
                    {
                        return new ValidationResult(false, "Enter a valid percent");
                    }
                }
                catch (Exception e) when (e is FormatException || e is OverflowException)
                {
                    return new ValidationResult(false, "Illegal characters or " + e.Message);
                }

                return ValidationResult.ValidResult;
            }
        }
    }
}
