/*
 * Hosts the distribution screen in a shown form and drives it through its private handlers and
 * fields, reached by reflection. Each test starts from the database of Baza.Pripremi with orders
 * P1 (stations A, B, C) and P2 (station D). Menus are opened with a window message, so their
 * Opening handlers run as they do for a right click. Windows Forms timers answer or close dialogs,
 * because they tick on the UI thread while a handler waits.
 */
using MSWData.Zadaci;
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Xunit;

namespace ValtaTor.Tests
{
    /// <summary>
    /// The task-distribution screen in a shown form, driven through its own handlers.
    /// </summary>
    public sealed class ZadaciCTLTests : IDisposable
    {
        private readonly Form form = new Form();
        private readonly ZadaciCTL ctl;

        /// <summary>
        /// A new form and screen per test, shown so that handles exist for the grids and for the
        /// window messages sent to them.
        /// </summary>
        public ZadaciCTLTests()
        {
            Baza.Pripremi();
            ctl = new ZadaciCTL { Dock = DockStyle.Fill };
            form.Controls.Add(ctl);
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        /// <summary>
        /// Reads a private instance field by name. A renamed field makes GetField return null, and
        /// the test then fails with a NullReferenceException.
        /// </summary>
        private T polje<T>(string name)
        {
            return (T)typeof(ZadaciCTL).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ctl);
        }

        /// <summary>
        /// Invokes a private instance method by name. Exceptions thrown by the handler arrive
        /// wrapped in a TargetInvocationException.
        /// </summary>
        private void pozovi(string name, params object[] args)
        {
            typeof(ZadaciCTL).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ctl, args);
        }

        private string[] stanice(string slot)
        {
            return polje<AktivniZadaci>("zadaci").GetSlot(slot).zadaciStanice.Select(z => z.Stanica).ToArray();
        }

        /// <summary>
        /// Selects the order, then all stations of it, and opens the total grid's menu on them.
        /// </summary>
        private ContextMenuStrip izaberiPorudzbinu(int index)
        {
            DataGridView porudzbine = (DataGridView)polje<RadGridView>("rgv_aktivnePor").Controls[0];
            porudzbine.ClearSelection();
            porudzbine.Rows[index].Selected = true;
            DataGridView total = polje<DataGridView>("dgvTotal");
            total.SelectAll();
            return otvoriMeni(total);
        }

