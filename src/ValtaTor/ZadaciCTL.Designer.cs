using System.Drawing;
using System.Windows.Forms;

namespace ValtaTor
{
    partial class ZadaciCTL
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rgv_aktivnePor = new Telerik.WinControls.UI.RadGridView { Dock = DockStyle.Fill };
            this.updateCTL1 = new UIControls.UpdateCTL { AutoSize = true };
            this.M1Tezina = new NumericUpDown { Maximum = 100000, DecimalPlaces = 2, Width = 80 };
            this.M3Tezina = new NumericUpDown { Maximum = 100000, DecimalPlaces = 2, Width = 80 };
            this.btn_aktiviraj = new Button { AutoSize = true };
            this.pregledRucno = new Button { Text = "Pregled ručnih", AutoSize = true };
            this.pregledSvih = new Button { Text = "Pregled svih", AutoSize = true };
            this.ukloniToolStripMenuItem = new ToolStripMenuItem("Ukloni");
            this.TSMI_Raspodeli = new ToolStripMenuItem("Raspodeli");
            this.TSMI_UkloniSve = new ToolStripMenuItem("Ukloni sve");
            this.cmstrip_dgv_slot = new ContextMenuStrip(this.components);
            this.cmstrip_total = new ContextMenuStrip(this.components);
            this.cmstrip_dgv_slot.Items.Add(this.ukloniToolStripMenuItem);
            this.cmstrip_total.Items.AddRange(new ToolStripItem[] { this.TSMI_Raspodeli, this.TSMI_UkloniSve });
            this.cmstrip_dgv_slot.Opening += cmstrip_dgv_slot_Opening;
            this.cmstrip_total.Opening += cmstrip_total_Opening;
            this.ukloniToolStripMenuItem.MouseUp += ukloniToolStripMenuItem_MouseUp;
            this.btn_aktiviraj.MouseUp += btn_aktiviraj_MouseUp;
            this.pregledRucno.Click += pregledRucno_Click;
            this.pregledSvih.Click += pregledSvih_Click;

            FlowLayoutPanel alati = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            alati.Controls.AddRange(new Control[] { natpis("M1 granica:"), this.M1Tezina, natpis("M3 granica:"), this.M3Tezina, this.btn_aktiviraj, this.pregledRucno, this.pregledSvih,
                slot("Neraspoređeno", out this.lbl_NDartikala, out this.lbl_NDpikova, out this.lbl_NDmasa), this.updateCTL1 });

            GroupBox total = slot("Stanice porudžbine", out this.lbl_TOTartikala, out this.lbl_TOTpikova, out this.lbl_TOTmasa, out this.dgvTotal);
            this.dgvTotal.Columns.Add("Slot", "Slot");
            this.dgvTotal.Columns["Slot"].DataPropertyName = "Slot";
            this.dgvTotal.ContextMenuStrip = this.cmstrip_total;
            total.Dock = DockStyle.Right;
            total.Width = 560;
            Panel gore = new Panel { Dock = DockStyle.Top, Height = 300 };
            gore.Controls.AddRange(new Control[] { this.rgv_aktivnePor, total });

            FlowLayoutPanel slotovi = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            slotovi.Controls.AddRange(new Control[] {
                slot("M1m", out this.lbl_M1mArtikala, out this.lbl_M1mPikova, out this.lbl_M1mMasa, out this.dgv_M1mStanice),
                slot("M1v", out this.lbl_M1vArtikala, out this.lbl_M1vPikova, out this.lbl_M1vMasa, out this.dgv_M1vStanice),
                slot("M2s", out this.lbl_M2mArtikala, out this.lbl_M2mPikova, out this.lbl_M2mMasa, out this.dgv_M2sStanice),
                slot("M3m", out this.lbl_M3mArtikala, out this.lbl_M3mPikova, out this.lbl_M3mMasa, out this.dgv_M3mStanice),
                slot("M3v", out this.lbl_M3vArtikala, out this.lbl_M3vPikova, out this.lbl_M3vMasa, out this.dgv_M3vStanice),
                slot("M4s", out this.lbl_M4mArtikala, out this.lbl_M4mPikova, out this.lbl_M4mMasa, out this.dgv_M4sStanice),
                slot("M5s", out this.lbl_M5mArtikala, out this.lbl_M5mPikova, out this.lbl_M5mMasa, out this.dgv_M5sStanice),
                slot("M6s", out this.lbl_M6mArtikala, out this.lbl_M6mPikova, out this.lbl_M6mMasa, out this.dgv_M6sStanice),
                slot("M7s", out this.lbl_M7mArtikala, out this.lbl_M7mPikova, out this.lbl_M7mMasa, out this.dgv_M7sStanice),
                slot("M8s", out this.lbl_M8mArtikala, out this.lbl_M8mPikova, out this.lbl_M8mMasa, out this.dgv_M8sStanice),
                slot("MOst", out this.lbl_OSTArtikala, out this.lbl_OSTPikova, out this.lbl_OSTMasa, out this.dgv_MOSTStanice) });

