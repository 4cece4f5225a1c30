/*
 * Checks the report windows and the pickers dashboard by the text they show once placed in a shown
 * form. The report tests need no database: each viewer is expected to show the server address, the
 * report path for its mode, the signed-in user and its parameters as name = value lines. The
 * pickers test first fills the test database through Baza.Pripremi.
 */
using Microsoft.Reporting.WinForms;
using System.Linq;
using System.Windows.Forms;
using ValtaTor.Reports;
using Xunit;

namespace ValtaTor.Tests
{
    /// <summary>
    /// The report forms and the pickers dashboard, shown as the main window shows them.
    /// </summary>
    public class IzvestajiTests
    {
        /// <summary>
        /// Wraps a control that is not already a Form in a new form and shows it. It returns the
        /// Text of the first child of the control's only child, so a control with more than one
        /// direct child makes Single throw. Leaving the using disposes the form and, with it, the
        /// control.
        /// </summary>
        private static string prikazi(Control control)
        {
            using (Form form = control as Form ?? new Form { Controls = { control } })
            {
                form.Show();
                return control.Controls.OfType<Control>().Single().Controls[0].Text;
            }
        }

        /// <summary>
        /// The expected parameter text lists each parameter of the mode in order, and "(null)"
        /// stands for a parameter set to no value, as Artikli sets both time bounds.
        /// </summary>
        [Theory]
        [InlineData(UlaganjaReportViewer.Mode.Artikli, "/UlozeneKolicine\n", "min_vreme = (null)\nmax_vreme = (null)\npriDobID = -1\nsamoAktivne = False\nsamoManjak = False")]
        [InlineData(UlaganjaReportViewer.Mode.Linije, "/UlozeneKolicineLinije\n", "samoManjak = False")]
        [InlineData(UlaganjaReportViewer.Mode.Ulagaci, "/UlozeneKolicineDetaljno\n", "Korisnik: valtator\npriDobID = -1\n")]
        public void UlaganjaShowsTheServerReportOfItsModeWithItsParameters(UlaganjaReportViewer.Mode mode, string path, string parameters)
        {
            // -1 is passed as the first argument, and the expected text shows it as priDobID = -1.
            string shown = prikazi(new UlaganjaReportViewer(-1, mode));

            Assert.Contains("Server: http://127.0.0.1/ReportServer", shown);
            Assert.Contains("Izveštaj: /SELVARO/SELVAROReports" + path, shown);
            Assert.Contains(parameters, shown);
        }

        [Fact]
        public void PogresneAdreseShowsItsServerReport()
        {
            Assert.Contains("/SELVARO/SELVAROReports/PogresnoUlozeniArtikli", prikazi(new PogresneAdreseViewer()));
        }

        [Fact]
        public void PikeriShowsEachPickerWithHisLatestState()
        {
            // Ana has two log states, "Pauza" at 08:00 and "Radi" at 09:30, and Bojan has none.
            Baza.Pripremi();
            Dashboards.PrikazPikera pikeri = new Dashboards.PrikazPikera();
            using (new Form { Controls = { pikeri } })
            {
                pikeri.FindForm().Show();
                ListView lista = pikeri.Controls.OfType<ListView>().Single();
                // Only Ana's later state and its time are shown. Bojan, with no log rows, is shown
                // by name alone.
                Assert.Equal(new[] { "Ana: Radi (01.12.2026 09:30)", "Bojan" }, lista.Items.Cast<ListViewItem>().Select(i => i.Text));
            }
        }
    }
}
