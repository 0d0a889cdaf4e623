/*
 * Records each value change made while the control is focused as SetValue with the decimal value.
 * SetValue replays it by parsing the string and assigning it to Value, which throws
 * ArgumentOutOfRangeException for a value outside Minimum to Maximum.
 */
using System;
using System.Windows.Forms;

namespace AddInJournalClient
{
    internal class WinformJournalNumericUpDown : WinformJournalControl
    {
        public override void AddEventHandlers()
        {
            AddEventHandler("ValueChanged", "OnValueChanged");
        }

        private void OnValueChanged(Object sender, EventArgs e)
        {
            try
            {
                if (IsControlFocused(true))
                {
                    decimal value = Get<NumericUpDown>().Value;
                    Record("SetValue", value);
                }
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        public void SetValue(String value)
        {
            decimal val = Decimal.Parse(value);
            Get<NumericUpDown>().Value = val;
        }
    }
}
