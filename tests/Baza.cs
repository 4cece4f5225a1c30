using Npgsql;
using System.Configuration;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ValtaTor.Tests
{
    /// <summary>
    /// The test database: order P1 with stations A (10 kg), B (30 kg) and C (5 kg and a manual
    /// task of 2 kg), order P2 with station D (50 kg); pickers Ana (two states) and Bojan (none).
    /// </summary>
    internal static class Baza
    {
        public static object Sql(string sql, params object[] values)
        {
            using (NpgsqlConnection conn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["ValtaTor"].ConnectionString))
            using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conn))
            {
                conn.Open();
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("p" + i, values[i]);
                return cmd.ExecuteScalar();
            }
        }

        public static void Pripremi()
        {
            Sql("TRUNCATE porudzbine, pikeri RESTART IDENTITY CASCADE");
            Sql("INSERT INTO porudzbine (broj) VALUES (@p0), (@p1)", "P1", "P2");
            Stanica(1, "A", 10m);
            Stanica(1, "B", 30m);
            Stanica(1, "C", 5m);
            Stanica(2, "D", 50m);
            Sql("INSERT INTO porudzbine_zadaci (hpid, artikal, kolicina, neto_masa) VALUES (@p0, @p1, @p2, @p3)", 3, "R", 1m, 2m);
            Sql("INSERT INTO pikeri (ime) VALUES (@p0), (@p1)", "Ana", "Bojan");
            Sql("INSERT INTO pikeri_log (piker_id, stanje, vreme) VALUES (@p0, @p1, @p2), (@p0, @p3, @p4)", 1, "Pauza", new System.DateTime(2026, 12, 1, 8, 0, 0), "Radi", new System.DateTime(2026, 12, 1, 9, 30, 0));
        }

        /// <summary>
        /// A station of an order with one line and its task.
        /// </summary>
        public static void Stanica(int pID, string naziv, decimal masa)
        {
            Sql("WITH h AS (INSERT INTO porudzbine_hederi (pid, stanica) VALUES (@p0, @p1) RETURNING hpid), " +
                "l AS (INSERT INTO porudzbine_linije (hpid, artikal, kolicina, neto_masa) SELECT hpid, @p2, @p3, @p4 FROM h RETURNING *) " +
                "INSERT INTO porudzbine_zadaci (hpid, paid, artikal, kolicina, neto_masa) SELECT hpid, paid, artikal, kolicina, neto_masa FROM l", pID, naziv, "X" + naziv, 1m, masa);
        }
    }
}
