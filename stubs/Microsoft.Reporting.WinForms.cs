// Stand-in for Microsoft.Reporting.WinForms (ReportViewer), which no registry serves. It renders
// no report and contacts no report server: local mode checks parameters against the embedded .rdlc
// and lists parameters and data-source rows; remote mode lists server, report path and parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public enum ProcessingMode { Local, Remote }

    public class ReportViewer : UserControl
    {
        private readonly TextBox view = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };

        public ReportViewer() { Controls.Add(view); }

        public ProcessingMode ProcessingMode { get; set; }
        public LocalReport LocalReport { get; } = new LocalReport();
        public ServerReport ServerReport { get; } = new ServerReport();

        /// <summary>
        /// Only writes a text summary into the TextBox, unlike ReportViewer, which renders the
        /// report.
        /// </summary>
        public void RefreshReport()
        {
            StringBuilder sb = new StringBuilder();
            IEnumerable<ReportParameter> parameters;
            if (ProcessingMode == ProcessingMode.Remote)
            {
                sb.AppendLine("Server: " + ServerReport.ReportServerUrl).AppendLine("Izveštaj: " + ServerReport.ReportPath);
                sb.AppendLine("Korisnik: " + (ServerReport.ReportServerCredentials.NetworkCredentials as NetworkCredential)?.UserName);
                parameters = ServerReport.Parameters;
            }
            else
            {
                sb.AppendLine("Izveštaj: " + LocalReport.ReportEmbeddedResource);
                parameters = LocalReport.Parameters;
            }
            foreach (ReportParameter p in parameters)
            {
                sb.AppendLine(p.Name + " = " + string.Join(", ", p.Values.Cast<string>().Select(v => v ?? "(null)")));
            }
            if (ProcessingMode == ProcessingMode.Local)
            {
                foreach (ReportDataSource ds in LocalReport.DataSources)
                {
                    sb.AppendLine().AppendLine(ds.Name + ":");
                    foreach (object row in (ds.Value as IEnumerable) ?? new object[0])
                    {
                        sb.AppendLine(string.Join("\t", TypeDescriptor.GetProperties(row).Cast<PropertyDescriptor>().Select(d => d.Name + "=" + d.GetValue(row))));
                    }
                }
            }
            view.Text = sb.ToString();
            view.Select(0, 0);
        }
    }

    public class ReportDataSource
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ReportParameter
    {
        public ReportParameter(string name, string value) : this(name, value, true) { }
        public ReportParameter(string name, string value, bool visible)
        {
            Name = name;
            Values.Add(value);
            Visible = visible;
        }
        public string Name { get; set; }
        public System.Collections.Specialized.StringCollection Values { get; } = new System.Collections.Specialized.StringCollection();
        public bool Visible { get; set; }
    }

    public class LocalReport
    {
        internal List<ReportParameter> Parameters = new List<ReportParameter>();
        public Collection<ReportDataSource> DataSources { get; } = new Collection<ReportDataSource>();
        public string ReportEmbeddedResource { get; set; }

        /// <summary>Throws on a parameter that the embedded report does not declare.</summary>
        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            System.IO.Stream rdlc = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .Select(a => a.GetManifestResourceStream(ReportEmbeddedResource)).FirstOrDefault(s => s != null);
            if (rdlc == null) throw new InvalidOperationException("Izveštaj " + ReportEmbeddedResource + " nije pronađen.");
            HashSet<string> declared;
            using (rdlc)
            {
                declared = new HashSet<string>(XDocument.Load(rdlc).Descendants().Where(x => x.Name.LocalName == "ReportParameter").Select(x => (string)x.Attribute("Name")));
            }
            foreach (ReportParameter p in parameters)
            {
                if (!declared.Contains(p.Name)) throw new ArgumentException("Parametar '" + p.Name + "' nije definisan u izveštaju.");
                Parameters.RemoveAll(x => x.Name == p.Name);
                Parameters.Add(p);
            }
        }
    }

    public class ServerReport
    {
        internal List<ReportParameter> Parameters = new List<ReportParameter>();
        public Uri ReportServerUrl { get; set; }
        public string ReportPath { get; set; }
        public ReportServerCredentials ReportServerCredentials { get; } = new ReportServerCredentials();

        /// <summary>
        /// Only stores the parameters and checks no names, unlike ServerReport, which works with
        /// the report server and rejects unknown parameters.
        /// </summary>
        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (ReportParameter p in parameters)
            {
                Parameters.RemoveAll(x => x.Name == p.Name);
                Parameters.Add(p);
            }
        }
    }

    public class ReportServerCredentials
    {
        public ICredentials NetworkCredentials { get; set; }
    }
}
