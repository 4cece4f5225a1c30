namespace MSWData.AAA
{
    /// <summary>
    /// The signed-in user. Sign-in is a service: Program sets it from the operating system's user.
    /// </summary>
    public static class Authorization
    {
        public static SELVAROData.AAA.Credentials credentials;
    }
}

namespace MSWData
{
    /// <summary>
    /// A row of the view msw_vw_zadacikomplet: a task with its order, station and slot; Rucni is
    /// true for a manual task, one tied to no order line.
    /// </summary>
    public class MSW_VW_ZadaciKomplet
    {
        public int ZpaID { get; set; }
        public string Broj { get; set; }
        public string Stanica { get; set; }
        public string Artikal { get; set; }
        public decimal Kolicina { get; set; }
        public decimal NetoMasa { get; set; }
        public string Slot { get; set; }
        public byte Status { get; set; }
        public bool Rucni { get; set; }
    }
}

namespace MSWData.Porudzbine
{
    /// <summary>
    /// The tasks of one station of one order. Parent is the slot that holds it: a working slot
    /// while it is planned, MPRE while it waits, none once distributed.
    /// </summary>
    public class ZadaciStanice
    {
        public int hpID { get; set; }
        public int pID { get; set; }
        public string Broj { get; set; }
        public string Stanica { get; set; }
        public int Artikala { get; set; }
        public int Pikova { get; set; }
        public decimal NetoMasa { get; set; }
        public byte Status { get; set; }
        public string Slot { get => (Parent as Zadaci.MSlot)?.Key ?? slot; set => slot = value; }
        public object Parent { get; set; }

        private string slot;
    }
}
