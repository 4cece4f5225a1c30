/*
 * Shows the active orders and, per working slot, the stations assigned to it. Users distribute,
 * remove and activate tasks through context menus, and a background poller's database changes are
 * synced into the same AktivniZadaci model. The constructor builds the poller and the model, binds
 * labels and grids, builds the menus and only then starts polling. Two ManualResetEvents keep user
 * actions and syncing apart. holdUpdates is reset for the length of a user action, and a refresh
 * that cannot get it within 100 ms gives up. holdForUpdate is reset for the length of a refresh,
 * and every user action first waits on it while still pumping UI messages.
 */
using MSWData;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Porudzbine = MSWData.Porudzbine;
using Zadaci = MSWData.Zadaci;


namespace ValtaTor
{
    public partial class ZadaciCTL : UserControl
    {
        /// <summary>
        /// Each delegate matches a method that calls itself again through Invoke or BeginInvoke
        /// when it is reached from a thread other than the control's. These are confirmAction,
        /// rgvLockToggle and refreshUpdateStatus.
        /// </summary>
        private delegate bool confirmActionDelegate(object entity, string message, bool confirmOnly);
        private delegate void rgvLockToggleDelg(bool lockit);
        private delegate void refreshUpdateStatusDelg(string message);

        /// <summary>
        /// Caption given to btn_aktiviraj in initCTLS.
        /// </summary>
        private const string activateExecution = "Aktiviraj raspodelu";
        /// <summary>
        /// Model behind every grid and label here: the active orders list plus a station list and
        /// totals per slot. User actions and poller syncs both change it.
        /// </summary>
        private Zadaci.AktivniZadaci zadaci;
        /// <summary>
        /// Raises gotChanges when the database changes; subscribed and started at the end of the
        /// constructor.
        /// </summary>
        private Zadaci.ZadaciChangePoller zpoller;
        private Zadaci.ZadaciChangePoller _lastpoller;
        private Zadaci.ZadaciChangeArgs _lastpollargs;
        // holdUpdates is reset while a user action changes zadaci, holdForUpdate while changes
        // from the database are applied.
        private readonly ManualResetEvent holdUpdates = new ManualResetEvent(true);
        private readonly ManualResetEvent holdForUpdate = new ManualResetEvent(true);
        /// <summary>
        /// Grid whose selected rows the slot-menu actions work on. Raspodeli's mouse-down sets it
        /// from the menu's source control; Primeni sets it from the menu's Tag.
        /// </summary>
        private DataGridView currentGrid;
        // Starting weight limits of M1 and M3 from App.config; null when absent.
        private decimal? gtm1 = granicnaTezina("M1Tezina");
        private decimal? gtm3 = granicnaTezina("M3Tezina");
        private bool disposing;
        // The order rows' fonts, one per style, made on first use.
        private Font boldFont, regularFont, strikeoutFont;

        /// <summary>
        /// The poller takes its starting versions before the orders load, so nothing changed in
        /// between is missed.
        /// </summary>
        public ZadaciCTL()
        {
            // Must come first, because every later step uses designer-made controls.
            InitializeComponent();
            zpoller = new Zadaci.ZadaciChangePoller(3000);
            // A weight limit missing from configuration is given to the model as 0. gtm1 and gtm3
            // are already set here, since field initializers run before the constructor body.
            zadaci = new Zadaci.AktivniZadaci(gtm1 ?? 0m, gtm3 ?? 0m);
            // The orders grid shows the model's order list directly, so rows appear and vanish as
            // the model changes that list.
            rgv_aktivnePor.DataSource = zadaci.Porudzbine;
            initCTLS();
            initContextMenus();
            // The handler is attached before polling starts, so even the first reported change has
            // a receiver.
            zpoller.gotChanges += zpoller_gotChanges;
            zpoller.startPolling();
        }

