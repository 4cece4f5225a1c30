/*
 * Shows a MessageBox with fixed buttons and icon, OK and information or Yes/No and question, and
 * returns the button pressed.
 */
using System.Windows.Forms;

namespace UIControls.Dialogs
{
    public static class InfoDijalog
    {
        public static DialogResult Show(string message, string title)
        {
            return MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    public static class DaNeDijalog
    {
        public static DialogResult Show(string message, string title)
        {
            return MessageBox.Show(message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}
