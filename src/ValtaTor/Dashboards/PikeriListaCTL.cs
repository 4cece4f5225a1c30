using Telerik.WinControls.UI;

namespace ValtaTor.Dashboards
{
    /// <summary>
    /// The pickers list: one item per SELVAROData.LogStateReports.PikerStanje, showing the name,
    /// the latest state and its time.
    /// </summary>
    public class PikeriListaCTL : RadListView
    {
    }
}
