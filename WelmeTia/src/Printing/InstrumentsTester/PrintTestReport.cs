/*
 * Prints a test report made of one text block and up to three chart images, first through a print
 * dialog and then through a print preview. Print hands the inputs to PrinterSetup, which stores
 * them in fields and shows the dialog bound to the shared PrintDocument. On OK, PrintPreview
 * renders through printDocument_PrintPages, which reads those fields and the page counter. Page
 * one holds the first chart with the text under it. Page two is produced only when either other
 * chart is given, and it stacks those two.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace WelmeTia.Printing.InstrumentsTester
{
    public class PrintTestReport
    {
        /// <summary>
        /// These fields are filled by PrinterSetup and read by the PrintPage handler. Print clears
        /// the three images when it returns, while txt and fnt keep their last values.
        /// </summary>
        string txt;
        Font fnt;
        Image imgPMT;
        Image imgLampDout;
        Image imgLDR;

        /// <summary>
        /// This is 0 while page one is drawn and 1 for page two. The handler sets it back to 0
        /// after page two, so a later pass, such as printing from the preview, starts at page one
        /// again.
        /// </summary>
        int _currentPage;

        readonly PrintDocument pd = new PrintDocument();
        /// <summary>
        /// This form is never shown; it only lends its resource icon to the preview window.
        /// </summary>
        readonly ResourceForm frmRes = new ResourceForm();

        public PrintTestReport()
        {
            pd.PrintPage += new PrintPageEventHandler(printDocument_PrintPages);
            pd.BeginPrint += new PrintEventHandler(printDocument_BeginPrint);
        }

        public void Print(string reportText, Font reportFont, Image chartPMT, Image chartLampDout, Image chartLDR)
        {
            // Resetting before the dialogs means a pass that stopped after page one cannot make
            // this run start on page two.
            _currentPage = 0;

            // Cancelling the dialog skips the preview, so nothing is rendered.
            if (PrinterSetup(reportText, reportFont, chartPMT, chartLampDout, chartLDR) == DialogResult.OK)
            {
                PrintPreview(reportText, reportFont, chartPMT, chartLampDout, chartLDR);
            }

            _currentPage = 0;
            imgPMT = null;
            imgLampDout = null;
            imgLDR = null;
        }

        protected DialogResult PrinterSetup(string reportText, Font reportFont, Image chartPMT, Image chartLampDout, Image chartLDR)
        {
            txt = reportText;
            fnt = reportFont;

            imgPMT = chartPMT;
            imgLampDout = chartLampDout;
            imgLDR = chartLDR;

            // The dialog writes the chosen printer settings into pd, and the preview then uses the
            // same document.
            PrintDialog printDialog = new PrintDialog { Document = pd };
            return printDialog.ShowDialog();
        }

        protected DialogResult PrintPreview(string reportText, Font reportFont, Image chartPMT, Image chartLampDout, Image chartLDR)
        {
            // The preview draws its pages through pd's PrintPage handler, which reads the fields
            // set in PrinterSetup.
            var previewDialog = new PrintPreviewDialog
            {
                Icon = frmRes.Icon,
                Document = pd
            };
            return previewDialog.ShowDialog();
        }

        protected void printDocument_PrintPages(Object sender, PrintPageEventArgs ev)
        {
            int x_space = 5;
            int y_space = 5;
            int x = x_space;  
            int y = y_space;
            Graphics g = ev.Graphics;

            if (g != null)
            {
                // Example: a first chart 300 high moves y to 5 + 300 + 5 = 310, and the text is
                // drawn 20 lower, at 330.
                if (_currentPage == 0)
                {
                    var blackBrush = new SolidBrush(Color.Black);

                    if (imgPMT != null)
                    {
                        g.DrawImage(imgPMT, new PointF(x, y));
                        y += imgPMT.Height + y_space;
                    }

                    if (fnt != null)
                    {
                        g.DrawString(txt, fnt, blackBrush, x_space, y_space * 4 + y); //<--讓緊鄰列印資訊看起來更清楚
                    }

                    // Setting HasMorePages makes the framework call this handler again for page
                    // two; without it the job ends after this page.
                    if (imgLampDout != null || imgLDR != null)
                    {
                        _currentPage++;
                        ev.HasMorePages = true;
                        return;
                    }
                }
                else
                {
                    x = x_space;
                    y = y_space;
                    if (imgLampDout != null)
                    {
                        g.DrawImage(imgLampDout, new PointF(x, y));
                        y += imgLampDout.Height + y_space;
                    }

                    // The LDR chart sits under the lamp chart, or at the top margin when the lamp
                    // chart is missing.
                    if (imgLDR != null)
                    {
                        g.DrawImage(imgLDR, new PointF(x, y));
                    }

                    ev.HasMorePages = false;
                    _currentPage = 0;
                }
            }
        }

        protected void printDocument_BeginPrint(Object sender, PrintEventArgs ev)
        {
        }
    }

    /// <summary>
    /// This form serves only as the icon source for the preview dialog created in PrintPreview.
    /// </summary>
    public class ResourceForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        public ResourceForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗體設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所必須的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResourceForm));
            SuspendLayout();
            // 
            // ResourceForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(226, 203);
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            Name = "ResourceForm";
            Text = "ResourceForm";
            ResumeLayout(false);
        }

        #endregion
    }

}
