using MSWData.DataSetsTableAdapters;
using System;
using System.Threading;

namespace MSWData.Zadaci
{
    /// <summary>
    /// One change set: per table the ids changed since the last processed set (orders, the
    /// orders of changed headers, lines, tasks) and the table's row count.
    /// </summary>
    public class ZadaciChangeArgs : EventArgs
    {
        public int[] pIDs;
        public int[] hpIDs;
        public int[] paIDs;
        public int[] zpaIDs;
        public int Plinecount;
        public int PHlinecount;
        public int PLlinecount;
        public int PZlinecount;
        public bool ChangesProcessed;
    }

    /// <summary>
    /// Polls the order tables on its own thread for rows whose version is above the last
    /// processed maximum and for changed row counts, and raises gotChanges with what it found.
    /// The maxima advance when the handler set ChangesProcessed, or on updateMaxVersions.
    /// </summary>
    public class ZadaciChangePoller : IDisposable
    {
        [Flags]
        public enum CHANGED_ENTITY
        {
            NONE = 0,
            POR = 1,
            HP = 2,
            LIN = 4,
            ZAD = 8
        }

        public event EventHandler<ZadaciChangeArgs> gotChanges;
        public CHANGED_ENTITY changeFlags;
        public int[] pIDs;
        public int[] hpIDs;

        private readonly ZadaciTableAdapter adapter = new ZadaciTableAdapter();
        private readonly ManualResetEvent stop = new ManualResetEvent(false);
        private readonly long[] maxVerzije = new long[4];
        private readonly int[] brojevi = new int[4];
        private readonly long[] noveVerzije = new long[4];
        private readonly int[] noviBrojevi = new int[4];
        private readonly int interval;

        public ZadaciChangePoller(int interval)
        {
            this.interval = interval;
            for (int t = 0; t < 4; t++)
            {
                adapter.Promene(t, long.MaxValue, out maxVerzije[t], out brojevi[t]);
            }
        }

        public void startPolling()
        {
            new Thread(polling) { IsBackground = true, Name = "ZadaciChangePoller" }.Start();
        }

        /// <summary>
        /// Does not wait for the thread: it may be waiting on the UI thread that stops it.
        /// </summary>
        public void stopPolling()
        {
            stop.Set();
        }

        /// <summary>
        /// Takes the maxima and counts of the last poll as seen, so its changes are not reported again.
        /// </summary>
        public void updateMaxVersions()
        {
            lock (maxVerzije)
            {
                Array.Copy(noveVerzije, maxVerzije, 4);
                Array.Copy(noviBrojevi, brojevi, 4);
            }
        }

        /// <summary>
        /// Looks for changes once and raises gotChanges when there are any.
        /// </summary>
        public void poll()
        {
            int[][] ids = new int[4][];
            CHANGED_ENTITY flags = CHANGED_ENTITY.NONE;
            lock (maxVerzije)
            {
                for (int t = 0; t < 4; t++)
                {
                    ids[t] = adapter.Promene(t, maxVerzije[t], out noveVerzije[t], out noviBrojevi[t]);
                    if (ids[t].Length > 0 || noviBrojevi[t] != brojevi[t]) flags |= (CHANGED_ENTITY)(1 << t);
                }
            }
            if (flags == CHANGED_ENTITY.NONE) return;
            changeFlags = flags;
            pIDs = ids[0];
            hpIDs = ids[1];
            ZadaciChangeArgs args = new ZadaciChangeArgs { pIDs = ids[0], hpIDs = ids[1], paIDs = ids[2], zpaIDs = ids[3], Plinecount = noviBrojevi[0], PHlinecount = noviBrojevi[1], PLlinecount = noviBrojevi[2], PZlinecount = noviBrojevi[3] };
            gotChanges?.Invoke(this, args);
            if (args.ChangesProcessed) updateMaxVersions();
        }

        public void Dispose()
        {
            stopPolling();
            adapter.Dispose();
        }

        /// <summary>
        /// A failed poll (the database away, the poller disposed) is tried again at the next interval.
        /// </summary>
        private void polling()
        {
            while (!stop.WaitOne(interval))
            {
                try
                {
                    poll();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
