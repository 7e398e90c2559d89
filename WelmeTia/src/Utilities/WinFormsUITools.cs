/*
 * Lets any thread update Windows Forms controls. When a call comes from a thread that does not own
 * the control, each helper posts itself back to the owning thread with BeginInvoke and returns at
 * once, without waiting. On the owning thread it performs the change directly. ToolStrip items
 * have no InvokeRequired, so their helpers marshal through the owning ToolStrip. Some helpers
 * return early on a null control, and the others expect one to be given. PrimaryScreenSize and
 * SmoothGraphics do no marshalling.
 */
namespace WelmeTia.Utilities
{
    public static class WinFormsUITools
    {
        /// <summary>
        /// 由於此段name會重複用到(功能有差異)，此處insert提供該條字串到TextBox控制項
        /// </summary>
        /// <param name="tb">System.Windows.Forms.TextBox</param>
        /// <param name="info">string</param>
        /// <param name="isNewParagraph">bool</param>
        /// <param name="maxLengthOfRealTimeLOG">限制顯示TEXT字串個數</param>
        /// <param name="addCRInTheEnd">bool</param>
        public static void AppendTextBox(
            System.Windows.Forms.TextBox tb,
            string info,
            bool isNewParagraph,
            int maxLengthOfRealTimeLOG,
            bool addCRInTheEnd = true)
        {
            // tb must not be null, because InvokeRequired is read before anything else. When it is
            // true, the same call is repeated later on the owning thread with the same arguments.
            if (tb.InvokeRequired)
            {
                System.Action<System.Windows.Forms.TextBox, string, bool, int, bool> tmp = AppendTextBox;
                tb.BeginInvoke(tmp, tb, info, isNewParagraph, maxLengthOfRealTimeLOG, addCRInTheEnd);
            }
            else
            {
                // Example: with a limit of 1000, a box holding 1001 characters is emptied before
                // the new text goes in. The box can therefore run past the limit by one append
                // before it is cleared.
                if (tb.Text.Length > maxLengthOfRealTimeLOG) tb.Clear();
                // The leading break, text and trailing break are built first, so they go in with
                // one AppendText call.
                var sb = new System.Text.StringBuilder();

                if (isNewParagraph)
                    sb.Append(System.Environment.NewLine);
                sb.Append(info);
                if (addCRInTheEnd)
                    sb.Append(System.Environment.NewLine);
                tb.AppendText(sb.ToString());
            }
        }

        /// <summary>
        /// A null tb returns at once. A countOfCRLF of zero or less adds no line breaks, so the
        /// next entry continues on the same line.
        /// </summary>
        public static void AppendTextBoxWithTimeStamp(System.Windows.Forms.TextBox tb, string info, int countOfCRLF)
        {
            if (tb == null) return;

            if (tb.InvokeRequired)
            {
                System.Action<System.Windows.Forms.TextBox, string, int> tmp = AppendTextBoxWithTimeStamp;
                tb.BeginInvoke(tmp, tb, info, countOfCRLF);
            }
            else
            {
                // The timestamp text comes from SystemTools, followed by a dash separator.
                tb.AppendText($"{SystemTools.LogNowDateTimeMillisecond_DTS()} - ");
                tb.AppendText(info);
                for (int i = 0; i < countOfCRLF; i++)
                {
                    tb.AppendText("\r\n");
                }
                // Scrolls to the caret, which sits at the end after the appends, so the newest
                // entry stays in view.
                tb.ScrollToCaret();
            }
        }

        public static void ChangeTextBox(System.Windows.Forms.TextBox tb, string value)
        {
            if (tb.InvokeRequired)
            {
                System.Action<System.Windows.Forms.TextBox, string> tmp = ChangeTextBox;

                tb.BeginInvoke(tmp, tb, value);
            }
            else
            {
                tb.Text = value;
            }
        }

