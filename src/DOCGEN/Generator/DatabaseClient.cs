using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;

namespace DOCGEN.Generator
{
    /// <summary>
    /// Access to the document database (PostgreSQL). Get_Tabledata fills dsdaten; the
    /// parameters added with add_parameter go with every call until clear_parameter.
    /// </summary>
    public class DatabaseClient
    {
        public DataSet dsdaten = new DataSet();
        private readonly string connectionstring;
        private readonly List<NpgsqlParameter> parameter = new List<NpgsqlParameter>();

        static DatabaseClient()
        {
            // Lets CommandType.StoredProcedure call a function (SELECT * FROM name(...)).
            AppContext.SetSwitch("Npgsql.EnableStoredProcedureCompatMode", true);
        }

        public DatabaseClient(string connectionstring)
        {
            this.connectionstring = connectionstring;
        }

        public void clear_parameter()
        {
            parameter.Clear();
        }

        public void add_parameter(string name, object value)
        {
            parameter.Add(new NpgsqlParameter(name, value ?? DBNull.Value));
        }

        /// <summary>
        /// Runs sql, or with StoredProc the stored procedure of that name, and puts the result
        /// into dsdaten.Tables[0].
        /// </summary>
        public void Get_Tabledata(string sql, bool StoredProc = false, bool ohne_Resultat = false)
        {
            using var connection = new NpgsqlConnection(connectionstring);
            using var command = new NpgsqlCommand(sql, connection);
            command.CommandType = StoredProc ? CommandType.StoredProcedure : CommandType.Text;
            foreach (NpgsqlParameter p in parameter)
                command.Parameters.Add(p.Clone());
            connection.Open();
            if (ohne_Resultat)
            {
                command.ExecuteNonQuery();
                return;
            }
            dsdaten = new DataSet();
            new NpgsqlDataAdapter(command).Fill(dsdaten);
        }

        /// <summary>The template type's field values: feldname, wert.</summary>
        public DataTable Get_DokumentWertList(string dokumentid, int dokumenttypnr, int aktiv)
        {
            clear_parameter();
            add_parameter("@dokumenttypnr", dokumenttypnr);
            add_parameter("@aktiv", aktiv);
            Get_Tabledata("select feldname, wert from dokumentwert where dokumenttypnr=@dokumenttypnr and aktiv=@aktiv");
            return dsdaten.Tables[0];
        }

        /// <summary>The staff number of a TG number, 0 where there is none.</summary>
        public int Get_Mitarbeiternr(string tgnr)
        {
            clear_parameter();
            add_parameter("@tgnummer", tgnr);
            Get_Tabledata("select mitarbeiternr from mitarbeiter where tgnummer=@tgnummer");
            return dsdaten.Tables[0].Rows.Count == 0 ? 0 : Convert.ToInt32(dsdaten.Tables[0].Rows[0][0]);
        }

        /// <summary>The team number of a staff number, 0 where there is none.</summary>
        public int Get_Teamnr(string mitarbeiternr)
        {
            clear_parameter();
            add_parameter("@mitarbeiternr", Convert.ToInt32(mitarbeiternr));
            Get_Tabledata("select teamnr from mitarbeiter where mitarbeiternr=@mitarbeiternr");
            return dsdaten.Tables[0].Rows.Count == 0 ? 0 : Convert.ToInt32(dsdaten.Tables[0].Rows[0][0]);
        }

        /// <summary>Inserts the document record and returns the ID the database gives it.</summary>
        public string Create_EDOKA_Doc(clsDocData clsdata)
        {
            clear_parameter();
            add_parameter("@partnernr", Convert.ToInt64(clsdata.PartnerNr));
            add_parameter("@dokumenttypnr", Convert.ToInt32(clsdata.DokumenttypNr));
            add_parameter("@ersteller", Convert.ToInt32(clsdata.Ersteller));
            add_parameter("@verantwortlich", Convert.ToInt32(clsdata.Verantwortlich));
            add_parameter("@zustaendig", Convert.ToInt32(clsdata.Zustaendig));
            add_parameter("@team", Convert.ToInt32(clsdata.Team));
            add_parameter("@unterschrift_links", Convert.ToInt32(clsdata.Unterschrift_Links));
            add_parameter("@unterschrift_rechts", Convert.ToInt32(clsdata.Unterschrift_Rechts));
            add_parameter("@status", Convert.ToInt32(clsdata.Status));
            add_parameter("@dokumentdatum", clsdata.DokumentDatum);
            add_parameter("@termin", clsdata.Termin);
            add_parameter("@bezeichnung", clsdata.Bezeichnung);
            add_parameter("@approval1", clsdata.approval1);
            add_parameter("@approval2", clsdata.approval2);
            add_parameter("@approved", clsdata.approved);
            Get_Tabledata("insert into dokument (partnernr, dokumenttypnr, ersteller, verantwortlich, zustaendig, team, " +
                "unterschrift_links, unterschrift_rechts, status, dokumentdatum, termin, bezeichnung, approval1, approval2, approved) " +
                "values (@partnernr, @dokumenttypnr, @ersteller, @verantwortlich, @zustaendig, @team, @unterschrift_links, " +
                "@unterschrift_rechts, @status, @dokumentdatum, @termin, @bezeichnung, @approval1, @approval2, @approved) returning dokumentid");
            return dsdaten.Tables[0].Rows[0][0].ToString();
        }

        /// <summary>Stores the generated file (Base64) with its record.</summary>
        public void Save_To_DB(string dokumentid, string dateiname, string dokument)
        {
            clear_parameter();
            add_parameter("@dokumentid", dokumentid);
            add_parameter("@dokument", Convert.FromBase64String(dokument));
            Get_Tabledata("update dokument set dokument=@dokument where dokumentid=@dokumentid", false, true);
        }
    }
}
