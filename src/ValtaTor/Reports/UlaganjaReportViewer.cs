/*
 * A Windows Forms window that shows one of three SSRS reports on quantities placed, chosen by Mode
 * and filtered by a priDobID value. The constructors store priDobID and mode before
 * InitializeComponent, which wires the Load handler. On Load, the handler picks the report path,
 * sets credentials and remote mode, sends that report's parameters, then refreshes the viewer. The
 * parameterless constructor leaves priDobID at -1 and mode at Artikli.
 */
namespace ValtaTor.Reports
{
    using SELVAROData;
    using SELVAROReports.AAA;
    using Microsoft.Reporting.WinForms;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class UlaganjaReportViewer : Form
    {
        /// <summary>
        /// Stays -1 unless a constructor sets it, and is then sent to the report as the string
        /// "-1".
        /// </summary>
        private int priDobID = -1;
        /// <summary>
        /// An unset field holds default(Mode), which is Artikli, the first enum member.
        /// </summary>
        private Mode mode;
        private IContainer components;
        private ReportViewer rv_ulaganja;

        public UlaganjaReportViewer()
        {
            this.InitializeComponent();
        }

        public UlaganjaReportViewer(int priDobID)
        {
            this.priDobID = priDobID;
            this.InitializeComponent();
        }

        public UlaganjaReportViewer(int priDobID, Mode mode)
        {
            this.priDobID = priDobID;
            this.mode = mode;
            this.InitializeComponent();
        }

        private void UlaganjaReportViewer_Load(object sender, EventArgs e)
        {
            this.rv_ulaganja.ServerReport.ReportServerUrl = new Uri(SELVAROData.Preferences.SSRS_URL);
            // Artikli shares a branch with default, so any integer cast to Mode that is not a
            // defined member also gets the UlozeneKolicine report.
            switch (this.mode)
            {
                case Mode.Artikli:
                default:
                    this.rv_ulaganja.ServerReport.ReportPath = "/SELVARO/SELVAROReports/UlozeneKolicine";
                    break;

                case Mode.Linije:
                    this.rv_ulaganja.ServerReport.ReportPath = "/SELVARO/SELVAROReports/UlozeneKolicineLinije";
                    break;

                case Mode.Ulagaci:
                    this.rv_ulaganja.ServerReport.ReportPath = "/SELVARO/SELVAROReports/UlozeneKolicineDetaljno";
                    break;
            }
            this.rv_ulaganja.ServerReport.ReportServerCredentials.NetworkCredentials = new CustomReportCredentials(SELVAROData.Preferences.SSRSUser, SELVAROData.Preferences.SSRSPassword).NetworkCredentials;
            this.rv_ulaganja.ProcessingMode = ProcessingMode.Remote;
            try
            {
                // The Ulagaci report gets only priDobID, while the other two share one
                // five-parameter set. For example, priDobID 42 is sent as "42".
                if (this.mode == Mode.Ulagaci)
                {
                    this.rv_ulaganja.ServerReport.SetParameters(new ReportParameter[] { new ReportParameter("priDobID", this.priDobID.ToString(), false) });
                }
                else
                {
                    // The time bounds are sent as null. The third argument hides every parameter
                    // from the viewer except samoManjak.
                    this.rv_ulaganja.ServerReport.SetParameters(new ReportParameter[] { new ReportParameter("min_vreme", (string)null, false), new ReportParameter("max_vreme", (string)null, false), new ReportParameter("priDobID", this.priDobID.ToString(), false), new ReportParameter("samoAktivne", "False", false), new ReportParameter("samoManjak", "False", true) });
                }
            }
            catch (Exception exception)
            {
                // SetParameters errors are shown to the user and not rethrown.
                MessageBox.Show("Izveštaj ne može biti prikazan. " + exception.Message, "Problem u prikazivanju izveštaja.");
            }
            // Refresh runs even if SetParameters failed above.
            this.rv_ulaganja.RefreshReport();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ReportDataSource item = new ReportDataSource();
            this.rv_ulaganja = new ReportViewer();
            base.SuspendLayout();
            this.rv_ulaganja.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right | AnchorStyles.Left;
            item.Name = "DataSet1";
            item.Value = null;
            this.rv_ulaganja.LocalReport.DataSources.Add(item);
            this.rv_ulaganja.LocalReport.ReportEmbeddedResource = "ValtaTor.Reports.UlaganjaReport.rdlc";
            this.rv_ulaganja.Location = new Point(12, 12);
            this.rv_ulaganja.Name = "rv_ulaganja";
            this.rv_ulaganja.Size = new Size(717, 506);
            this.rv_ulaganja.TabIndex = 0;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(741, 530);
            base.Controls.Add(this.rv_ulaganja);
            base.Name = "UlaganjaReportViewer";
            this.Text = "UlaganjaReportViewer";
            base.Load += new EventHandler(this.UlaganjaReportViewer_Load);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Selects both the report path and which parameter set the Load handler sends.
        /// </summary>
        public enum Mode
        {
            Artikli,
            Linije,
            Ulagaci
        }
    }
}
