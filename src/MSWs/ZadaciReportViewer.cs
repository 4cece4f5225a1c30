/*
 * Shows a list of task rows in an embedded local report, stamped with the current time, the
 * signed-in user's name and a flag. The list comes from the constructor or starts empty, and it is
 * bound and rendered only when the form loads.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MSWs
{
    public partial class ZadaciReportViewer : Form
    {
        /// <summary>
        /// Read only in the Load handler, so SamoRucno must be set before the form is shown; the
        /// report receives it as the text "True" or "False".
        /// </summary>
        private bool samoR; // da se prikazu samo Ručni tj nepovezani
        private List<MSWData.MSW_VW_ZadaciKomplet> lista;

        public bool SamoRucno { get => samoR; set => samoR = value; }

        public ZadaciReportViewer()
        {
            lista = new List<MSWData.MSW_VW_ZadaciKomplet>();
            InitializeComponent();
        }
        public ZadaciReportViewer(List<MSWData.MSW_VW_ZadaciKomplet> zadaci)
        {
            lista = zadaci;
            InitializeComponent();
        }

        private void ZadaciReportViewer_Load(object sender, EventArgs e)
        {
            // With no credentials the operator parameter is an empty string.
            String username = MSWData.AAA.Authorization.credentials != null ? MSWData.AAA.Authorization.credentials.username : "";
            ZadatakReportDataBindingSource.DataSource = lista;
            rv_zadaci.LocalReport.SetParameters(new Microsoft.Reporting.WinForms.ReportParameter[]
            {
                new Microsoft.Reporting.WinForms.ReportParameter("datum", DateTime.Now.ToString()),
                new Microsoft.Reporting.WinForms.ReportParameter("operater", username),
                new Microsoft.Reporting.WinForms.ReportParameter("samoRucno", samoR.ToString())
            });
            rv_zadaci.RefreshReport();
        }
    }
}
