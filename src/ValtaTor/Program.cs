/*
 * Starts the application. Main records the operating system's user name as the signed-in user in
 * both Authorization classes, then runs the main window. The main window puts the task
 * distribution and the pickers in two tabs. Each report menu item opens a new viewer as a modeless
 * window owned by the main window.
 */
using System;
using System.Windows.Forms;

namespace ValtaTor
{
    public static class Program
    {
        /// <summary>
        /// Sign-in is a service: this stand-in signs in the operating system's user.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // This runs before the main window is constructed, so credentials are already set when
            // its constructor runs.
            SELVAROData.AAA.Authorization.credentials = new SELVAROData.AAA.Credentials(Environment.UserName);
            // Both classes point to the same Credentials object, so a change to its username shows
            // through either one.
            MSWData.AAA.Authorization.credentials = SELVAROData.AAA.Authorization.credentials;
            Application.EnableVisualStyles();
            Application.Run(new GlavnaForma());
        }
    }

    /// <summary>
    /// The main window: the task distribution and the pickers in two tabs, the reports in a menu.
    /// </summary>
    public class GlavnaForma : Form
    {
        public GlavnaForma()
        {
            Text = "ValtaTor";
            Size = new System.Drawing.Size(1440, 1000);
            TabControl tabovi = new TabControl { Dock = DockStyle.Fill };
            tabovi.TabPages.Add("Zadaci");
            tabovi.TabPages.Add("Pikeri");
            tabovi.TabPages[0].Controls.Add(new ZadaciCTL { Dock = DockStyle.Fill });
            tabovi.TabPages[1].Controls.Add(new Dashboards.PrikazPikera { Dock = DockStyle.Fill });
            MenuStrip meni = new MenuStrip();
            ToolStripMenuItem izvestaji = new ToolStripMenuItem("Izveštaji");
            izvestaji.DropDownItems.Add("Uložene količine", null, (s, e) => prikazi(new Reports.UlaganjaReportViewer(-1, Reports.UlaganjaReportViewer.Mode.Artikli)));
            izvestaji.DropDownItems.Add("Uložene količine po linijama", null, (s, e) => prikazi(new Reports.UlaganjaReportViewer(-1, Reports.UlaganjaReportViewer.Mode.Linije)));
            izvestaji.DropDownItems.Add("Uložene količine detaljno", null, (s, e) => prikazi(new Reports.UlaganjaReportViewer(-1, Reports.UlaganjaReportViewer.Mode.Ulagaci)));
            izvestaji.DropDownItems.Add("Pogrešno uložene adrese", null, (s, e) => prikazi(new Reports.PogresneAdreseViewer()));
            meni.Items.Add(izvestaji);
            Controls.Add(tabovi);
            // The menu is added after the fill-docked tabs, so it takes its strip at the top first
            // and the tabs fill the rest.
            Controls.Add(meni);
            MainMenuStrip = meni;
        }

        private void prikazi(Form izvestaj)
        {
            // Show with an owner keeps the report above the main window and closes it with the
            // main window, without blocking the main window.
            izvestaj.Show(this);
        }
    }
}
