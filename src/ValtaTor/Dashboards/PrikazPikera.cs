/*
 * Hosts a Telerik list that shows worker state data. When the control loads, a new
 * PikerStanjeManager loads its data and its ListaRadnika becomes the list's data source.
 */
namespace ValtaTor.Dashboards
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Telerik.WinControls.UI;

    public class PrikazPikera : UserControl
    {
        private SELVAROData.LogStateReports.PikerStanjeManager _stanjePikera;
        private IContainer components;
        private PikeriListaCTL listaPikera;

        public PrikazPikera()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Data is loaded here rather than in the constructor, so creating the control reads
        /// nothing until it loads.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.InitData();
        }

        private void InitData()
        {
            this._stanjePikera = new SELVAROData.LogStateReports.PikerStanjeManager();
            this._stanjePikera.LoadData();
            this.listaPikera.DataSource = this._stanjePikera.ListaRadnika;
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null here unless set
            // elsewhere.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.listaPikera = new PikeriListaCTL();
            ((ISupportInitialize)this.listaPikera).BeginInit();
            base.SuspendLayout();
            this.listaPikera.AllowArbitraryItemHeight = true;
            this.listaPikera.AllowArbitraryItemWidth = true;
            this.listaPikera.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right | AnchorStyles.Left;
            this.listaPikera.FullRowSelect = false;
            this.listaPikera.ItemSize = new Size(913, 20);
            this.listaPikera.ItemSpacing = 10;
            this.listaPikera.Location = new Point(3, 39);
            this.listaPikera.Name = "listaPikera";
            this.listaPikera.Size = new Size(913, 604);
            this.listaPikera.TabIndex = 0;
            this.listaPikera.Text = "pikeriListaCTL1";
            this.listaPikera.ViewType = ListViewType.IconsView;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.DimGray;
            base.Controls.Add(this.listaPikera);
            base.Name = "PrikazPikera";
            base.Size = new Size(919, 646);
            ((ISupportInitialize)this.listaPikera).EndInit();
            base.ResumeLayout(false);
        }
    }
}
