using MSWData.DataSetsTableAdapters;
using MSWData.Porudzbine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace MSWData.Zadaci
{
    /// <summary>
    /// Porucen: waiting to be distributed; Raspodeljen: distribution activated; Realizuje: pickers
    /// at work (set outside this program); Završen: done.
    /// </summary>
    public enum StatusZadatka : byte
    {
        Porucen = 1,
        Raspodeljen = 2,
        Realizuje = 3,
        Završen = 4
    }

    /// <summary>
    /// One row of the orders grid; minStatus is the lowest status of the order's tasks, null without tasks.
    /// </summary>
    public class PorudzbineZadaciAgregat
    {
        public int pID { get; set; }
        public string Broj { get; set; }
        public DateTime Datum { get; set; }
        public int Stanice { get; set; }
        public int Pikova { get; set; }
        public decimal NetoMasa { get; set; }
        public byte? minStatus { get; set; }
    }

    /// <summary>
    /// A slot and the stations it holds. A key ending in "m" takes a station of NetoMasa up to
    /// GranicnaTezina, one ending in "v" a heavier one, any other key any station.
    /// </summary>
    public class MSlot : INotifyPropertyChanged
    {
        public MSlot(string key, decimal granicnaTezina)
        {
            Key = key;
            GranicnaTezina = granicnaTezina;
            zadaciStanice.ListChanged += (s, e) =>
            {
                foreach (string p in new[] { "Artikala", "Pikova", "NetoMasa" })
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p));
                }
                ArtikalaChanged?.Invoke(this, e);
                PikovaChanged?.Invoke(this, e);
                NetoMasaChanged?.Invoke(this, e);
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;
        // Simple binding under Mono follows these events only, not PropertyChanged.
        public event EventHandler ArtikalaChanged, PikovaChanged, NetoMasaChanged;

        public string Key { get; }
        public decimal GranicnaTezina { get; set; }
        public BindingList<ZadaciStanice> zadaciStanice { get; } = new BindingList<ZadaciStanice>();
        public int Artikala => zadaciStanice.Sum(z => z.Artikala);
        public int Pikova => zadaciStanice.Sum(z => z.Pikova);
        public decimal NetoMasa => zadaciStanice.Sum(z => z.NetoMasa);

        public bool prima(ZadaciStanice zs)
        {
            return Key.EndsWith("m") ? zs.NetoMasa <= GranicnaTezina : !Key.EndsWith("v") || zs.NetoMasa > GranicnaTezina;
        }
    }

    /// <summary>
    /// The orders and their stations, and the distribution planned in memory: stations wait in
    /// MPRE, are planned into the working slots and leave the plan when it is activated. MTOT holds
    /// the stations of the order being looked at. Lists change on the thread that created this.
    /// </summary>
    public class AktivniZadaci : IDisposable
    {
        public delegate bool SyncConfirmation(object entity, string message, bool confirmOnly);

        public static readonly string[] RadniSlotovi = { "M1m", "M1v", "M2s", "M3m", "M3v", "M4s", "M5s", "M6s", "M7s", "M8s", "MOst" };

        private readonly Dictionary<string, MSlot> slotovi = new Dictionary<string, MSlot>();
        private readonly Dictionary<int, ZadaciStanice> stanice = new Dictionary<int, ZadaciStanice>();
        private readonly ZadaciTableAdapter adapter = new ZadaciTableAdapter();
        private readonly SynchronizationContext ui = SynchronizationContext.Current;
        private readonly int[] brojevi = new int[4];
        private int totalPID;

        public AktivniZadaci(decimal granicaM1, decimal granicaM3)
        {
            foreach (string key in RadniSlotovi.Concat(new[] { "MPRE", "MTOT" }))
            {
                slotovi[key] = new MSlot(key, key.StartsWith("M1") ? granicaM1 : key.StartsWith("M3") ? granicaM3 : 0m);
            }
            for (int t = 0; t < 4; t++)
            {
                adapter.Promene(t, long.MaxValue, out _, out brojevi[t]);
            }
            osvezi(null, null);
        }

        public BindingList<PorudzbineZadaciAgregat> Porudzbine { get; } = new BindingList<PorudzbineZadaciAgregat>();

        public MSlot GetSlot(string key)
        {
            return slotovi[key];
        }

        /// <summary>
        /// Shows the stations of one order in MTOT.
        /// </summary>
        public void prikaziPorudzbinu(int pID)
        {
            totalPID = pID;
            BindingList<ZadaciStanice> total = slotovi["MTOT"].zadaciStanice;
            total.RaiseListChangedEvents = false;
            total.Clear();
            foreach (ZadaciStanice zs in stanice.Values.Where(z => z.pID == pID).OrderBy(z => z.Stanica))
            {
                total.Add(zs);
            }
            total.RaiseListChangedEvents = true;
            total.ResetBindings();
        }

        /// <summary>
        /// Plans each station into the fitting slot from M1m to M8s with the least NetoMasa.
        /// </summary>
        public void procesuirajRaspodelu(List<ZadaciStanice> stanice)
        {
            procesuirajRaspodelu(RadniSlotovi.Take(10).Select(GetSlot).ToList(), stanice);
        }

        /// <summary>
        /// Plans each station into the fitting slot with the least NetoMasa among the given slots;
        /// the stations that none takes or that no longer wait are named in the exception.
        /// </summary>
        public void procesuirajRaspodelu(List<MSlot> slots, List<ZadaciStanice> stanice)
        {
            List<string> odbijene = new List<string>();
            foreach (ZadaciStanice zs in stanice)
            {
                MSlot cilj = zs.Status != (byte)StatusZadatka.Porucen ? null
                    : slots.Where(s => s.prima(zs)).OrderBy(s => s.NetoMasa - (s == zs.Parent ? zs.NetoMasa : 0m)).FirstOrDefault();
                if (cilj == null)
                {
                    odbijene.Add(zs.Broj + " " + zs.Stanica);
                }
                else
                {
                    premesti(zs, zs, cilj);
                }
            }
            if (odbijene.Count > 0)
            {
                throw new InvalidOperationException("Stanice nisu raspoređene: " + string.Join(", ", odbijene));
            }
        }

        public void ukloniZadatke(MSlot slot, ZadaciStanice zs)
        {
            if (RadniSlotovi.Contains(slot.Key) && slot.zadaciStanice.Contains(zs))
            {
                premesti(zs, zs, slotovi["MPRE"]);
            }
        }

        public void ukloniSveZadatke()
        {
            foreach (ZadaciStanice zs in plan())
            {
                premesti(zs, zs, slotovi["MPRE"]);
            }
        }

        /// <summary>
        /// Writes the plan to the database, empties it and reloads the orders it touched, whose pIDs
        /// it returns.
        /// </summary>
        public int[] dodeliZadatke()
        {
            List<ZadaciStanice> planirane = plan();
            adapter.Aktiviraj(planirane.Select(zs => zs.hpID).ToArray(), planirane.Select(zs => ((MSlot)zs.Parent).Key).ToArray());
            foreach (ZadaciStanice zs in planirane)
            {
                premesti(zs, zs, null);
            }
            return osvezi(planirane.Select(zs => zs.pID).Distinct().ToArray(), null);
        }

        public List<MSW_VW_ZadaciKomplet> pregledKomplet(bool samoRucno)
        {
            return adapter.Komplet(samoRucno);
        }

        // The sync methods reload the orders that a change set touched and return their pIDs.
        // When a table's row count differs from the one last seen, rows went that no id names,
        // so every order is reloaded.
        public int[] syncPorudzbine(int[] pIDs, int Plinecount, SyncConfirmation potvrda)
        {
            return sync(0, Plinecount, pIDs, potvrda);
        }

        public int[] syncHedere(int[] pIDs, int PHlinecount, SyncConfirmation potvrda)
        {
            return sync(1, PHlinecount, pIDs, potvrda);
        }

        public int[] syncLinije(int[] paIDs, int PLlinecount, SyncConfirmation potvrda)
        {
            return sync(2, PLlinecount, adapter.PorudzbineStavki(2, paIDs ?? new int[0]), potvrda);
        }

        public int[] syncZadatke(int[] zpaIDs, int PZlinecount, SyncConfirmation potvrda)
        {
            return sync(3, PZlinecount, adapter.PorudzbineStavki(3, zpaIDs ?? new int[0]), potvrda);
        }

        public void Dispose()
        {
            adapter.Dispose();
        }

        private int[] sync(int tabela, int broj, int[] pIDs, SyncConfirmation potvrda)
        {
            if (broj != brojevi[tabela])
            {
                brojevi[tabela] = broj;
                pIDs = null;
            }
            return osvezi(pIDs, potvrda);
        }

        private List<ZadaciStanice> plan()
        {
            return RadniSlotovi.SelectMany(k => slotovi[k].zadaciStanice).ToList();
        }

        /// <summary>
        /// Puts nova (the reloaded stara, or stara itself) into cilj in stara's place; a null
        /// cilj leaves it in no slot, a null nova drops the station.
        /// </summary>
        private void premesti(ZadaciStanice stara, ZadaciStanice nova, MSlot cilj)
        {
            MSlot stari = stara?.Parent as MSlot;
            if (stari != null && stari == cilj)
            {
                stari.zadaciStanice[stari.zadaciStanice.IndexOf(stara)] = nova;
            }
            else
            {
                stari?.zadaciStanice.Remove(stara);
                cilj?.zadaciStanice.Add(nova);
            }
            if (nova != null)
            {
                nova.Parent = cilj;
                stanice[nova.hpID] = nova;
                BindingList<ZadaciStanice> total = slotovi["MTOT"].zadaciStanice;
                if (total.Contains(nova)) total.ResetItem(total.IndexOf(nova));
            }
            else
            {
                stanice.Remove(stara.hpID);
            }
        }

        /// <summary>
        /// Reloads the given orders (all when null) and their stations. A planned station stays in
        /// its slot while its tasks are unchanged or potvrda says yes; one no longer waiting or
        /// gone leaves the plan, and potvrda is told.
        /// </summary>
        private int[] osvezi(int[] pIDs, SyncConfirmation potvrda)
        {
            List<PorudzbineZadaciAgregat> porudzbine = adapter.Porudzbine(pIDs);
            List<ZadaciStanice> ucitane = adapter.Stanice(pIDs);
            HashSet<int> dotaknute = new HashSet<int>(pIDs ?? Porudzbine.Select(p => p.pID).Concat(porudzbine.Select(p => p.pID)));
            naUI(() =>
            {
                foreach (int pID in dotaknute)
                {
                    int i = Porudzbine.ToList().FindIndex(p => p.pID == pID);
                    PorudzbineZadaciAgregat nova = porudzbine.Find(p => p.pID == pID);
                    if (i < 0 && nova != null) Porudzbine.Add(nova);
                    else if (i >= 0 && nova == null) Porudzbine.RemoveAt(i);
                    else if (nova != null) Porudzbine[i] = nova;
                }
                foreach (ZadaciStanice stara in stanice.Values.Where(z => dotaknute.Contains(z.pID)).ToList())
                {
                    if (!ucitane.Exists(z => z.hpID == stara.hpID))
                    {
                        primeni(stara, null, potvrda);
                    }
                }
                foreach (ZadaciStanice nova in ucitane)
                {
                    stanice.TryGetValue(nova.hpID, out ZadaciStanice stara);
                    primeni(stara, nova, potvrda);
                }
                if (dotaknute.Contains(totalPID))
                {
                    prikaziPorudzbinu(totalPID);
                }
            });
            return dotaknute.ToArray();
        }

        private void primeni(ZadaciStanice stara, ZadaciStanice nova, SyncConfirmation potvrda)
        {
            MSlot slot = stara?.Parent as MSlot;
            MSlot mpre = slotovi["MPRE"];
            bool planirana = slot != null && slot != mpre;
            MSlot cilj = nova == null || nova.Status != (byte)StatusZadatka.Porucen ? null : mpre;
            if (planirana && cilj == null)
            {
                potvrda?.Invoke(stara, string.Format("Stanica {0} porudžbine {1} je raspodeljena ili uklonjena na drugom mestu i izlazi iz raspodele.", stara.Stanica, stara.Broj), true);
            }
            else if (planirana && ((stara.Artikala == nova.Artikala && stara.Pikova == nova.Pikova && stara.NetoMasa == nova.NetoMasa)
                || (potvrda != null && potvrda(nova, string.Format("Zadaci stanice {0} porudžbine {1} su promenjeni. Da li stanica ostaje u slotu {2}?", nova.Stanica, nova.Broj, slot.Key), false))))
            {
                cilj = slot;
            }
            premesti(stara, nova, cilj);
        }

        private void naUI(Action action)
        {
            if (ui != null)
            {
                ui.Send(s => action(), null);
            }
            else
            {
                action();
            }
        }
    }
}