        /// <summary>
        /// Reads an App.config value as a decimal with the dot as separator, whatever the user's
        /// culture. For example, "12.5" gives 12.5, while a missing or unparsable key gives null.
        /// </summary>
        private static decimal? granicnaTezina(string key)
        {
            decimal value;
            return decimal.TryParse(ConfigurationManager.AppSettings[key], NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : (decimal?)null;
        }

        /// <summary>
        /// Shows the stations of the selected order in the total grid.
        /// </summary>
        private void loadZadatak(Zadaci.PorudzbineZadaciAgregat pz)
        {
            zadaci.prikaziPorudzbinu(pz.pID);
        }

        /// <summary>
        /// Adds to both context menus a submenu with a check item per working slot, then Primeni
        /// and Odustani. Checking an item leaves the submenu open.
        /// </summary>
        private void initContextMenus()
        {
            // Both the total grid's menu and the slot grids' menu get the same submenu, so
            // stations can be sent to slots from either place.
            foreach (ContextMenuStrip cms in new[] { cmstrip_total, cmstrip_dgv_slot })
            {
                // Found by name, so a second call reuses the existing submenu. The two closing
                // handlers are therefore attached only once, however often this runs.
                ToolStripMenuItem podmeni = (ToolStripMenuItem)cms.Items["TSMI_Slotovi"];
                if (podmeni == null)
                {
                    podmeni = new ToolStripMenuItem("Raspodeli u slotove") { Name = "TSMI_Slotovi" };
                    // A click on a check item closes neither menu; Primeni and Odustani close them.
                    ToolStripDropDownClosingEventHandler zadrzi = (s, e) => e.Cancel = e.CloseReason == ToolStripDropDownCloseReason.ItemClicked
                        && (podmeni.DropDown.GetItemAt(podmeni.DropDown.PointToClient(Cursor.Position)) as ToolStripMenuItem)?.CheckOnClick == true;
                    podmeni.DropDown.Closing += zadrzi;
                    cms.Closing += zadrzi;
                    cms.Items.Add(podmeni);
                }
                // Items are rebuilt on every call, so their labels show each slot's current limit
                // and earlier check marks are dropped.
                podmeni.DropDownItems.Clear();
                // One check item per key in RadniSlotovi; its Tag holds the MSlot that Primeni
                // later collects.
                foreach (string key in Zadaci.AktivniZadaci.RadniSlotovi)
                {
                    Zadaci.MSlot slot = zadaci.GetSlot(key);
                    // A key ending in "m" shows its limit as an upper bound and one ending in "v"
                    // as a lower bound; any other key gets no suffix. For example, a slot M1m with
                    // limit 10 reads "M1m (do 10)", and a slot M1v with limit 10 reads "M1v (preko
                    // 10)".
                    string granica = key.EndsWith("m") ? " (do " + slot.GranicnaTezina + ")" : key.EndsWith("v") ? " (preko " + slot.GranicnaTezina + ")" : "";
                    // Mono hides the submenu after the click even when its closing is cancelled, so it is shown again.
                    podmeni.DropDownItems.Add(new ToolStripMenuItem(key + granica, null, (s, e) => BeginInvoke(new Action(podmeni.ShowDropDown))) { Tag = slot, CheckOnClick = true });
                }
                // Primeni and Odustani are plain items without CheckOnClick, so the closing
                // handler lets a click on them close the menus. They act on MouseUp.
                podmeni.DropDownItems.Add(new ToolStripSeparator());
                podmeni.DropDownItems.Add("Primeni").MouseUp += TMS_Primeni_MouseUP;
                podmeni.DropDownItems.Add("Odustani").MouseUp += TMS_Odustani_MouseUP;
            }
        }

        /// <summary>
        /// Activates the planned distribution, with the same lock pattern as ukloniSve.
        /// </summary>
        private void dodeliZadatke()
        {
            try
            {
                waitForUpdate();
                holdUpdates.Reset();
                this.ParentForm.Cursor = Cursors.WaitCursor;
                // The model returns the IDs of orders whose rows must be redrawn; they are copied
                // into a list for refreshGridRows.
                refreshGridRows(new List<int>(zadaci.dodeliZadatke()));
            }
            catch (Exception ex)
            {
                UIControls.Dialogs.InfoDijalog.Show("Pojavio se problem prilikom aktiviranja raspodele. \n\r" + ex.Message, "Problem u obradi zadataka.");
            }
            finally
            {
                holdUpdates.Set();
                this.ParentForm.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Binds each slot's three labels and station grid to the model, seeds the two weight
        /// inputs and wires grid, menu and update events. zadaci must already exist, since every
        /// binding reads a slot from it.
        /// </summary>
        protected void initCTLS()
        {
            //binduj podatke za M1m grid
            lbl_M1mArtikala.DataBindings.Add("Text", zadaci.GetSlot("M1m"), "Artikala", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M1mPikova.DataBindings.Add("Text", zadaci.GetSlot("M1m"), "Pikova", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M1mMasa.DataBindings.Add("Value", zadaci.GetSlot("M1m"), "NetoMasa", false, DataSourceUpdateMode.OnPropertyChanged);

            // The format keeps at most two decimals and drops trailing zeros.
            lbl_M1mMasa.Format = "{0:0.##}";

            // Only designer-defined columns are shown; properties of the station type never turn
            // into columns on their own.
            this.dgv_M1mStanice.AutoGenerateColumns = false;
            // The grid shows the slot's own station list, so moving stations between slots in the
            // model moves rows between grids.
            this.dgv_M1mStanice.DataSource = zadaci.GetSlot("M1m").zadaciStanice;
            this.dgv_M1mStanice.CellClick += dgv_M_CellClick;
            this.dgv_M1mStanice.DataError += dgv_DataError;
            this.dgv_M1mStanice.Leave += dgvALL_Leave;
            // All slot grids share cmstrip_dgv_slot; the menu's source control tells which grid
            // opened it.
            this.dgv_M1mStanice.ContextMenuStrip = this.cmstrip_dgv_slot;
            /*
             * binduj podatke za M1v grid
             */

            lbl_M1vArtikala.DataBindings.Add("Text", zadaci.GetSlot("M1v"), "Artikala", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M1vPikova.DataBindings.Add("Text", zadaci.GetSlot("M1v"), "Pikova", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M1vMasa.DataBindings.Add("Value", zadaci.GetSlot("M1v"), "NetoMasa", false, DataSourceUpdateMode.OnPropertyChanged);

            lbl_M1vMasa.Format = "{0:0.##}";
            this.dgv_M1vStanice.AutoGenerateColumns = false;
            this.dgv_M1vStanice.DataSource = zadaci.GetSlot("M1v").zadaciStanice;
            this.dgv_M1vStanice.CellClick += dgv_M_CellClick;
            this.dgv_M1vStanice.DataError += dgv_DataError;
            this.dgv_M1vStanice.Leave += dgvALL_Leave;
            this.dgv_M1vStanice.ContextMenuStrip = this.cmstrip_dgv_slot;
            /*
             * binduj podatke za M2s grid
             */

            lbl_M2mArtikala.DataBindings.Add("Text", zadaci.GetSlot("M2s"), "Artikala", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M2mPikova.DataBindings.Add("Text", zadaci.GetSlot("M2s"), "Pikova", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M2mMasa.DataBindings.Add("Value", zadaci.GetSlot("M2s"), "NetoMasa", false, DataSourceUpdateMode.OnPropertyChanged);

            lbl_M2mMasa.Format = "{0:0.##}";

            this.dgv_M2sStanice.AutoGenerateColumns = false;
            this.dgv_M2sStanice.DataSource = zadaci.GetSlot("M2s").zadaciStanice;
            this.dgv_M2sStanice.CellClick += dgv_M_CellClick;
            this.dgv_M2sStanice.DataError += dgv_DataError;
            this.dgv_M2sStanice.Leave += dgvALL_Leave;
            this.dgv_M2sStanice.ContextMenuStrip = this.cmstrip_dgv_slot;
            /*
             * binduj podatke za slot M3m grid
             */

            lbl_M3mArtikala.DataBindings.Add("Text", zadaci.GetSlot("M3m"), "Artikala", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M3mPikova.DataBindings.Add("Text", zadaci.GetSlot("M3m"), "Pikova", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M3mMasa.DataBindings.Add("Value", zadaci.GetSlot("M3m"), "NetoMasa", false, DataSourceUpdateMode.OnPropertyChanged);

            lbl_M3mMasa.Format = "{0:0.##}";

            this.dgv_M3mStanice.AutoGenerateColumns = false;
            this.dgv_M3mStanice.DataSource = zadaci.GetSlot("M3m").zadaciStanice;
            this.dgv_M3mStanice.CellClick += dgv_M_CellClick;
            this.dgv_M3mStanice.DataError += dgv_DataError;
            this.dgv_M3mStanice.Leave += dgvALL_Leave;
            this.dgv_M3mStanice.ContextMenuStrip = this.cmstrip_dgv_slot;
            /*
             * binduj podatke za M3v grid
             */

            lbl_M3vArtikala.DataBindings.Add("Text", zadaci.GetSlot("M3v"), "Artikala", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M3vPikova.DataBindings.Add("Text", zadaci.GetSlot("M3v"), "Pikova", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M3vMasa.DataBindings.Add("Value", zadaci.GetSlot("M3v"), "NetoMasa", false, DataSourceUpdateMode.OnPropertyChanged);

            lbl_M3vMasa.Format = "{0:0.##}";
            this.dgv_M3vStanice.AutoGenerateColumns = false;
            this.dgv_M3vStanice.DataSource = zadaci.GetSlot("M3v").zadaciStanice;
            this.dgv_M3vStanice.CellClick += dgv_M_CellClick;
            this.dgv_M3vStanice.DataError += dgv_DataError;
            this.dgv_M3vStanice.Leave += dgvALL_Leave;
            this.dgv_M3vStanice.ContextMenuStrip = this.cmstrip_dgv_slot;
            /*
             * binduj podatke za M4s grid
             */

            lbl_M4mArtikala.DataBindings.Add("Text", zadaci.GetSlot("M4s"), "Artikala", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M4mPikova.DataBindings.Add("Text", zadaci.GetSlot("M4s"), "Pikova", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M4mMasa.DataBindings.Add("Value", zadaci.GetSlot("M4s"), "NetoMasa", false, DataSourceUpdateMode.OnPropertyChanged);

            lbl_M4mMasa.Format = "{0:0.##}";

            this.dgv_M4sStanice.AutoGenerateColumns = false;
            this.dgv_M4sStanice.DataSource = zadaci.GetSlot("M4s").zadaciStanice;
            this.dgv_M4sStanice.CellClick += dgv_M_CellClick;
            this.dgv_M4sStanice.DataError += dgv_DataError;
            this.dgv_M4sStanice.Leave += dgvALL_Leave;
            this.dgv_M4sStanice.ContextMenuStrip = this.cmstrip_dgv_slot;

            /*
             * binduj podatke za M5s grid
             */
            lbl_M5mArtikala.DataBindings.Add("Text", zadaci.GetSlot("M5s"), "Artikala", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M5mPikova.DataBindings.Add("Text", zadaci.GetSlot("M5s"), "Pikova", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M5mMasa.DataBindings.Add("Value", zadaci.GetSlot("M5s"), "NetoMasa", false, DataSourceUpdateMode.OnPropertyChanged);

            lbl_M5mMasa.Format = "{0:0.##}";

            this.dgv_M5sStanice.AutoGenerateColumns = false;
            this.dgv_M5sStanice.DataSource = zadaci.GetSlot("M5s").zadaciStanice;
            this.dgv_M5sStanice.CellClick += dgv_M_CellClick;
            this.dgv_M5sStanice.DataError += dgv_DataError;
            this.dgv_M5sStanice.Leave += dgvALL_Leave;
            this.dgv_M5sStanice.ContextMenuStrip = this.cmstrip_dgv_slot;

            /*
             * binduj podatke za M6s grid
             */
            lbl_M6mArtikala.DataBindings.Add("Text", zadaci.GetSlot("M6s"), "Artikala", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M6mPikova.DataBindings.Add("Text", zadaci.GetSlot("M6s"), "Pikova", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M6mMasa.DataBindings.Add("Value", zadaci.GetSlot("M6s"), "NetoMasa", false, DataSourceUpdateMode.OnPropertyChanged);

            lbl_M6mMasa.Format = "{0:0.##}";

            this.dgv_M6sStanice.AutoGenerateColumns = false;
            this.dgv_M6sStanice.DataSource = zadaci.GetSlot("M6s").zadaciStanice;
            this.dgv_M6sStanice.CellClick += dgv_M_CellClick;
            this.dgv_M6sStanice.DataError += dgv_DataError;
            this.dgv_M6sStanice.Leave += dgvALL_Leave;
            this.dgv_M6sStanice.ContextMenuStrip = this.cmstrip_dgv_slot;
            /*
             * binduj podatke za M7s grid
             */

            lbl_M7mArtikala.DataBindings.Add("Text", zadaci.GetSlot("M7s"), "Artikala", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M7mPikova.DataBindings.Add("Text", zadaci.GetSlot("M7s"), "Pikova", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M7mMasa.DataBindings.Add("Value", zadaci.GetSlot("M7s"), "NetoMasa", false, DataSourceUpdateMode.OnPropertyChanged);

            lbl_M7mMasa.Format = "{0:0.##}";

            this.dgv_M7sStanice.AutoGenerateColumns = false;
            this.dgv_M7sStanice.DataSource = zadaci.GetSlot("M7s").zadaciStanice;
            this.dgv_M7sStanice.CellClick += dgv_M_CellClick;
            this.dgv_M7sStanice.DataError += dgv_DataError;
            this.dgv_M7sStanice.Leave += dgvALL_Leave;
            this.dgv_M7sStanice.ContextMenuStrip = this.cmstrip_dgv_slot;
            /*
            * binduj podatke za M8s grid
            */

            lbl_M8mArtikala.DataBindings.Add("Text", zadaci.GetSlot("M8s"), "Artikala", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M8mPikova.DataBindings.Add("Text", zadaci.GetSlot("M8s"), "Pikova", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_M8mMasa.DataBindings.Add("Value", zadaci.GetSlot("M8s"), "NetoMasa", false, DataSourceUpdateMode.OnPropertyChanged);

            lbl_M8mMasa.Format = "{0:0.##}";

            this.dgv_M8sStanice.AutoGenerateColumns = false;
            this.dgv_M8sStanice.DataSource = zadaci.GetSlot("M8s").zadaciStanice;
            this.dgv_M8sStanice.CellClick += dgv_M_CellClick;
            this.dgv_M8sStanice.DataError += dgv_DataError;
            this.dgv_M8sStanice.Leave += dgvALL_Leave;
            this.dgv_M8sStanice.ContextMenuStrip = this.cmstrip_dgv_slot;
            /*
            * binduj podatke za ost grid
            */
            lbl_OSTArtikala.DataBindings.Add("Text", zadaci.GetSlot("MOst"), "Artikala", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_OSTPikova.DataBindings.Add("Text", zadaci.GetSlot("MOst"), "Pikova", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_OSTMasa.DataBindings.Add("Value", zadaci.GetSlot("MOst"), "NetoMasa", false, DataSourceUpdateMode.OnPropertyChanged);

            lbl_OSTMasa.Format = "{0:0.##}";

            this.dgv_MOSTStanice.AutoGenerateColumns = false;
            this.dgv_MOSTStanice.DataSource = zadaci.GetSlot("MOst").zadaciStanice;
            this.dgv_MOSTStanice.CellClick += dgv_M_CellClick;
            this.dgv_MOSTStanice.DataError += dgv_DataError;
            this.dgv_MOSTStanice.Leave += dgvALL_Leave;
            this.dgv_MOSTStanice.ContextMenuStrip = this.cmstrip_dgv_slot;
            /*
             * binduj podatke za nedefinissane grid
             */
            lbl_NDartikala.DataBindings.Add("Text", zadaci.GetSlot("MPRE"), "Artikala", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_NDpikova.DataBindings.Add("Text", zadaci.GetSlot("MPRE"), "Pikova", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_NDmasa.DataBindings.Add("Value", zadaci.GetSlot("MPRE"), "NetoMasa", false, DataSourceUpdateMode.OnPropertyChanged);

            lbl_NDmasa.Format = "{0:0.##}";
            /*
             * binduj podatke za total grid
             */

            lbl_TOTartikala.DataBindings.Add("Text", zadaci.GetSlot("MTOT"), "Artikala", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_TOTpikova.DataBindings.Add("Text", zadaci.GetSlot("MTOT"), "Pikova", false, DataSourceUpdateMode.OnPropertyChanged);
            lbl_TOTmasa.DataBindings.Add("Value", zadaci.GetSlot("MTOT"), "NetoMasa", false, DataSourceUpdateMode.OnPropertyChanged);

            lbl_TOTmasa.Format = "{0:0.##}";

            this.dgvTotal.AutoGenerateColumns = false;
            this.dgvTotal.DataSource = zadaci.GetSlot("MTOT").zadaciStanice;
            this.dgvTotal.CellClick += dgvTotal_CellClick;
            this.dgvTotal.DataError += dgv_DataError;
            this.dgvTotal.Leave += dgvALL_Leave;
            // The values are set before the ValueChanged handlers are attached, so seeding does
            // not fire them. A limit missing from configuration shows as 0.
            M1Tezina.Value = gtm1.HasValue ? gtm1.Value : 0m;
            M3Tezina.Value = gtm3.HasValue ? gtm3.Value : 0m;
            M1Tezina.ValueChanged += M1Tezina_ValueChanged;
            M3Tezina.ValueChanged += M3Tezina_ValueChanged;
            // One order at a time. SelectLastAddedRow off keeps the current selection when a sync
            // adds orders to the list.
            this.rgv_aktivnePor.MultiSelect = false;
            this.rgv_aktivnePor.MasterTemplate.SelectLastAddedRow = false;
            this.rgv_aktivnePor.SelectionChanged += rgv_aktivnePor_SelectionChanged;
            this.rgv_aktivnePor.RowFormatting += rgv_aktivnePor_RowFormatting;
            this.rgv_aktivnePor.DataError += rgv_aktivnePor_DataError;

            this.btn_aktiviraj.Text = activateExecution;

            // Raspodeli records the grid on MouseDown and distributes that grid's selected rows on
            // MouseUp.
            this.TSMI_Raspodeli.MouseUp += TSMI_Raspodeli_MouseUp;
            this.TSMI_UkloniSve.MouseUp += TSMI_UkloniSve_MouseUp;
            this.TSMI_Raspodeli.MouseDown += TSMI_Raspodeli_MouseDown;
            updateCTL1.refreshRequest += updateCTL1_refreshRequest;
        }

        /// <summary>
        /// Styles each order row by its lowest task status; for example, Završen gives gray
        /// strikeout text. Every branch sets both font and color, so a row element styled earlier
        /// for another order is fully overwritten. A failure inside leaves the row as it was.
        /// </summary>
        private void rgv_aktivnePor_RowFormatting(object sender, Telerik.WinControls.UI.RowFormattingEventArgs e)
        {
            if (e.RowElement.RowInfo.DataBoundItem != null)
            {
                Zadaci.PorudzbineZadaciAgregat p = (Zadaci.PorudzbineZadaciAgregat)e.RowElement.RowInfo.DataBoundItem;
                try
                {
                    // A null minStatus is read as 0 and styled by whichever case matches 0,
                    // otherwise by default.
                    switch (p.minStatus.HasValue ? p.minStatus.Value : (byte)0)
                    {
                        case (byte)Zadaci.StatusZadatka.Porucen:
                            // Each style's font is made once, from the row's current font, and
                            // used again on every later pass of this handler.
                            e.RowElement.Font = boldFont ?? (boldFont = new Font(e.RowElement.Font, FontStyle.Bold));
                            e.RowElement.ForeColor = Color.DarkGreen;
                            break;
                        // Realizuje and Raspodeljen look identical: regular, dark red.
                        case (byte)Zadaci.StatusZadatka.Realizuje:
                            e.RowElement.Font = regularFont ?? (regularFont = new Font(e.RowElement.Font, FontStyle.Regular));
                            e.RowElement.ForeColor = Color.DarkRed;
                            break;
                        case (byte)Zadaci.StatusZadatka.Raspodeljen:
                            e.RowElement.Font = regularFont ?? (regularFont = new Font(e.RowElement.Font, FontStyle.Regular));
                            e.RowElement.ForeColor = Color.DarkRed;
                            break;
                        case (byte)Zadaci.StatusZadatka.Završen:
                            e.RowElement.Font = strikeoutFont ?? (strikeoutFont = new Font(e.RowElement.Font, FontStyle.Strikeout));
                            e.RowElement.ForeColor = Color.Gray;
                            break;
                        // Any other status shows bold and black.
                        default:
                            e.RowElement.Font = boldFont ?? (boldFont = new Font(e.RowElement.Font, FontStyle.Bold));
                            e.RowElement.ForeColor = Color.Black;
                            break;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void TSMI_Raspodeli_MouseDown(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                // holdForUpdate is reset while processChanges syncs data and set again when it
                // finishes, so this call waits until the refresh is done.
                waitForUpdate();
                // The clicked item's parent is the context menu. Its SourceControl is the grid the
                // menu was opened over, which MouseUp then uses.
                ContextMenuStrip cms = (ContextMenuStrip)((ToolStripMenuItem)sender).GetCurrentParent();
                if (cms != null)
                {
                    currentGrid = (DataGridView)cms.SourceControl;
                }
            }
        }

        private void TSMI_UkloniSve_MouseUp(object sender, MouseEventArgs e)
        {
            // ukloniSve waits again itself; this wait just keeps the click from starting during a
            // refresh.
            waitForUpdate();
            ukloniSve();
        }

        /// <summary>
        /// Sends every selected station of the grid captured on mouse-down into distribution
        /// without naming slots. If no grid was captured, nothing happens.
        /// </summary>
        private void TSMI_Raspodeli_MouseUp(object sender, MouseEventArgs e)
        {
            waitForUpdate();
            if (currentGrid != null)
            {
                List<Porudzbine.ZadaciStanice> stanice = new List<Porudzbine.ZadaciStanice>();
                this.ParentForm.Cursor = Cursors.WaitCursor;
                // Rows are taken in SelectedRows order, and each bound item must be a
                // ZadaciStanice.
                foreach (DataGridViewRow r in currentGrid.SelectedRows)
                {
                    stanice.Add((Porudzbine.ZadaciStanice)r.DataBoundItem);
                }
                raspodeliSve(stanice);
                this.ParentForm.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Collects the slots checked in the submenu and distributes the selected stations of the
        /// source grid to them.
        /// </summary>
        private void TMS_Primeni_MouseUP(object sender, MouseEventArgs e)
        {
            waitForUpdate();
            // The sender sits in the submenu's dropdown. That dropdown's OwnerItem is "Raspodeli u
            // slotove", whose parent is the context menu itself.
            ToolStripDropDown mnu = (ToolStripDropDown)((ToolStripMenuItem)sender).GetCurrentParent();
            ContextMenuStrip cms = (ContextMenuStrip)mnu.OwnerItem.GetCurrentParent();
            // The grid here comes from the menu's Tag, not from SourceControl as in Raspodeli.
            currentGrid = (DataGridView)cms.Tag;
            List<Zadaci.MSlot> slots = new List<Zadaci.MSlot>();
            List<Porudzbine.ZadaciStanice> stanice = new List<Porudzbine.ZadaciStanice>();
            try
            {
                foreach (ToolStripItem mi in mnu.Items)
                {
                    // The type test passes for ToolStripMenuItem and fails for the separator.
                    // Primeni and Odustani pass but are never checked, since they lack
                    // CheckOnClick, so only checked slot items are collected.
                    if (mi.GetType().IsAssignableFrom(typeof(ToolStripMenuItem)) && ((ToolStripMenuItem)mi).Checked)
                    {
                        slots.Add((Zadaci.MSlot)mi.Tag);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Došlo je do greške." + ex.Message);
            }
            finally
            {
                // Close raises a close reason other than ItemClicked, so the handler set up in
                // initContextMenus does not cancel it. It runs even when collecting fails.
                mnu.Close();
            }
            // Nothing happens with no slot checked or no grid. Check marks are left as they are.
            if (slots.Count > 0 && currentGrid != null)
            {
                this.ParentForm.Cursor = Cursors.WaitCursor;
                foreach (DataGridViewRow r in currentGrid.SelectedRows)
                {
                    stanice.Add((Porudzbine.ZadaciStanice)r.DataBoundItem);
                }
                procesuirajRaspodelu(slots, stanice);
                this.ParentForm.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Distributes the given stations to the given slots. With a null list the model is not
        /// called, but the locks are still taken and released.
        /// </summary>
        private void procesuirajRaspodelu(List<Zadaci.MSlot> slots, List<Porudzbine.ZadaciStanice> stanice)
        {
            try
            {
                waitForUpdate();
                holdUpdates.Reset();
                if (slots != null && stanice != null)
                {
                    this.ParentForm.Cursor = Cursors.WaitCursor;
                    zadaci.procesuirajRaspodelu(slots, stanice);
                }
            }
            catch (Exception ex)
            {
                UIControls.Dialogs.InfoDijalog.Show("Pojavio se problem prilikom obrade raspodele zadataka. \n\r" + ex.Message, "Problem u obradi zadataka.");
            }
            finally
            {
                holdUpdates.Set();
                this.ParentForm.Cursor = Cursors.Default;

            }
        }

        private void ukloniSve()
        {
            try
            {
                // waitForUpdate lets any running refresh finish. Resetting holdUpdates then makes
                // processChanges give up after its 100 ms wait, so the model is not synced from
                // the database while the user changes it.
                waitForUpdate();
                holdUpdates.Reset();
                this.ParentForm.Cursor = Cursors.WaitCursor;
                // Removes every assigned task through the model in one call.
                zadaci.ukloniSveZadatke();
            }
            catch (Exception ex)
            {
                UIControls.Dialogs.InfoDijalog.Show("Pojavio se problem prilikom uklanjanja zadataka. \n\r" + ex.Message, "Problem u obradi zadataka.");
            }
            finally
            {
                // Set in finally, so a failed action never keeps later refreshes blocked.
                holdUpdates.Set();
                this.ParentForm.Cursor = Cursors.Default;

            }
        }

        /// <summary>
        /// Same locking as ukloniSve, but it calls the model's overload that takes stations without
        /// slots.
        /// </summary>
        private void raspodeliSve(List<Porudzbine.ZadaciStanice> stanice)
        {
            try
            {
                waitForUpdate();
                holdUpdates.Reset();
                this.ParentForm.Cursor = Cursors.WaitCursor;
                zadaci.procesuirajRaspodelu(stanice);
            }
            catch (Exception ex)
            {
                UIControls.Dialogs.InfoDijalog.Show("Pojavio se problem prilikom raspodele zadataka. \n\r" + ex.Message, "Problem u obradi zadataka.");
            }
            finally
            {
                holdUpdates.Set();
                this.ParentForm.Cursor = Cursors.Default;

            }
        }

        /// <summary>
        /// Uklanja zadatke sa zadatih stanica iz slotova kojima pripadaju.
        /// </summary>
        /// <param name="zadaciStanice"></param>
        private void ukloniZadatke(Porudzbine.ZadaciStanice[] zadaciStanice)
        {
            try
            {
                waitForUpdate();
                holdUpdates.Reset();
                this.ParentForm.Cursor = Cursors.WaitCursor;
                foreach (Porudzbine.ZadaciStanice Zs in zadaciStanice)
                {
                    // Stations whose Parent is null or fails the MSlot type test are skipped. Each
                    // remaining one is removed from the slot it belongs to.
                    if (Zs.Parent != null && Zs.Parent.GetType().IsAssignableFrom(typeof(Zadaci.MSlot)))
                    {
                        Zadaci.MSlot s = (Zadaci.MSlot)Zs.Parent;
                        zadaci.ukloniZadatke(s, Zs);
                    }
                }
                this.ParentForm.Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Uklanjanje zadataka nije uspelo. \n\r" + ex.Message, "Problem u obradi zadatka.");
            }
            finally
            {
                this.ParentForm.Cursor = Cursors.Default;
                holdUpdates.Set();
            }
        }

        /// <summary>
        /// Passed to every sync as the callback for asking the user. From another thread it calls
        /// itself through Invoke and blocks until the dialog closes, so the sync gets the answer.
        /// With confirmOnly it only informs the user and returns true; otherwise only a Yes answer
        /// returns true.
        /// </summary>
        private bool confirmAction(object entity, string message, bool confirmOnly)
        {
            if (this.InvokeRequired)
            {
                confirmActionDelegate conf = new confirmActionDelegate(confirmAction);
                return (bool)this.Invoke(conf, new object[] { entity, message, confirmOnly });
            }
            else
            {
                bool result = true;
                if (confirmOnly)
                {
                    UIControls.Dialogs.InfoDijalog.Show(message, "Obaveštenje");
                }
                else
                {
                    if (UIControls.Dialogs.DaNeDijalog.Show(message, "Potrebno odobrenje.") == DialogResult.Yes)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Builds the report from pregledKomplet with the same flag, shows it modally and disposes
        /// it once closed.
        /// </summary>
        private void pregledZadataka(bool samoRucno)
        {
            MSWs.ZadaciReportViewer rv = new MSWs.ZadaciReportViewer(zadaci.pregledKomplet(samoRucno));
            rv.SamoRucno = samoRucno;
            rv.ShowDialog();
            rv.Dispose();
        }

        /// <summary>
        /// Applies one poll's changes in a fixed order: orders, headers, lines, then tasks. Each
        /// sync adds the IDs of orders to redraw, and those rows are redrawn once at the end.
        /// Status text shows each step.
        /// </summary>
        private void processChanges(Zadaci.ZadaciChangePoller poller, Zadaci.ZadaciChangeArgs args)
        {
            // Records whether this run took the locks, so finally undoes only what was done.
            bool held = false;
            try

            {
                // Returns before touching either event, so nothing needs undoing.
                if (poller == null || args == null) return;
                refreshUpdateStatus("Osvežava se...");
                // If a user action holds holdUpdates, this gives up after 100 ms and the args keep
                // ChangesProcessed false.
                held = holdUpdates.WaitOne(100);
                if (held)
                {
                    // The orders grid is suspended, and holdForUpdate reset, before any sync. User
                    // actions calling waitForUpdate then block until this run ends.
                    rgvLockToggle(true);
                    holdForUpdate.Reset();
                    List<int> refreshPorudzbine = new List<int>();
                    // changeFlags is a bit set and each entity is tested separately, so one poll
                    // can run several syncs. For example, POR plus LIN runs the order sync and
                    // then the line sync.
                    if ((poller.changeFlags & Zadaci.ZadaciChangePoller.CHANGED_ENTITY.POR) == Zadaci.ZadaciChangePoller.CHANGED_ENTITY.POR)
                    {
                        refreshUpdateStatus("Osvežavaju se porudžbine...");
                        if (args.pIDs != null)
                        {
                            refreshPorudzbine.AddRange(poller.pIDs);
                        }
                        zadaci.syncPorudzbine(args.pIDs, args.Plinecount, new Zadaci.AktivniZadaci.SyncConfirmation(confirmAction));
                    }
                    if ((poller.changeFlags & Zadaci.ZadaciChangePoller.CHANGED_ENTITY.HP) == Zadaci.ZadaciChangePoller.CHANGED_ENTITY.HP)
                    {
                        refreshUpdateStatus("Osvežavaju se hederi...");
                        if (args.hpIDs != null)
                        {
                            refreshPorudzbine.AddRange(poller.hpIDs);
                        }
                        zadaci.syncHedere(args.hpIDs, args.PHlinecount, new Zadaci.AktivniZadaci.SyncConfirmation(confirmAction));
                    }
                    if ((poller.changeFlags & Zadaci.ZadaciChangePoller.CHANGED_ENTITY.LIN) == Zadaci.ZadaciChangePoller.CHANGED_ENTITY.LIN)
                    {
                        refreshUpdateStatus("Osvežavaju se linije...");
                        // The line sync returns the orders affected by changed lines; they are
                        // added only when there are any.
                        int[] phids = zadaci.syncLinije(args.paIDs, args.PLlinecount, new Zadaci.AktivniZadaci.SyncConfirmation(confirmAction));
                        if (phids != null && phids.Length > 0) refreshPorudzbine.AddRange(phids);
                    }
                    if ((poller.changeFlags & Zadaci.ZadaciChangePoller.CHANGED_ENTITY.ZAD) == Zadaci.ZadaciChangePoller.CHANGED_ENTITY.ZAD)
                    {
                        refreshUpdateStatus("Osvežavaju se zadaci...");
                        // The task sync runs only when task IDs were reported.
                        if (args.zpaIDs != null)
                        {
                            int[] phids = zadaci.syncZadatke(args.zpaIDs, args.PZlinecount, new Zadaci.AktivniZadaci.SyncConfirmation(confirmAction));
                            if (phids != null && phids.Length > 0) refreshPorudzbine.AddRange(phids);
                        }
                    }
                    refreshUpdateStatus("Osvežava se lista porudžbina...");
                    if (refreshPorudzbine != null)
                    {
                        refreshGridRows(refreshPorudzbine);
                    }
                    refreshUpdateStatus("");
                    // Marked processed only after every sync and the redraw succeed; an exception
                    // skips this line.
                    args.ChangesProcessed = true;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Releases in reverse: user actions may continue, then the grid resumes drawing.
                if (held)
                {
                    holdForUpdate.Set();
                    rgvLockToggle(false);
                }
            }

        }

        /// <summary>
        /// Waits until no refresh runs. The UI thread keeps handling its messages meanwhile, since
        /// the refresh applies its changes and asks the user on that thread.
        /// </summary>
        private void waitForUpdate()
        {
            // Checks every 50 ms and pumps messages between checks. For example, a refresh lasting
            // 200 ms takes about four rounds, during which the refresh's Invoke calls and dialogs
            // are serviced.
            while (!holdForUpdate.WaitOne(50))
            {
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Called from processChanges' thread, this uses the blocking Invoke. Suspension is then in
        /// place before any sync begins, and resumption is done before processChanges returns.
        /// </summary>
        private void rgvLockToggle(bool lockit)
        {
            if (rgv_aktivnePor.InvokeRequired)
            {
                rgvLockToggleDelg rgvl = new rgvLockToggleDelg(rgvLockToggle);
                this.Invoke(rgvl, new object[] { lockit });
            }
            else
            {
                try
                {
                    if (lockit)
                    {
                        // Locking suspends both layout and updates; unlocking resumes both.
                        rgv_aktivnePor.SuspendLayout();
                        rgv_aktivnePor.SuspendUpdate();
                    }
                    else
                    {
                        rgv_aktivnePor.ResumeLayout();
                        rgv_aktivnePor.ResumeUpdate();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Posts through the non-blocking BeginInvoke, so the refresh does not wait for the label.
        /// Messages still arrive in the order posted, and an empty string clears the status.
        /// </summary>
        private void refreshUpdateStatus(string message)
        {
            if (updateCTL1.InvokeRequired)
            {
                refreshUpdateStatusDelg rup = new refreshUpdateStatusDelg(refreshUpdateStatus);
                this.BeginInvoke(rup, new object[] { message });
            }
            else
            {
                updateCTL1.Status = message;
            }

        }

    }
}
