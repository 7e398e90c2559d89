/*
 * A modal dialog that shows an operation label, the elapsed time and a wait message until a
 * TaskExitStatus reports that it is finished. Show stores the label, the unit and the status, then
 * opens the dialog. The Load handler records the start time and starts a 100 ms timer. Each tick
 * rewrites the label and closes the form once the status has IsFinished set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace WelmeTia.Utilities
{
    [ExcludeFromCodeCoverage]
    public class FormBusy : Form
    {
        /// <summary>
        /// Each value's position (0, 1, 2) indexes both InformationList and TimeSpanFormat, so the
        /// three collections must stay in the same order.
        /// </summary>
        public enum WaitingPeriodUnit
        {
            Seconds,
            Minutes,
            Hours
        }

        protected WaitingPeriodUnit _waitingPeriod;
        protected Timer timer;
        protected DateTime startTime;
        protected TaskExitStatus _state;
        private System.ComponentModel.IContainer components;
        private Label labelInformation;
        protected List<string> InformationList { get; } = [
            "Please wait, this might take a several seconds...",
            "Please wait, this might take a several minutes...",
            "Please wait, this might take a several hours..."
            ];

        /// <summary>
        /// For Seconds and Minutes the format is mm:ss. For example, 2 minutes 5 seconds elapsed
        /// shows "02:05", and Hours shows "00:02:05".
        /// </summary>
        protected List<string> TimeSpanFormat { get; } = [
            @"mm\:ss",
            @"mm\:ss",
            @"hh\:mm\:ss"
            ];

        protected string _operatingInfo = "";

        public FormBusy()
        {

            InitializeComponent();
            // Replaces the designer title "FormBusy" with a blank one.
            this.Text = " ";
            this.Load += FormBusy_Load;

            timer = new Timer() { Interval = 100, Enabled = false };
            timer.Tick += Timer_Tick;
        }

        private void Timer_Tick(object? sender, EventArgs e)
        {
            // The text is the operating info, then the elapsed time in the unit's format, then a
            // new line, then the unit's wait message.
            labelInformation.Text = new StringBuilder()
                        .Append(_operatingInfo)
                        .Append((DateTime.Now - startTime).ToString(TimeSpanFormat[(int)_waitingPeriod]))
                        .Append("\r\n")
                        .Append(InformationList[(int)_waitingPeriod])
                        .ToString();
            // The form closes only after the timer is switched off, so no further tick runs
            // against the closed form.
            if (_state != null && _state.IsFinished)
            {
                timer.Enabled = false;
                this.Close();
            }
        }

        private void FormBusy_Load(object? sender, EventArgs e)
        {
            startTime = DateTime.Now;
            timer.Enabled = true;
        }

        public void Show(string operatingInfo, WaitingPeriodUnit waitingPeriod, TaskExitStatus state)
        {
            // With a null status the form is closed and never shown, because there would be
            // nothing to poll.
            if (state == null)
            {
                this.Close();
                return;
            }
            _operatingInfo = operatingInfo;
            _waitingPeriod = waitingPeriod;
            _state = state;
            timer.Enabled = true;
            this.ShowDialog();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The timer is created in the constructor rather than through components, so it is
                // disposed here on its own.
                timer.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            labelInformation = new Label();
            SuspendLayout();
            // 
            // labelInformation
            // 
            labelInformation.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            labelInformation.Location = new System.Drawing.Point(14, 10);
            labelInformation.Margin = new Padding(4, 0, 4, 0);
            labelInformation.Name = "labelInformation";
            labelInformation.Size = new System.Drawing.Size(730, 86);
            labelInformation.TabIndex = 0;
            labelInformation.Text = "Please wait....";
            labelInformation.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // FormBusy
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(757, 105);
            ControlBox = false;
            Controls.Add(labelInformation);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Margin = new Padding(4, 3, 4, 3);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormBusy";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "FormBusy";
            ResumeLayout(false);
        }
    }
}
