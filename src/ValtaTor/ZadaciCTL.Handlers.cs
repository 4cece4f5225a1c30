/*
 * Event handlers for a user control that shows active orders in a Telerik grid and per-station
 * task grids. Change sets from the poller are stored in shared fields. They are applied right away
 * when automatic update is on; otherwise they are only summarised in the status text, and a manual
 * refresh replays the stored set. Grid context menus keep the grid they opened on in their Tag, so
 * the menu item handlers can act on that grid's selected rows. Dispose stops the poller and then
 * releases the update hold, the grids and the task model, guarded by a disposing flag.
 */
using MSWData;
using MSWData.DataSetsTableAdapters;
using MSWData.Porudzbine;
using MSWData.Zadaci;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace ValtaTor
{
    public partial class ZadaciCTL : UserControl
    {
        /// <summary>
        /// Delegate type used to re-post refreshGridRows onto the UI thread.
        /// </summary>
        delegate void refreshGridRowsDelg(List<int> refpIDs);
        /// <summary>
        /// Ažurira vrste u rgv_aktivnePor koje su promenile porudžbine.
        /// </summary>
        /// <param name="refpIDs"></param>
        private void refreshGridRows(List<int> refpIDs) {
            // When called off the UI thread, the method posts itself with BeginInvoke and returns
            // at once, so the caller does not wait for the rows to be redrawn.
            if (rgv_aktivnePor.InvokeRequired) {
                refreshGridRowsDelg del = new refreshGridRowsDelg(refreshGridRows);
                this.BeginInvoke(del, new object[] { refpIDs });
            }
            else {
                try {
                    if (refpIDs != null && refpIDs.Count > 0) {
                        // The scroll position is read before any row is invalidated, so it can be
                        // restored after the redraw.
                        int scrollIndex = rgv_aktivnePor.TableElement.VScrollBar.Value;
                        foreach (GridViewRowInfo currRow in rgv_aktivnePor.Rows) {
                            // The nullable cast lets a row with an empty pID cell simply fail to
                            // match instead of throwing.
                            int? pID = (int?)currRow.Cells["pID"].Value;
                            // Matched IDs are removed from the caller's list, including every
                            // duplicate. For example, with {5,5,7} and a row whose pID is 5, both
                            // 5s are removed and {7} is left, so a later row that also has pID 5
                            // is not matched. After the call the list holds only the IDs that no
                            // row matched.
                            if (pID.HasValue && refpIDs.Contains(pID.Value)) {
                                while (refpIDs.Remove(pID.Value)) ;
                                currRow?.InvalidateRow();
                            }
                        }
                        // The saved position is clamped to the scrollbar's current Maximum. For
                        // example, a saved value of 120 with a Maximum of 100 is set to 100.
                        if (scrollIndex < rgv_aktivnePor.TableElement.VScrollBar.Maximum) {
                            rgv_aktivnePor.TableElement.VScrollBar.Value = scrollIndex;
                        }
                        else {
                            rgv_aktivnePor.TableElement.VScrollBar.Value = rgv_aktivnePor.TableElement.VScrollBar.Maximum;
                        }
                    }
                }
                catch (Exception ex) {
                    // Any failure while refreshing is shown to the user in a dialog and is not
                    // rethrown.
                    UIControls.Dialogs.InfoDijalog.Show("Došlo je do problema prilikom osvežavanja redova. \n\r" + ex.Message, "Problem prilokom osvežavanja redova.");
                }
            }
        }

        // updateCTL1_refreshRequest
        private void updateCTL1_refreshRequest(object sender, EventArgs e) {
            // A manual refresh replays the last change set the poller reported, then advances the
            // poller's versions so those changes are not reported again; before any change set
            // there is nothing to replay.
            processChanges(_lastpoller, _lastpollargs);
            _lastpoller?.updateMaxVersions();
        }

        // komponente za ContextMenuStrip
        private void TMS_Odustani_MouseUP(object sender, MouseEventArgs e) {
            ((ToolStripDropDown)((ToolStripMenuItem)sender).GetCurrentParent()).Close();
        }

        // dgv metode
        private void dgvALL_Leave(object sender, EventArgs e) {
            // Clearing CurrentCell when focus leaves the grid means no grid keeps a highlighted
            // current cell.
            DataGridView dgv = (DataGridView)sender;
            dgv.CurrentCell = null;
        }

        private void dgv_DataError(object sender, DataGridViewDataErrorEventArgs e) {
            // The exception text is appended only when the event carries an exception.
            UIControls.Dialogs.InfoDijalog.Show("Pojavio se problem prilikom obrade podataka za tabelu porudzbina." + (e.Exception?.ToString() == null ? "" : "\n\r" + e.Exception.Message), "Problem u obradi podataka tabele.");
        }

        /// <summary>
        /// Records the last clicked grid in the shared currentGrid field.
        /// </summary>
        private void dgv_M_CellClick(object sender, DataGridViewCellEventArgs e) {
            currentGrid = (DataGridView)sender;
        }
        /// <summary>
        /// Same as the station grids: the totals grid becomes currentGrid when clicked.
        /// </summary>
        private void dgvTotal_CellClick(object sender, DataGridViewCellEventArgs e) {
            currentGrid = (DataGridView)sender;
        }

        private void rgv_aktivnePor_SelectionChanged(object sender, EventArgs e) {
            if (rgv_aktivnePor.SelectedRows.Count > 0) {
                // Only the first selected row is loaded. Its bound item must be a
                // PorudzbineZadaciAgregat, or the cast throws.
                PorudzbineZadaciAgregat pz = (PorudzbineZadaciAgregat)rgv_aktivnePor.SelectedRows[0].DataBoundItem;
                loadZadatak(pz);
            }
        }

        // zpoller metode
        private void zpoller_gotChanges(object sender, ZadaciChangeArgs e) {
            // Poller and arguments are kept so that updateCTL1_refreshRequest can replay this
            // change set later.
            ZadaciChangePoller poller = (ZadaciChangePoller)sender;
            _lastpoller = poller;
            _lastpollargs = e;
            // The set is marked unprocessed before it is either applied or only reported.
            e.ChangesProcessed = false;
            refreshUpdateStatus("Ima novih promena.");
            if (updateCTL1.AutomaticUpdate) {
                processChanges(_lastpoller, _lastpollargs);
            }
            else {
                // A null ID array counts as zero. For example, 3 pIDs, null paIDs and 2 zpaIDs
                // give "Promene: P:3, L:0, Z:2".
                string poruka = "Promene: P:{0}, L:{1}, Z:{2}";
                int pCount = e.pIDs == null ? 0 : e.pIDs.Length;
                int paCount = e.paIDs == null ? 0 : e.paIDs.Length;
                int zpaCount = e.zpaIDs == null ? 0 : e.zpaIDs.Length;
                refreshUpdateStatus(string.Format(poruka, pCount, paCount, zpaCount));
            }
        }

        #region General
        /// <summary>
        /// One spinner sets the same weight limit on both the M1m and M1v slots, and then the
        /// context menus are rebuilt.
        /// </summary>
        private void M1Tezina_ValueChanged(object sender, EventArgs e) {
            zadaci.GetSlot("M1m").GranicnaTezina = M1Tezina.Value;
            zadaci.GetSlot("M1v").GranicnaTezina = M1Tezina.Value;
            initContextMenus();
        }
        /// <summary>
        /// Same pattern for the M3m and M3v slots.
        /// </summary>
        private void M3Tezina_ValueChanged(object sender, EventArgs e) {
            zadaci.GetSlot("M3m").GranicnaTezina = M3Tezina.Value;
            zadaci.GetSlot("M3v").GranicnaTezina = M3Tezina.Value;
            initContextMenus();
        }

        /// <summary>
        /// Koristi se za otvaranje DataGridView (dgv_MStanice) context menija, omogućava brisanje selektovanih vrsta. Svi dgv koji se koriste ovde će biti vezani za ovaj meni.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmstrip_dgv_slot_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
            if (sender != null) {
                ContextMenuStrip cms = (ContextMenuStrip)sender;
                // IsAssignableFrom is called on the source's type, so the test passes only when
                // that type is DataGridView or one of its base types. Item 0 is enabled only when
                // rows are selected, and Tag keeps the grid for the click handler.
                if (cms.SourceControl != null && cms.SourceControl.GetType().IsAssignableFrom(typeof(DataGridView))) {
                    DataGridView dgv = (DataGridView)cms.SourceControl;
                    cms.Items[0].Enabled = dgv.SelectedRows.Count > 0;
                    cms.Tag = dgv;
                }
            }
        }
        private void cmstrip_total_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
            if (sender != null) {
                ContextMenuStrip cms = (ContextMenuStrip)sender;
                if (cms.SourceControl != null && cms.SourceControl.GetType().IsAssignableFrom(typeof(DataGridView))) {
                    DataGridView dgv = (DataGridView)cms.SourceControl;
                    // Every item on the totals menu is enabled or disabled together.
                    bool enabled = dgv.SelectedRows.Count > 0;
                    foreach (var curritem in cms.Items) {
                        ((ToolStripItem)curritem).Enabled = enabled;
                    }
                    cms.Tag = dgv;
                }
            }
        }

        private void ukloniToolStripMenuItem_MouseUp(object sender, MouseEventArgs e) {
            if (sender != null) {
                // The grid is read from the Tag set by the Opening handler, so that handler must
                // have run first. If Tag is null, nothing happens.
                ContextMenuStrip cms = (ContextMenuStrip)((ToolStripMenuItem)sender).GetCurrentParent();
                if (cms != null && cms.Tag != null) {
                    DataGridView dgv = (DataGridView)cms.Tag;
                    if (dgv.SelectedRows.Count > 0) {
                        int index = 0;

                        // The array is sized to the selection and filled in SelectedRows order.
                        // Each bound item must be a ZadaciStanice.
                        ZadaciStanice[] _zadStanice = new ZadaciStanice[dgv.SelectedRows.Count];
                        foreach (DataGridViewRow currRow in dgv.SelectedRows) {
                            _zadStanice[index++] = (ZadaciStanice)currRow.DataBoundItem;
                        }
                        ukloniZadatke(_zadStanice);
                    }
                }
            }
        }

        private void btn_aktiviraj_MouseUp(object sender, MouseEventArgs e) {
            dodeliZadatke();
        }

        private void pregledRucno_Click(object sender, EventArgs e) {
            pregledZadataka(true);
        }

        private void pregledSvih_Click(object sender, EventArgs e) {
            pregledZadataka(false);
        }

        /// <summary>
        /// Unhooks the grid event handlers before disposing the seven station and total grids, so
        /// no handler runs on a grid that is being released.
        /// </summary>
        protected void disposeCTLS() {
            updateCTL1.refreshRequest -= updateCTL1_refreshRequest;
            rgv_aktivnePor.DataError -= rgv_aktivnePor_DataError;
            rgv_aktivnePor.RowFormatting -= rgv_aktivnePor_RowFormatting;
            rgv_aktivnePor.SelectionChanged -= rgv_aktivnePor_SelectionChanged;
            dgvTotal.Dispose();
            dgv_MOSTStanice.Dispose();
            dgv_M3vStanice.Dispose();
            dgv_M3mStanice.Dispose();
            dgv_M2sStanice.Dispose();
            dgv_M1vStanice.Dispose();
            dgv_M1mStanice.Dispose();
        }

        public new void Dispose() {
            // The flag makes repeated calls skip the cleanup. Only the base call below runs again.
            if (!disposing) {
                disposing = true;
                if (zpoller != null) {
                    zpoller.stopPolling();
                    zpoller.Dispose();
                    zpoller = null;
                }
                holdUpdates.Dispose();
                disposeCTLS();
                zadaci.Dispose();
                // disposing is already true here, so this test reduces to components being
                // non-null.
                if (disposing && components != null) {
                    components.Dispose();
                }
            }
            // Reached on every call, including repeated ones, and passes the field value, not a
            // parameter.
            base.Dispose(disposing);
        }

        /// <summary>
        /// The framework's Dispose(bool) ignores its argument and routes to the public Dispose, so
        /// both entry points share one cleanup path.
        /// </summary>
        protected override void Dispose(bool disposing) {
            Dispose();
        }

        #region Context Menu

        private void MasterTemplate_Click(object sender, EventArgs e) {

        }
        #endregion


        private void rgv_aktivnePor_DataError(object sender, GridViewDataErrorEventArgs e) {

        }

        private void rgv_aktivnePor_ValueChanging(object sender, ValueChangingEventArgs e) {

        }

        private void rgv_aktivnePor_ViewRowFormatting(object sender, RowFormattingEventArgs e) {

        }
        #endregion
    }
}
