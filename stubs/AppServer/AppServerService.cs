// Stand-in for the application server's service: each answer is computed from what the caller sends and
// from one in-memory SQLite database that all sessions share. Records travel as text: fields joined
// by '|', records by '\n'.
namespace AppServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using Mono.Data.Sqlite;
    using KBiPuremBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKBiPuremWCF
    {
        static readonly SqliteConnection db = Open();

        string user;
        string company;

        static SqliteConnection Open()
        {
            var connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Runs sql with values bound to its '?' in order; returns its records, and in changed the
        /// records that a statement without records changed (-1 for a query).
        /// </summary>
        static List<object[]> Run(string sql, IEnumerable<object> values, out int changed)
        {
            lock (db)
            {
                using (var command = new SqliteCommand(sql, db))
                {
                    foreach (var value in values ?? new object[0])
                        command.Parameters.Add(new SqliteParameter { Value = value });
                    using (var reader = command.ExecuteReader())
                    {
                        var records = new List<object[]>();
                        while (reader.Read())
                        {
                            var record = new object[reader.FieldCount];
                            reader.GetValues(record);
                            records.Add(record);
                        }
                        changed = reader.FieldCount == 0 ? reader.RecordsAffected : -1;
                        return records;
                    }
                }
            }
        }

        List<object[]> Query(string sql, IEnumerable<object> values)
        {
            CheckSession();
            try
            {
                int changed;
                return Run(sql, values, out changed);
            }
            catch (SqliteException ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        static string Line(object[] record)
        {
            return string.Join("|", record);
        }

        static string Text(IEnumerable<object[]> records)
        {
            return string.Join("\n", records.Select(Line));
        }

        void CheckSession()
        {
            if (string.IsNullOrEmpty(user))
                throw new FaultException("Sesión no iniciada");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            var name = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (name == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario requerido";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Query(CommandText, Params as object[] ?? (Params == null ? null : new[] { Params }));
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var records = Query(CommandText == "" ? "SELECT * FROM " + ProviderName : CommandText, Params);
            if (Count != -1)
                records = records.Take(Count).ToList();
            RecsOut = records.Count;
            return Text(records);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckSession();
            var errors = new List<string>();
            foreach (var line in Convert.ToString(Delta).Split('\n'))
            {
                var fields = line.Split('|');
                try
                {
                    int changed;
                    Run("INSERT INTO " + ProviderName + " VALUES (" + string.Join(", ", fields.Select(f => "?")) + ")", fields, out changed);
                }
                catch (SqliteException ex)
                {
                    errors.Add(ex.Message);
                }
            }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : string.Join("\n", errors);
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", Query("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name", null).Select(r => r[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return string.Join(",", Query("PRAGMA table_info(" + ProviderName + ")", null).Select(r => r[1]));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Text(Query("SELECT * FROM " + ProviderName + " WHERE rowid = ?", new[] { Row }));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Query(Convert.ToString(Data[0]), Data.Skip(1)).Select(r => r[0]).FirstOrDefault();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckSession();
            try
            {
                int changed;
                var records = Run(Convert.ToString(pDataIN[0]), pDataIN.Skip(1), out changed);
                pDataOUT = changed == -1 ? records.Select(r => (object)Line(r)).ToArray() : new object[] { changed };
                pStError = "";
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckSession();
            company = Convert.ToString(pDataIN[0]);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckSession();
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckSession();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckSession();
            Console.WriteLine(user + " salió de " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckSession();
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckSession();
            Console.WriteLine(string.Join(" ", pDataIN));
            return pDataIN.Length;
        }
    }
}
