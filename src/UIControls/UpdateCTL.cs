using System;
using System.Windows.Forms;

namespace UIControls
{
    /// <summary>
    /// Shows the refresh status, lets the user choose automatic updates and asks for a refresh.
    /// </summary>
    public class UpdateCTL : FlowLayoutPanel
    {
        private readonly CheckBox chk_automatski = new CheckBox { Text = "Automatski", AutoSize = true };
        private readonly Button btn_osvezi = new Button { Text = "Osveži", AutoSize = true };
        private readonly Label lbl_status = new Label { AutoSize = true, Padding = new Padding(0, 6, 0, 0) };

        public event EventHandler refreshRequest;

        public UpdateCTL()
        {
            Controls.AddRange(new Control[] { chk_automatski, btn_osvezi, lbl_status });
            btn_osvezi.Click += (s, e) => refreshRequest?.Invoke(this, e);
        }

        public string Status { get => lbl_status.Text; set => lbl_status.Text = value; }

        public bool AutomaticUpdate { get => chk_automatski.Checked; set => chk_automatski.Checked = value; }
    }

    /// <summary>
    /// Label that shows its bindable Value through Format.
    /// </summary>
    public class ValueLabel : Label
    {
        private object value;
        private string format = "{0}";

        public object Value { get => value; set { this.value = value; Text = string.Format(format, value); } }

        public string Format { get => format; set { format = value; Text = string.Format(format, this.value); } }
    }
}
