/*
 * A Windows Forms window that shows a single fixed report from an SSRS server in remote mode.
 * InitializeComponent builds a ReportViewer that fills the form and hooks the Load event. The
 * server address, credentials and report path are only applied in the Load handler, from values
 * held in Preferences. No report parameters are set, so the viewer is refreshed with nothing but
 * those server settings.
 */
namespace ValtaTor.Reports
{
    using SELVAROData;
    using SELVAROReports.AAA;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Microsoft.Reporting.WinForms;
    using UIControls;

    public class PogresneAdreseViewer : Form
    {
        private IContainer components;
        private ReportViewer rv_pogreseAdrese;

        public PogresneAdreseViewer()
        {
            this.InitializeComponent();
        }

        private void PogresneAdreseViewer_Load(object sender, EventArgs e)
        {
            // new Uri throws if the preference is not a valid absolute URI, and nothing in this
            // handler catches that.
            this.rv_pogreseAdrese.ServerReport.ReportServerUrl = new Uri(SELVAROData.Preferences.SSRS_URL);
            this.rv_pogreseAdrese.ServerReport.ReportServerCredentials.NetworkCredentials = new SELVAROReports.AAA.CustomReportCredentials(SELVAROData.Preferences.SSRSUser, SELVAROData.Preferences.SSRSPassword).NetworkCredentials;
            this.rv_pogreseAdrese.ServerReport.ReportPath = "/SELVARO/SELVAROReports/PogresnoUlozeniArtikli";
            this.rv_pogreseAdrese.ProcessingMode = ProcessingMode.Remote;
            // Rendering starts only after the URL, credentials, path and remote mode are all set.
            this.rv_pogreseAdrese.RefreshReport();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The four-sided anchor makes the viewer stretch with the form when it is resized.
        /// </summary>
        private void InitializeComponent()
        {
            ReportDataSource item = new ReportDataSource();
            this.rv_pogreseAdrese = new ReportViewer();
            base.SuspendLayout();
            this.rv_pogreseAdrese.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right | AnchorStyles.Left;
            item.Name = "DataSet1";
            item.Value = null;
            this.rv_pogreseAdrese.LocalReport.DataSources.Add(item);
            this.rv_pogreseAdrese.LocalReport.ReportEmbeddedResource = "ValtaTor.Reports.UlaganjaReport.rdlc";
            this.rv_pogreseAdrese.Location = new Point(12, 12);
            this.rv_pogreseAdrese.Name = "rv_ulaganja";
            this.rv_pogreseAdrese.Size = new Size(717, 506);
            this.rv_pogreseAdrese.TabIndex = 0;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(741, 530);
            base.Controls.Add(this.rv_pogreseAdrese);
            base.Name = "PogresneAdreseViewer";
            this.Text = "PogresneAdreseViewer";
            base.Load += new EventHandler(this.PogresneAdreseViewer_Load);
            base.ResumeLayout(false);
        }
    }
}
