/*
 * Loads every picker, together with his newest pikeri_log row, into ListaRadnika. The connection
 * is opened and disposed within LoadData. Each call clears the list first, so it replaces the
 * earlier results.
 */
using Npgsql;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace SELVAROData.LogStateReports
{
    /// <summary>
    /// A picker with the latest state logged for him; Stanje and Vreme are null without log rows.
    /// </summary>
    public class PikerStanje
    {
        public string Ime { get; set; }
        public string Stanje { get; set; }
        public DateTime? Vreme { get; set; }

        public override string ToString()
        {
            // The time is shown as day.month.year hours:minutes; without a time, only the name is
            // shown.
            return Vreme.HasValue ? string.Format("{0}: {1} ({2:dd.MM.yyyy HH:mm})", Ime, Stanje, Vreme) : Ime;
        }
    }

    public class PikerStanjeManager
    {
        public List<PikerStanje> ListaRadnika { get; } = new List<PikerStanje>();

        public void LoadData()
        {
            ListaRadnika.Clear();
            // The lateral subquery sorts one picker's log rows by vreme descending and keeps the
            // first. The left join keeps pickers with no log rows, whose state and time stay null.
            using (NpgsqlConnection conn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["ValtaTor"].ConnectionString))
            using (NpgsqlCommand cmd = new NpgsqlCommand("SELECT p.ime, l.stanje, l.vreme FROM pikeri p LEFT JOIN LATERAL (SELECT stanje, vreme FROM pikeri_log WHERE piker_id = p.id ORDER BY vreme DESC LIMIT 1) l ON true ORDER BY p.ime", conn))
            {
                conn.Open();
                using (NpgsqlDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        ListaRadnika.Add(new PikerStanje { Ime = r.GetString(0), Stanje = r.IsDBNull(1) ? null : r.GetString(1), Vreme = r.IsDBNull(2) ? (DateTime?)null : r.GetDateTime(2) });
                    }
                }
            }
        }
    }
}
