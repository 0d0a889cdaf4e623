/*
 * Records mouse and resize activity on a PictureBox and applies it again on replay. The On*
 * handlers record each event under a name with its values, such as button, click count,
 * coordinates, wheel delta or size. The private methods with matching names take those values back
 * as strings in the same order and parse them. They then reapply them through ControlMouse,
 * through the control's protected OnMouseMove/OnMouseWheel via reflection, or by setting Size.
 */
using System;
using System.Windows.Forms;

namespace AddInJournalClient
{
    internal class WinformJournalPictureBox : WinformJournalControl
    {
        public override void AddEventHandlers()
        {
            AddEventHandler("MouseDown", "OnMouseDown");
            // MouseUp is used as the mouse-up signal, so every release is recorded.
            AddEventHandler("MouseUp", "OnMouseUp");
            AddEventHandler("MouseMove", "OnMouseMove");
            AddEventHandler("MouseWheel", "OnMouseWheel");
            AddEventHandler("SizeChanged", "OnSizeChanged");
        }

        private void OnMouseDown(Object sender, MouseEventArgs e)
        {
            try
            {
                // Argument order Button, Clicks, X, Y must match the parameter order of
                // MouseDown(mouseButton, clicks, x, y).
                Record("MouseDown", e.Button, e.Clicks, e.X, e.Y);
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        private void OnMouseUp(Object sender, EventArgs e)
        {
            try
            {
                // The cast relies on MouseUp supplying MouseEventArgs.
                MouseEventArgs evt = (MouseEventArgs)e;
                // No click count is recorded here, matching MouseUp(mouseButton, x, y).
                Record("MouseUp", evt.Button, evt.X, evt.Y);    
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        private void OnMouseMove(Object sender, MouseEventArgs e)
        {
            try
            {
                Record("MouseMove", e.Button, e.X, e.Y);                
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        private void OnMouseWheel(Object sender, MouseEventArgs e)
        {
            try
            {
                // No button is recorded for the wheel, so the MouseWheel replay method supplies
                // MouseButtons.None itself.
                Record("MouseWheel", e.X, e.Y, e.Delta);
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        private void OnSizeChanged(Object sender, EventArgs e)
        {
            try
            {
                PictureBox pictureBox = Get<PictureBox>();
                System.Drawing.Size size = pictureBox.Size;
                // Recorded as "Size" rather than "SizeChanged", so the entry pairs with the
                // Size(width, hight) method below.
                Record("Size", size.Width, size.Height);
            }
            catch (Exception ex)
            {
                JournalWriter.WriteComment(ex.ToString());
            }
        }

        private void MouseDown(String mouseButton, String clicks, String x, String y)
        {
            // Enum.Parse turns the button name back into the enum, e.g. "Left" gives
            // MouseButtons.Left, and throws on an unknown name.
            MouseButtons mb = (MouseButtons)Enum.Parse(typeof(MouseButtons), mouseButton);
            // Only a count of exactly 1 counts as a single click; a recorded 2 passes false.
            bool singleClick = int.Parse(clicks) == 1;
            int intX = int.Parse(x);
            int intY = int.Parse(y);
            int intClicks = int.Parse(clicks);
            ControlMouse.MouseDown(Get<PictureBox>(), mb, singleClick, intX, intY);
        }

        private void MouseUp(String mouseButton, String x, String y)
        {
            MouseButtons mb = (MouseButtons)Enum.Parse(typeof(MouseButtons), mouseButton);
            int intX = int.Parse(x);
            int intY = int.Parse(y);
            ControlMouse.MouseUp(Get<PictureBox>(), mb, intX, intY);
        }

        private void MouseMove(String mouseButton, String x, String y)
        {
            MouseButtons mb = (MouseButtons)Enum.Parse(typeof(MouseButtons), mouseButton);
            int intX = int.Parse(x);
            int intY = int.Parse(y);
            // Click count and delta are 0 because a move entry carries neither.
            MouseEventArgs evt = new MouseEventArgs(mb, 0, intX, intY, 0);
            // Calling the protected OnMouseMove raises the control's MouseMove event with the
            // replayed coordinates.
            ReflectionUtil.Invoke(Get<PictureBox>(), "OnMouseMove", evt);
        }

        private void MouseWheel(String x, String y, String delta)
        {
            int intX = int.Parse(x);
            int intY = int.Parse(y);
            int intDelta = int.Parse(delta);
            // HandledMouseEventArgs lets wheel handlers mark the event handled; clicks are 0
            // because none are recorded.
            HandledMouseEventArgs evt = new HandledMouseEventArgs(MouseButtons.None, 0, intX, intY, intDelta);
            ReflectionUtil.Invoke(Get<PictureBox>(), "OnMouseWheel", evt);
        }

        private void Size(String width, String hight)
        {
            // int.Parse throws on non-numeric text, and that exception leaves this method.
            int w = int.Parse(width);
            int h = int.Parse(hight);
            System.Drawing.Size size = new System.Drawing.Size(w, h);
            Get<PictureBox>().Size = size;
        }
    }
}