            this.Controls.AddRange(new Control[] { slotovi, alati, gore });
            this.Name = "ZadaciCTL";
            this.Size = new Size(1400, 900);
        }

        private static Label natpis(string text)
        {
            return new Label { Text = text, AutoSize = true, Padding = new Padding(0, 6, 0, 0) };
        }

        /// <summary>
        /// A titled box with the totals of one slot: articles, picks and net mass.
        /// </summary>
        private static GroupBox slot(string naslov, out Label artikala, out Label pikova, out UIControls.ValueLabel masa)
        {
            FlowLayoutPanel zbirovi = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            zbirovi.Controls.AddRange(new Control[] { natpis("Artikala:"), artikala = natpis(""), natpis("Pikova:"), pikova = natpis(""),
                natpis("Masa:"), masa = new UIControls.ValueLabel { AutoSize = true, Padding = new Padding(0, 6, 0, 0) } });
            GroupBox box = new GroupBox { Text = naslov, Size = new Size(335, 48) };
            box.Controls.Add(zbirovi);
            return box;
        }

        /// <summary>
        /// A slot's box with its grid of stations.
        /// </summary>
        private static GroupBox slot(string naslov, out Label artikala, out Label pikova, out UIControls.ValueLabel masa, out DataGridView stanice)
        {
            GroupBox box = slot(naslov, out artikala, out pikova, out masa);
            box.Height = 230;
            stanice = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            foreach (string[] kolona in new[] { new[] { "Broj", "Porudžbina" }, new[] { "Stanica", "Stanica" }, new[] { "Artikala", "Art." }, new[] { "Pikova", "Pik." }, new[] { "NetoMasa", "Masa" } })
            {
                stanice.Columns.Add(kolona[0], kolona[1]);
                stanice.Columns[kolona[0]].DataPropertyName = kolona[0];
            }
            stanice.Columns["NetoMasa"].DefaultCellStyle.Format = "0.##";
            box.Controls.Add(stanice);
            stanice.BringToFront();
            return box;
        }

        private Telerik.WinControls.UI.RadGridView rgv_aktivnePor;
        private UIControls.UpdateCTL updateCTL1;
        private NumericUpDown M1Tezina;
        private NumericUpDown M3Tezina;
        private Button btn_aktiviraj;
        private Button pregledRucno;
        private Button pregledSvih;
        private ContextMenuStrip cmstrip_dgv_slot;
        private ContextMenuStrip cmstrip_total;
        private ToolStripMenuItem ukloniToolStripMenuItem;
        private ToolStripMenuItem TSMI_Raspodeli;
        private ToolStripMenuItem TSMI_UkloniSve;
        private DataGridView dgvTotal, dgv_M1mStanice, dgv_M1vStanice, dgv_M2sStanice, dgv_M3mStanice, dgv_M3vStanice, dgv_M4sStanice, dgv_M5sStanice, dgv_M6sStanice, dgv_M7sStanice, dgv_M8sStanice, dgv_MOSTStanice;
        private Label lbl_M1mArtikala, lbl_M1mPikova, lbl_M1vArtikala, lbl_M1vPikova, lbl_M2mArtikala, lbl_M2mPikova, lbl_M3mArtikala, lbl_M3mPikova, lbl_M3vArtikala, lbl_M3vPikova,
            lbl_M4mArtikala, lbl_M4mPikova, lbl_M5mArtikala, lbl_M5mPikova, lbl_M6mArtikala, lbl_M6mPikova, lbl_M7mArtikala, lbl_M7mPikova, lbl_M8mArtikala, lbl_M8mPikova,
            lbl_OSTArtikala, lbl_OSTPikova, lbl_NDartikala, lbl_NDpikova, lbl_TOTartikala, lbl_TOTpikova;
        private UIControls.ValueLabel lbl_M1mMasa, lbl_M1vMasa, lbl_M2mMasa, lbl_M3mMasa, lbl_M3vMasa, lbl_M4mMasa, lbl_M5mMasa, lbl_M6mMasa, lbl_M7mMasa, lbl_M8mMasa, lbl_OSTMasa, lbl_NDmasa, lbl_TOTmasa;
    }
}