        /// <summary>
        /// comboBox must not be null. Its value is applied later on the owning thread when the call
        /// comes from another thread.
        /// </summary>
        public static void SetComboxSelectedIndex(System.Windows.Forms.ComboBox comboBox, int value)
        {
            if (comboBox.InvokeRequired)
            {
                System.Action<System.Windows.Forms.ComboBox, int> tmp = SetComboxSelectedIndex;

                comboBox.BeginInvoke(tmp, comboBox, value);
            }
            else
            {
                // An index outside the items (other than -1, which clears the selection) goes to
                // DebugTools.HandleException instead of being thrown. On the BeginInvoke path,
                // such an exception would otherwise be raised on the UI thread.
                try
                {
                    comboBox.SelectedIndex = value;
                }
                catch (System.ArgumentOutOfRangeException ex)
                {
                    DebugTools.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// ts decides which thread does the work, so tb is expected to belong to that ToolStrip.
        /// </summary>
        public static void ChangeToolStripTextBox(System.Windows.Forms.ToolStrip ts, System.Windows.Forms.ToolStripTextBox tb, string value)
        {
            if (ts.InvokeRequired)
            {
                System.Action<System.Windows.Forms.ToolStrip, System.Windows.Forms.ToolStripTextBox, string> tmp = ChangeToolStripTextBox;
                ts.BeginInvoke(tmp, ts, tb, value);
            }
            else
            {
                tb.Text = value;
            }
        }

        /// <summary>
        /// Uses the same ToolStrip-based marshalling as ChangeToolStripTextBox and sets Enabled
        /// instead of Text.
        /// </summary>
        public static void ChangeToolStripButtonEnable(System.Windows.Forms.ToolStrip ts, System.Windows.Forms.ToolStripButton tb, bool value)
        {
            if (ts.InvokeRequired)
            {
                System.Action<System.Windows.Forms.ToolStrip, System.Windows.Forms.ToolStripButton, bool> tmp = ChangeToolStripButtonEnable;
                ts.BeginInvoke(tmp, ts, tb, value);
            }
            else
            {
                tb.Enabled = value;
            }
        }

        /// <summary>
        /// The combo box is a ToolStrip item, so its owning ToolStrip decides the thread.
        /// </summary>
        public static void ChangeToolStripComboBoxEnable(System.Windows.Forms.ToolStrip ts, System.Windows.Forms.ToolStripComboBox comboBox, bool value)
        {
            if (ts.InvokeRequired)
            {
                System.Action<System.Windows.Forms.ToolStrip, System.Windows.Forms.ToolStripComboBox, bool> tmp = ChangeToolStripComboBoxEnable;
                ts.BeginInvoke(tmp, ts, comboBox, value);
            }
            else
            {
                comboBox.Enabled = value;
            }
        }

        public static void ChangeToolStripButtonText(System.Windows.Forms.ToolStrip ts, System.Windows.Forms.ToolStripButton tb, string value)
        {
            if (ts.InvokeRequired)
            {
                System.Action<System.Windows.Forms.ToolStrip, System.Windows.Forms.ToolStripButton, string> tmp = ChangeToolStripButtonText;
                ts.BeginInvoke(tmp, ts, tb, value);
            }
            else
            {
                tb.Text = value;
            }
        }

        /// <summary>
        /// Only the tooltip changes; the button's Text is left alone.
        /// </summary>
        public static void ChangeToolStripButtonToolTipText(System.Windows.Forms.ToolStrip ts, System.Windows.Forms.ToolStripButton tb, string value)
        {
            if (ts.InvokeRequired)
            {
                System.Action<System.Windows.Forms.ToolStrip, System.Windows.Forms.ToolStripButton, string> tmp = ChangeToolStripButtonToolTipText;
                ts.BeginInvoke(tmp, ts, tb, value);
            }
            else
            {
                tb.ToolTipText = value;
            }
        }

        /// <summary>
        /// The value is trimmed before it is shown, so a null value throws when the Trim call runs.
        /// </summary>
        public static void ChangeLabelText(System.Windows.Forms.Label label, string value)
        {
            if (label.InvokeRequired)
            {
                System.Action<System.Windows.Forms.Label, string> tmp = ChangeLabelText;

                label.BeginInvoke(tmp, label, value);
            }
            else
            {
                label.Text = value.Trim();
            }
        }

        /// <summary>
        /// Unlike UpdateProgressBar, this does no range check. A value outside Minimum to Maximum
        /// throws ArgumentOutOfRangeException on whichever thread applies it.
        /// </summary>
        public static void ChangeProgressBarValue(System.Windows.Forms.ProgressBar progressBar, int value)
        {
            if (progressBar.InvokeRequired)
            {
                System.Action<System.Windows.Forms.ProgressBar, int> tmp = ChangeProgressBarValue;

                progressBar.BeginInvoke(tmp, progressBar, value);
            }
            else
            {
                progressBar.Value = value;
            }
        }

        /// <summary>
        /// A null textBox is ignored. The Switch helpers below follow this same null check and
        /// marshalling pattern.
        /// </summary>
        public static void SwitchTextBoxEnable(System.Windows.Forms.TextBox textBox, bool status)
        {
            if (textBox == null) return;
            if (textBox.InvokeRequired)
            {
                System.Action<System.Windows.Forms.TextBox, bool> tmp = SwitchTextBoxEnable;

                textBox.BeginInvoke(tmp, textBox, status);
            }
            else
            {
                textBox.Enabled = status;
            }
        }

        public static void SwitchCheckBoxEnable(System.Windows.Forms.CheckBox cb, bool status)
        {
            if (cb == null) return;
            if (cb.InvokeRequired)
            {
                System.Action<System.Windows.Forms.CheckBox, bool> tmp = SwitchCheckBoxEnable;

                cb.BeginInvoke(tmp, cb, status);
            }
            else
            {
                cb.Enabled = status;
            }
        }

        public static void SwitchButtonEnable(System.Windows.Forms.Button bt, bool status)
        {
            if (bt == null) return;
            if (bt.InvokeRequired)
            {
                System.Action<System.Windows.Forms.Button, bool> tmp = SwitchButtonEnable;

                bt.BeginInvoke(tmp, bt, status);
            }
            else
            {
                bt.Enabled = status;
            }
        }

        public static void SwitchDateTimePickerEnable(System.Windows.Forms.DateTimePicker dtp, bool status)
        {
            if (dtp == null) return;
            if (dtp.InvokeRequired)
            {
                System.Action<System.Windows.Forms.DateTimePicker, bool> tmp = SwitchDateTimePickerEnable;
                dtp.BeginInvoke(tmp, dtp, status);
            }
            else
            {
                dtp.Enabled = status;
            }
        }

        public static void SwitchComboBoxEnable(System.Windows.Forms.ComboBox cb, bool status)
        {
            if (cb == null) return;
            if (cb.InvokeRequired)
            {
                System.Action<System.Windows.Forms.ComboBox, bool> tmp = SwitchComboBoxEnable;

                cb.BeginInvoke(tmp, cb, status);
            }
            else
            {
                cb.Enabled = status;
            }
        }

        public static void SwitchRadioButtonEnable(System.Windows.Forms.RadioButton radioButton, bool status)
        {
            if (radioButton == null) return;
            if (radioButton.InvokeRequired)
            {
                System.Action<System.Windows.Forms.RadioButton, bool> tmp = SwitchRadioButtonEnable;

                radioButton.BeginInvoke(tmp, radioButton, status);
            }
            else
            {
                radioButton.Enabled = status;
            }
        }

        public static void UpdateProgressBar(System.Windows.Forms.ProgressBar pb, int value, int maximum)
        {

            if (pb.InvokeRequired)
            {
                System.Action<System.Windows.Forms.ProgressBar, int, int> tmp = UpdateProgressBar;

                pb.BeginInvoke(tmp, pb, value, maximum);
            }
            else
            {
                // Values below 0 or above maximum are dropped without any change. Maximum is set
                // before Value, so a value above the old maximum but within the new one is
                // accepted. Example: old Maximum 100, value 150, maximum 200.
                if (value > -1 && value <= maximum)
                {
                    pb.Maximum = maximum;
                    pb.Value = value;
                }
            }
        }

        /// <summary>
        /// A null form is ignored. Hiding keeps the form alive so it can be shown again.
        /// </summary>
        public static void HideForm(System.Windows.Forms.Form form)
        {

            if (form != null)
            {
                if (form.InvokeRequired)
                {
                    System.Action<System.Windows.Forms.Form> tmp = HideForm;
                    form.BeginInvoke(tmp, form);
                }
                else
                {
                    form.Hide();
                }
            }
        }

        /// <summary>
        /// On the owning thread ShowDialog blocks until the form closes. A call from another thread
        /// is only posted, so that caller does not wait, and the dialog result is discarded either
        /// way.
        /// </summary>
        public static void ShowDialogForm(System.Windows.Forms.Form form)
        {

            if (form != null)
            {
                if (form.InvokeRequired)
                {
                    System.Action<System.Windows.Forms.Form> tmp = ShowDialogForm;
                    form.BeginInvoke(tmp, form);
                }
                else
                {
                    form.ShowDialog();
                }
            }
        }

        public static System.Drawing.Size PrimaryScreenSize()
        {
            // Returns a 0 by 0 size when there is no primary screen, such as in a session without
            // a display.
            if (System.Windows.Forms.Screen.PrimaryScreen == null) return new System.Drawing.Size();
            return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;
        }

        /// <summary>
        /// Sets three quality modes on the same Graphics and returns it so calls can be chained. A
        /// null input is passed back unchanged.
        /// </summary>
        public static System.Drawing.Graphics SmoothGraphics(System.Drawing.Graphics input)
        {
            if (input != null)
            {
                input.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                input.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                input.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            }
            return input;
        }
    }
}
