namespace MSWs
{
    partial class ZadaciReportViewer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Microsoft.Reporting.WinForms.ReportDataSource reportDataSource1 = new Microsoft.Reporting.WinForms.ReportDataSource();
            this.ZadatakReportDataBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.rv_zadaci = new Microsoft.Reporting.WinForms.ReportViewer();
            ((System.ComponentModel.ISupportInitialize)(this.ZadatakReportDataBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // ZadatakReportDataBindingSource
            // 
            this.ZadatakReportDataBindingSource.DataSource = typeof(MSWData.MSW_VW_ZadaciKomplet);
            // 
            // rv_zadaci
            // 
            this.rv_zadaci.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            reportDataSource1.Name = "DataSet1";
            reportDataSource1.Value = this.ZadatakReportDataBindingSource;
            this.rv_zadaci.LocalReport.DataSources.Add(reportDataSource1);
            this.rv_zadaci.LocalReport.ReportEmbeddedResource = "ValtaTor.Reports.PregledZadataka.rdlc";
            this.rv_zadaci.Location = new System.Drawing.Point(24, 23);
            this.rv_zadaci.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.rv_zadaci.Name = "rv_zadaci";
            this.rv_zadaci.Size = new System.Drawing.Size(1651, 971);
            this.rv_zadaci.TabIndex = 0;
            // 
            // ZadaciReportViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1701, 1019);
            this.Controls.Add(this.rv_zadaci);
            this.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.Name = "ZadaciReportViewer";
            this.Text = "ZadaciReportViewer";
            this.Load += new System.EventHandler(this.ZadaciReportViewer_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ZadatakReportDataBindingSource)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Microsoft.Reporting.WinForms.ReportViewer rv_zadaci;
        private System.Windows.Forms.BindingSource ZadatakReportDataBindingSource;
    }
}
