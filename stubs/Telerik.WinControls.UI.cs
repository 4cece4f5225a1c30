// Stand-in for Telerik.WinControls.UI (RadGridView, RadListView), which no registry serves:
// a small working grid on WinForms' DataGridView and a list on WinForms' ListView, with only the
// members that ValtaTor calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public class RadGridView : Control
    {
        private readonly DataGridView grid = new DataGridView
        {
            Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect, RowHeadersVisible = false
        };

        public RadGridView()
        {
            MasterTemplate = new GridViewTemplate();
            TableElement = new GridTableElement(grid);
            Controls.Add(grid);
            grid.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, e);
            grid.DataError += (s, e) => DataError?.Invoke(this, new GridViewDataErrorEventArgs(e.Exception));
            grid.RowsAdded += (s, e) => { if (MasterTemplate.SelectLastAddedRow) { grid.ClearSelection(); grid.Rows[e.RowIndex + e.RowCount - 1].Selected = true; } };
            grid.CellFormatting += Grid_CellFormatting;
        }

        public event EventHandler SelectionChanged;
        public event RowFormattingEventHandler RowFormatting;
        public event GridViewDataErrorEventHandler DataError;

        public object DataSource { get => grid.DataSource; set => grid.DataSource = value; }
        public bool MultiSelect { get => grid.MultiSelect; set => grid.MultiSelect = value; }
        public GridViewTemplate MasterTemplate { get; }
        public GridTableElement TableElement { get; }
        public IEnumerable<GridViewRowInfo> Rows => grid.Rows.Cast<DataGridViewRow>().Select(r => new GridViewRowInfo(r));
        public IList<GridViewRowInfo> SelectedRows => grid.SelectedRows.Cast<DataGridViewRow>().Select(r => new GridViewRowInfo(r)).ToList();

        public void SuspendUpdate() { grid.SuspendLayout(); }
        public void ResumeUpdate() { grid.ResumeLayout(); grid.Invalidate(); }

        /// <summary>
        /// Raised once for each formatted cell, since DataGridView formats cell by cell, unlike
        /// Telerik, which raises RowFormatting once per visual row. Font and colour apply through
        /// each cell's style.
        /// </summary>
        private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (RowFormatting == null || e.RowIndex < 0) return;
            GridRowElement el = new GridRowElement(new GridViewRowInfo(grid.Rows[e.RowIndex]), e.CellStyle.Font ?? grid.Font, e.CellStyle.ForeColor);
            RowFormatting(this, new RowFormattingEventArgs(el));
            e.CellStyle.Font = el.Font;
            e.CellStyle.ForeColor = el.ForeColor;
        }
    }

    public class GridViewTemplate
    {
        public bool SelectLastAddedRow { get; set; } = true;
    }

    public class GridTableElement
    {
        public GridTableElement(DataGridView grid) { VScrollBar = new RadScrollBarElement(grid); }
        public RadScrollBarElement VScrollBar { get; }
    }

    /// <summary>The vertical scroll position counted in rows.</summary>
    public class RadScrollBarElement
    {
        private readonly DataGridView grid;
        public RadScrollBarElement(DataGridView grid) { this.grid = grid; }
        public int Maximum => Math.Max(0, grid.RowCount - 1);
        public int Value
        {
            get => Math.Max(0, grid.FirstDisplayedScrollingRowIndex);
            set { if (grid.RowCount > 0) grid.FirstDisplayedScrollingRowIndex = Math.Min(Math.Max(0, value), Maximum); }
        }
    }

    public class GridViewRowInfo
    {
        private readonly DataGridViewRow row;
        public GridViewRowInfo(DataGridViewRow row) { this.row = row; }
        public object DataBoundItem => row.DataBoundItem;
        public GridViewCellCollection Cells => new GridViewCellCollection(row);
        public void InvalidateRow() { row.DataGridView?.InvalidateRow(row.Index); }
    }

    public class GridViewCellCollection
    {
        private readonly DataGridViewRow row;
        public GridViewCellCollection(DataGridViewRow row) { this.row = row; }
        public GridViewCellInfo this[string name] => new GridViewCellInfo(row, name);
    }

    public class GridViewCellInfo
    {
        private readonly DataGridViewRow row;
        private readonly string name;
        public GridViewCellInfo(DataGridViewRow row, string name) { this.row = row; this.name = name; }
        /// <summary>
        /// Read-only here, unlike Telerik's GridViewCellInfo.Value, which can also be set. With a
        /// bound item the value comes from that item's property, and a missing property gives null.
        /// </summary>
        public object Value => row.DataBoundItem != null ? TypeDescriptor.GetProperties(row.DataBoundItem)[name]?.GetValue(row.DataBoundItem) : row.Cells[name].Value;
    }

    public class GridRowElement
    {
        public GridRowElement(GridViewRowInfo rowInfo, Font font, Color foreColor) { RowInfo = rowInfo; Font = font; ForeColor = foreColor; }
        public GridViewRowInfo RowInfo { get; }
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
    }

    public delegate void RowFormattingEventHandler(object sender, RowFormattingEventArgs e);

    public class RowFormattingEventArgs : EventArgs
    {
        public RowFormattingEventArgs(GridRowElement rowElement) { RowElement = rowElement; }
        public GridRowElement RowElement { get; }
    }

    public delegate void GridViewDataErrorEventHandler(object sender, GridViewDataErrorEventArgs e);

    public class GridViewDataErrorEventArgs : EventArgs
    {
        public GridViewDataErrorEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
    }

    public class ValueChangingEventArgs : CancelEventArgs
    {
    }

    public enum ListViewType { ListView, IconsView }

    /// <summary>One item per element of DataSource, showing the element's text.</summary>
    public class RadListView : ListView, ISupportInitialize
    {
        private object dataSource;
        private ListViewType viewType;

        public object DataSource
        {
            get => dataSource;
            set
            {
                dataSource = value;
                Items.Clear();
                foreach (object item in (value as IEnumerable) ?? new object[0])
                {
                    Items.Add(new ListViewItem(item.ToString()) { Tag = item });
                }
            }
        }
        public ListViewType ViewType
        {
            get => viewType;
            set { viewType = value; View = value == ListViewType.IconsView ? View.Tile : View.List; }
        }
        public Size ItemSize { get => TileSize; set => TileSize = value; }
        /// <summary>
        /// ItemSpacing and the two AllowArbitrary settings are only stored and change no layout,
        /// unlike Telerik's RadListView, which lays out its items by them.
        /// </summary>
        public int ItemSpacing { get; set; }
        public bool AllowArbitraryItemHeight { get; set; }
        public bool AllowArbitraryItemWidth { get; set; }

        void ISupportInitialize.BeginInit() { BeginUpdate(); }
        void ISupportInitialize.EndInit() { EndUpdate(); }
    }
}
