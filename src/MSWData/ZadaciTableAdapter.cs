/*
 * Runs the task distribution's PostgreSQL statements through Npgsql on one connection per adapter,
 * opened by the first call and then kept open. Promene and PorudzbineStavki serve change polling.
 * Porudzbine and Stanice load orders and stations, either all of them or only the given pids.
 * Aktiviraj writes a plan, and Komplet reads the view. Every read goes through citaj, which binds
 * one parameter and collects all rows. niz sends a null id array as SQL NULL, so the queries'
 * "@pids IS NULL" branch then selects every row.
 */
using MSWData.Porudzbine;
using MSWData.Zadaci;
using Npgsql;
using NpgsqlTypes;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace MSWData.DataSetsTableAdapters
{
    /// <summary>
    /// Database access of the task distribution, on one connection opened when first needed.
    /// </summary>
    public class ZadaciTableAdapter : IDisposable
    {
        /// <summary>
        /// The polled tables, in the order of ZadaciChangePoller.CHANGED_ENTITY, with the id that a
        /// change reports: headers report their order's pid.
        /// </summary>
        private static readonly string[,] tabele = { { "porudzbine", "pid" }, { "porudzbine_hederi", "pid" }, { "porudzbine_linije", "paid" }, { "porudzbine_zadaci", "zpaid" } };

        /// <summary>
        /// Null until Connection is first read, and again after Dispose.
        /// </summary>
        private NpgsqlConnection connection;

        public NpgsqlConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    // A missing "ValtaTor" entry makes the indexer return null and this line
                    // throw.
                    connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["ValtaTor"].ConnectionString);
                    connection.Open();
                }
                return connection;
            }
        }

        /// <summary>
        /// Ids changed since the given version in one table, with its highest version and row count.
        /// </summary>
        public int[] Promene(int tabela, long verzija, out long maxVerzija, out int broj)
        {
            // Table and column names come only from tabele, so tabela must be 0 to 3. The single
            // row holds the distinct ids with verzija above @v (NULL when there are none), the
            // highest verzija (0 for an empty table) and the row count. With long.MaxValue no ids
            // come back, only the maximum and the count.
            string sql = string.Format("SELECT (SELECT array_agg(DISTINCT {1}) FROM {0} WHERE verzija > @v), (SELECT coalesce(max(verzija), 0) FROM {0}), (SELECT count(*)::int FROM {0})", tabele[tabela, 0], tabele[tabela, 1]);
            long max = 0;
            int n = 0;
            // The lambda stores the maximum and the count as side effects and turns a NULL array
            // into an empty one; [0] takes the only row.
            int[] ids = citaj(sql, r => { max = r.GetInt64(1); n = r.GetInt32(2); return r.IsDBNull(0) ? new int[0] : (int[])r.GetValue(0); }, new NpgsqlParameter("v", verzija))[0];
            maxVerzija = max;
            broj = n;
            return ids;
        }

        /// <summary>
        /// Orders of the given lines (tabela 2) or tasks (tabela 3).
        /// </summary>
        public int[] PorudzbineStavki(int tabela, int[] ids)
        {
            // Lines and tasks carry hpid, so their order is found through porudzbine_hederi. GROUP
            // BY returns each pid once, and an empty ids array matches no row.
            string sql = string.Format("SELECT h.pid FROM {0} x JOIN porudzbine_hederi h ON h.hpid = x.hpid WHERE x.{1} = ANY(@ids) GROUP BY h.pid", tabele[tabela, 0], tabele[tabela, 1]);
            return citaj(sql, r => r.GetInt32(0), niz("ids", ids)).ToArray();
        }

        /// <summary>
        /// Orders with their totals; all orders when pIDs is null.
        /// </summary>
        public List<PorudzbineZadaciAgregat> Porudzbine(int[] pIDs)
        {
            // The left joins keep orders without stations or tasks: their counts and mass come out
            // 0, and min(status) stays NULL, which is read back as a null minStatus. Stations are
            // counted distinct because each header repeats once per task row.
            return citaj("SELECT p.pid, p.broj, p.datum, count(DISTINCT h.hpid)::int, count(z.zpaid)::int, coalesce(sum(z.neto_masa), 0), min(z.status) " +
                "FROM porudzbine p LEFT JOIN porudzbine_hederi h ON h.pid = p.pid LEFT JOIN porudzbine_zadaci z ON z.hpid = h.hpid " +
                "WHERE @pids IS NULL OR p.pid = ANY(@pids) GROUP BY p.pid ORDER BY p.pid",
                r => new PorudzbineZadaciAgregat { pID = r.GetInt32(0), Broj = r.GetString(1), Datum = r.GetDateTime(2), Stanice = r.GetInt32(3), Pikova = r.GetInt32(4), NetoMasa = r.GetDecimal(5), minStatus = r.IsDBNull(6) ? (byte?)null : (byte)r.GetInt16(6) },
                niz("pids", pIDs));
        }

        /// <summary>
        /// Stations of the given orders (all when null) with their tasks' totals and lowest status
        /// (0 without tasks).
        /// </summary>
        public List<ZadaciStanice> Stanice(int[] pIDs)
        {
            // The inner join drops headers with no order row. A station without tasks gets lowest
            // status 0. min(slot) reports one slot per station, or null when none of its tasks has
            // one.
            return citaj("SELECT h.hpid, h.pid, p.broj, h.stanica, count(DISTINCT z.artikal)::int, count(z.zpaid)::int, coalesce(sum(z.neto_masa), 0), coalesce(min(z.status), 0::smallint), min(z.slot) " +
                "FROM porudzbine_hederi h JOIN porudzbine p ON p.pid = h.pid LEFT JOIN porudzbine_zadaci z ON z.hpid = h.hpid " +
                "WHERE @pids IS NULL OR h.pid = ANY(@pids) GROUP BY h.hpid, p.broj ORDER BY h.stanica",
                r => new ZadaciStanice { hpID = r.GetInt32(0), pID = r.GetInt32(1), Broj = r.GetString(2), Stanica = r.GetString(3), Artikala = r.GetInt32(4), Pikova = r.GetInt32(5), NetoMasa = r.GetDecimal(6), Status = (byte)r.GetInt16(7), Slot = r.IsDBNull(8) ? null : r.GetString(8) },
                niz("pids", pIDs));
        }

        /// <summary>
        /// Writes the slot and status Raspodeljen to the waiting tasks of each station, in one statement.
        /// </summary>
        public void Aktiviraj(int[] hpIDs, string[] slots)
        {
            // unnest pairs hpids and slots by position, so both arrays must list the stations in
            // the same order. Only tasks still at Porucen change, so tasks distributed elsewhere
            // keep their slot.
            using (NpgsqlCommand cmd = new NpgsqlCommand("UPDATE porudzbine_zadaci z SET slot = u.slot, status = @raspodeljen FROM unnest(@hpids, @slots) AS u(hpid, slot) WHERE z.hpid = u.hpid AND z.status = @porucen", Connection))
            {
                cmd.Parameters.Add(niz("hpids", hpIDs));
                // niz builds integer arrays only, so the slot keys need their own varchar array
                // parameter.
                cmd.Parameters.Add(new NpgsqlParameter("slots", NpgsqlDbType.Array | NpgsqlDbType.Varchar) { Value = slots });
                cmd.Parameters.AddWithValue("raspodeljen", (short)StatusZadatka.Raspodeljen);
                cmd.Parameters.AddWithValue("porucen", (short)StatusZadatka.Porucen);
                cmd.ExecuteNonQuery();
            }
        }

        public List<MSW_VW_ZadaciKomplet> Komplet(bool samoRucno)
        {
            // With samoRucno false the condition holds for every row; with true, only manual rows
            // pass.
            return citaj("SELECT zpaid, broj, stanica, artikal, kolicina, neto_masa, slot, status, rucni FROM msw_vw_zadacikomplet WHERE NOT @samoRucno OR rucni ORDER BY broj, stanica, artikal",
                r => new MSW_VW_ZadaciKomplet { ZpaID = r.GetInt32(0), Broj = r.GetString(1), Stanica = r.GetString(2), Artikal = r.GetString(3), Kolicina = r.GetDecimal(4), NetoMasa = r.GetDecimal(5), Slot = r.IsDBNull(6) ? null : r.GetString(6), Status = (byte)r.GetInt16(7), Rucni = r.GetBoolean(8) },
                new NpgsqlParameter("samoRucno", samoRucno));
        }

        public void Dispose()
        {
            // Works before first use and when called twice. Clearing the field lets Connection
            // open a fresh connection later.
            connection?.Dispose();
            connection = null;
        }

        private static NpgsqlParameter niz(string name, int[] value)
        {
            // The cast to object lets a null array fall back to DBNull.Value.
            return new NpgsqlParameter(name, NpgsqlDbType.Array | NpgsqlDbType.Integer) { Value = (object)value ?? DBNull.Value };
        }

        private List<T> citaj<T>(string sql, Func<NpgsqlDataReader, T> red, NpgsqlParameter parameter)
        {
            List<T> result = new List<T>();
            using (NpgsqlCommand cmd = new NpgsqlCommand(sql, Connection))
            {
                cmd.Parameters.Add(parameter);
                using (NpgsqlDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read()) result.Add(red(r));
                }
            }
            return result;
        }
    }
}
