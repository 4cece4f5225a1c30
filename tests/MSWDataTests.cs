/*
 * Drives AktivniZadaci and ZadaciChangePoller directly against the test database, which every test
 * resets. Station IDs follow the insert order in Baza.Pripremi: A=1, B=2, C=3, D=4, with the
 * manual task of C as task 5. The distribution tests plan stations and then change their rows in
 * the database to see what a sync keeps, drops or asks about. The poller test checks which changes
 * each poll reports.
 */
using MSWData.Porudzbine;
using MSWData.Zadaci;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace ValtaTor.Tests
{
    /// <summary>
    /// The distribution rules and the change polling that the screen rests on.
    /// </summary>
    public sealed class MSWDataTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh AktivniZadaci over
        /// a freshly reset database and disposes it in Dispose.
        /// </summary>
        private readonly AktivniZadaci zadaci;

        public MSWDataTests()
        {
            Baza.Pripremi();
            // A weighs exactly the M1 limit.
            zadaci = new AktivniZadaci(10m, 40m);
        }

        public void Dispose()
        {
            zadaci.Dispose();
        }

        /// <summary>
        /// Looks for the station among the unplanned (MPRE) and the total (MTOT) lists. First
        /// throws if it is in neither.
        /// </summary>
        private ZadaciStanice stanica(string naziv)
        {
            return zadaci.GetSlot("MPRE").zadaciStanice.Concat(zadaci.GetSlot("MTOT").zadaciStanice).First(z => z.Stanica == naziv);
        }

        [Fact]
        public void ChosenSlotsRefuseStationsThatNoneTakesAndStationsNoLongerWaiting()
        {
            // Station D (task 4) is marked as distributed in the database and synced, so D no
            // longer waits when the plan below tries to place it.
            Baza.Sql("UPDATE porudzbine_zadaci SET status = @p0 WHERE hpid = @p1", (short)StatusZadatka.Raspodeljen, 4);
            zadaci.syncZadatke(new[] { 4 }, 5, null);
            zadaci.prikaziPorudzbinu(2);

            // Only M1m is offered. A (10 kg) fits, B (30 kg) is expected to be refused, and D is
            // no longer waiting, so the exception names B and D while A stays placed.
            Exception e = Assert.Throws<InvalidOperationException>(() => zadaci.procesuirajRaspodelu(new List<MSlot> { zadaci.GetSlot("M1m") }, new List<ZadaciStanice> { stanica("A"), stanica("B"), stanica("D") }));
            Assert.Equal("Stanice nisu raspoređene: P1 B, P2 D", e.Message);
            Assert.Equal(new[] { "A" }, zadaci.GetSlot("M1m").zadaciStanice.Select(z => z.Stanica));
        }

        [Fact]
        public void SyncAsksWhetherAChangedPlannedStationStaysAndTellsOfOneActivatedElsewhere()
        {
            // Plans A, B and D without naming slots.
            zadaci.procesuirajRaspodelu(new List<ZadaciStanice> { stanica("A"), stanica("B"), stanica("D") });
            List<string> pitanja = new List<string>();
            // Task 1 is station A, which is now 12 kg. Task 4 is station D, which is now being
            // carried out elsewhere.
            Baza.Sql("UPDATE porudzbine_zadaci SET neto_masa = @p0 WHERE hpid = @p1", 12m, 1);
            Baza.Sql("UPDATE porudzbine_zadaci SET status = @p0 WHERE hpid = @p1", (short)StatusZadatka.Realizuje, 4);

            // The callback records each question with its confirm-only flag and answers no. The
            // answer drops A from the plan.
            int[] pIDs = zadaci.syncZadatke(new[] { 1, 4 }, 5, (entity, message, confirmOnly) => { pitanja.Add(confirmOnly + " " + message); return false; });

            // The sync is expected to return the IDs of both touched orders.
            Assert.Equal(new[] { 1, 2 }, pIDs.OrderBy(p => p));
            Assert.Equal(2, pitanja.Count);
            Assert.StartsWith("False Zadaci stanice A porudžbine P1", pitanja[0]);
            Assert.StartsWith("True Stanica D porudžbine P2", pitanja[1]);
            // After the sync only B is still planned in a working slot. A was dropped by the "no"
            // answer and D left because it was activated elsewhere.
            Assert.Equal(new[] { "B" }, AktivniZadaci.RadniSlotovi.SelectMany(k => zadaci.GetSlot(k).zadaciStanice).Select(z => z.Stanica));
            Assert.Equal(12m, stanica("A").NetoMasa);
            // D is not returned to the unplanned list either.
            Assert.DoesNotContain(zadaci.GetSlot("MPRE").zadaciStanice, z => z.Stanica == "D");
        }

        [Fact]
        public void PollerReportsInsertsUpdatesAndDeletesUntilTheyAreProcessed()
        {
            // An interval of 60 s keeps the timer from firing during the test, so only the
            // explicit poll() calls report changes.
            using (ZadaciChangePoller poller = new ZadaciChangePoller(60000))
            {
                List<string> promene = new List<string>();
                poller.gotChanges += (s, e) =>
                {
                    promene.Add(string.Format("{0} {1}|{2}|{3}|{4}", poller.changeFlags, string.Join(",", e.hpIDs), string.Join(",", e.paIDs), string.Join(",", e.zpaIDs), e.PLlinecount));
                    // The second report is left unprocessed, so the next poll reports the same
                    // change again. That is why "ZAD ||2|5" appears twice in the expected list.
                    e.ChangesProcessed = promene.Count != 2;
                };

                Baza.Stanica(2, "E", 1m);
                poller.poll();
                Baza.Sql("UPDATE porudzbine_zadaci SET neto_masa = @p0 WHERE zpaid = @p1", 3m, 2);
                poller.poll();
                poller.poll();
                Baza.Sql("DELETE FROM porudzbine_linije WHERE paid = @p0", 1);
                poller.poll();
                poller.poll();

                Assert.Equal(new[] { "HP, LIN, ZAD 2|5|6|5", "ZAD ||2|5", "ZAD ||2|5", "LIN |||4" }, promene);
            }
        }
    }
}