        /// <summary>
        /// Opens the grid's context menu as a right click does.
        /// </summary>
        private static ContextMenuStrip otvoriMeni(DataGridView grid)
        {
            Point p = grid.PointToScreen(Point.Empty);
            Message m = Message.Create(grid.Handle, 0x7B, grid.Handle, (IntPtr)((p.Y << 16) | p.X));
            typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { m });
            return grid.ContextMenuStrip;
        }

        /// <summary>
        /// The handlers take MouseUp/MouseDown arguments, so a left click at 0,0 is passed along
        /// with the item as sender.
        /// </summary>
        private void klik(string handler, ToolStripItem item)
        {
            pozovi(handler, item, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
        }

        private void raspodeli(int porudzbina)
        {
            // MouseDown runs before MouseUp, as in a real click on the item.
            izaberiPorudzbinu(porudzbina);
            ToolStripMenuItem raspodeli = polje<ToolStripMenuItem>("TSMI_Raspodeli");
            klik("TSMI_Raspodeli_MouseDown", raspodeli);
            klik("TSMI_Raspodeli_MouseUp", raspodeli);
        }

        // The grid hands its selected rows over last first: C (7 kg), B (30 kg), A (10 kg).
        [Fact]
        public void RaspodeliPutsEachStationOfTheSelectedOrderIntoTheLightestSlotThatTakesIt()
        {
            raspodeli(0);

            // Mass 47 is 10 + 30 + 5 + 2: all of P1 including the manual task of C.
            Assert.Equal(new[] { "A", "B", "C" }, stanice("MTOT"));
            Assert.Equal("47", polje<UIControls.ValueLabel>("lbl_TOTmasa").Text);
            Assert.Equal(new[] { "C" }, stanice("M1m"));
            Assert.Equal(new[] { "B" }, stanice("M1v"));
            Assert.Equal(new[] { "A" }, stanice("M2s"));
            Assert.Equal("30", polje<UIControls.ValueLabel>("lbl_M1vMasa").Text);
            // C counts two picks, one for its line task and one for its manual task.
            Assert.Equal("2", polje<Label>("lbl_M1mPikova").Text);
            // Only D, the station of the other order, stays unplanned.
            Assert.Equal(new[] { "D" }, stanice("MPRE"));
        }

        [Fact]
        public void PrimeniPlansOnlyIntoTheCheckedSlots()
        {
            // The slots submenu is looked up by name in the menu that izaberiPorudzbinu opened.
            ToolStripMenuItem podmeni = (ToolStripMenuItem)izaberiPorudzbinu(0).Items["TSMI_Slotovi"];
            podmeni.ShowDropDown();
            // PerformClick checks M4s and M5s, so only these two are offered to Primeni.
            foreach (ToolStripMenuItem slot in podmeni.DropDownItems.OfType<ToolStripMenuItem>().Where(i => i.Text == "M4s" || i.Text == "M5s"))
            {
                slot.PerformClick();
            }
            klik("TMS_Primeni_MouseUP", podmeni.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Primeni"));

            // The worked order: C (7 kg) goes to M4s, B (30 kg) to the still empty M5s, and A (10
            // kg) to M4s, which at 7 kg is lighter than M5s at 30 kg.
            Assert.Equal(new[] { "C", "A" }, stanice("M4s"));
            Assert.Equal(new[] { "B" }, stanice("M5s"));
        }

        [Fact]
        public void M1TezinaMovesTheLimitBetweenM1mAndM1v()
        {
            // Raising the M1 limit to 40 must take effect on the next distribution.
            polje<NumericUpDown>("M1Tezina").Value = 40m;
            raspodeli(0);

            Assert.Empty(stanice("M1v"));
            Assert.Equal(new[] { "B" }, stanice("M2s"));
            Assert.Equal("10", polje<UIControls.ValueLabel>("lbl_M3mMasa").Text);
            // The slot submenu label is expected to carry the new limit, here "M1m (do 40)".
            Assert.Contains(polje<ContextMenuStrip>("cmstrip_dgv_slot").Items.Find("TSMI_Slotovi", false).Cast<ToolStripMenuItem>().Single().DropDownItems.Cast<ToolStripItem>(), i => i.Text == "M1m (do 40)");
        }

        [Fact]
        public void UkloniAndUkloniSveReturnStationsToMpre()
        {
            raspodeli(0);
            DataGridView m1m = polje<DataGridView>("dgv_M1mStanice");
            m1m.SelectAll();
            // Selects all of M1m and clicks the first item of its menu (Ukloni).
            klik("ukloniToolStripMenuItem_MouseUp", otvoriMeni(m1m).Items[0]);
            Assert.Empty(stanice("M1m"));
            // C returns to MPRE behind D, which was already waiting there.
            Assert.Equal(new[] { "D", "C" }, stanice("MPRE"));

            klik("TSMI_UkloniSve_MouseUp", polje<ToolStripMenuItem>("TSMI_UkloniSve"));
            // UkloniSve returns all four stations A, B, C and D.
            Assert.Equal(4, stanice("MPRE").Length);
        }

        [Fact]
        public void AktivirajWritesSlotAndStatusOfThePlannedTasksAndEmptiesThePlan()
        {
            raspodeli(0);
            // The handler receives no sender here.
            klik("btn_aktiviraj_MouseUp", null);

            // Each task is listed as station:slot:status, ordered by station. C appears twice,
            // once for its line task and once for its manual task. D was never planned and keeps
            // no slot and its first status.
            Assert.Equal("A:M2s:2 B:M1v:2 C:M1m:2 C:M1m:2 D::1", Baza.Sql("SELECT string_agg(h.stanica || ':' || coalesce(z.slot, '') || ':' || z.status, ' ' ORDER BY h.stanica) FROM porudzbine_zadaci z JOIN porudzbine_hederi h USING (hpid)"));
            Assert.Empty(stanice("M1m").Concat(stanice("M1v")).Concat(stanice("M2s")));
            // The lowest status of P1's tasks is expected to be Raspodeljen after activation.
            Assert.Equal((byte)StatusZadatka.Raspodeljen, polje<AktivniZadaci>("zadaci").Porudzbine[0].minStatus);
        }

        [Fact]
        public void PolledChangesWaitForRefreshInManualModeAndApplyAtOnceInAutomaticMode()
        {
            ZadaciChangePoller poller = polje<ZadaciChangePoller>("zpoller");
            // Stops the timer so that the test alone decides when polling happens.
            poller.stopPolling();
            pozovi("updateCTL1_refreshRequest", null, EventArgs.Empty);
            UIControls.UpdateCTL update = polje<UIControls.UpdateCTL>("updateCTL1");
            AktivniZadaci zadaci = polje<AktivniZadaci>("zadaci");

            Baza.Sql("INSERT INTO porudzbine (broj) VALUES (@p0)", "P3");
            Baza.Stanica(3, "E", 1m);
            poller.poll();
            // In manual mode the screen only reports the counts of changed orders, lines and
            // tasks.
            Assert.Equal("Promene: P:1, L:1, Z:1", update.Status);
            // P3 is not loaded until a refresh is requested.
            Assert.Equal(2, zadaci.Porudzbine.Count);
            pozovi("updateCTL1_refreshRequest", null, EventArgs.Empty);
            Assert.Equal("P3", zadaci.Porudzbine[2].Broj);
            Assert.Contains("E", stanice("MPRE"));

            // In automatic mode the next poll applies the change at once: deleting P2 removes it
            // and its station D.
            update.AutomaticUpdate = true;
            Baza.Sql("DELETE FROM porudzbine WHERE broj = @p0", "P2");
            poller.poll();
            Assert.Equal(new[] { "P1", "P3" }, zadaci.Porudzbine.Select(p => p.Broj));
            Assert.DoesNotContain("D", stanice("MPRE"));
        }

        // The poller's thread resets holdForUpdate, then its sync waits for a table lock taken here
        // until Raspodeli waits too, and asks on the UI thread. The last timer ends a hang.
        [Fact]
        public void RaspodeliWaitsForABackgroundSyncThatAsksTheUser()
        {
            raspodeli(0);
            ZadaciChangePoller poller = polje<ZadaciChangePoller>("zpoller");
            // The poll below runs on a separate thread, so the timer is stopped to keep it as the
            // only poll.
            poller.stopPolling();
            UIControls.UpdateCTL update = polje<UIControls.UpdateCTL>("updateCTL1");
            update.AutomaticUpdate = true;
            System.Threading.ManualResetEvent holdForUpdate = polje<System.Threading.ManualResetEvent>("holdForUpdate");
            Baza.Sql("UPDATE porudzbine_zadaci SET neto_masa = @p0 WHERE hpid = @p1", 12m, 1);
            string[] pitanja = new string[0];
            using (Npgsql.NpgsqlConnection brava = new Npgsql.NpgsqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["ValtaTor"].ConnectionString))
            using (Timer timer = new Timer { Interval = 200 })
            using (new System.Threading.Timer(s => brava.Close(), null, 1000, System.Threading.Timeout.Infinite))
            using (new System.Threading.Timer(s => holdForUpdate.Set(), null, 10000, System.Threading.Timeout.Infinite))
            {
                brava.Open();
                update.Controls[2].TextChanged += (s, e) =>
                {
                    // The table lock is taken when the status text changes to the refreshing text.
                    // The background sync then blocks on the table.
                    if (update.Status == "Osvežava se...") new Npgsql.NpgsqlCommand("BEGIN; LOCK TABLE porudzbine_zadaci", brava).ExecuteNonQuery();
                };
                // This timer ticks on the UI thread, so it can answer dialogs opened while a
                // handler waits. It records each title and answers Yes.
                timer.Tick += (s, e) =>
                {
                    foreach (Form dijalog in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                    {
                        pitanja = pitanja.Concat(new[] { dijalog.Text }).ToArray();
                        dijalog.DialogResult = DialogResult.Yes;
                    }
                };
                timer.Start();
                System.Threading.Thread sync = new System.Threading.Thread(poller.poll) { IsBackground = true };
                sync.Start();
                while (holdForUpdate.WaitOne(0)) Application.DoEvents();
                raspodeli(1);

                // The changed mass of A causes exactly one question. The Yes answer keeps A, and D
                // of P2 is planned, so MPRE ends up empty.
                Assert.Equal(new[] { "Potrebno odobrenje." }, pitanja);
                Assert.Empty(stanice("MPRE"));
                while (sync.IsAlive) Application.DoEvents();
            }
        }

        [Fact]
        public void PregledRucnihShowsOnlyManualTasksAndPregledSvihAll()
        {
            // The signed-in user is what the viewer passes as the operater parameter.
            MSWData.AAA.Authorization.credentials = new SELVAROData.AAA.Credentials("operater1");
            string[] prikazano = new string[2];
            int i = 0;
            using (Timer timer = new Timer { Interval = 200 })
            {
                // Closes each report window that has opened and keeps its text. The text shows the
                // parameters and then one line per data row.
                timer.Tick += (s, e) =>
                {
                    foreach (MSWs.ZadaciReportViewer rv in Application.OpenForms.OfType<MSWs.ZadaciReportViewer>().ToList())
                    {
                        prikazano[i++] = rv.Controls[0].Controls[0].Text;
                        rv.Close();
                    }
                };
                timer.Start();
                pozovi("pregledRucno_Click", null, EventArgs.Empty);
                pozovi("pregledSvih_Click", null, EventArgs.Empty);
            }

            Assert.Contains("samoRucno = True", prikazano[0]);
            Assert.Contains("operater = operater1", prikazano[0]);
            // Data rows list Name=Value pairs separated by tabs, so "Artikal=R\t" matches the
            // manual task only.
            Assert.Contains("Artikal=R\t", prikazano[0]);
            Assert.DoesNotContain("Artikal=XA", prikazano[0]);
            Assert.Contains("samoRucno = False", prikazano[1]);
            // Five task rows: the four station tasks and the manual one.
            Assert.Equal(5, prikazano[1].Split('\n').Count(l => l.StartsWith("ZpaID=")));
        }
    }
}
