namespace ValtaTor.Reports
{
    using SELVAROData;
    using SELVAROReports.AAA;
    using Microsoft.Reporting.WinForms;
    using System.Windows.Forms;
    using UIControls;
}
