// The host's part: drives KBiPurem as its desktop COM client would.
namespace Example
{
    using System;
    using System.Runtime.InteropServices;
    using KBiPuremBD;

    static class Program
    {
        /// <summary>
        /// Expects args as server, port and user name; returns 1 when login is refused or any call
        /// raises a COMException, else 0.
        /// </summary>
        static int Main(string[] args)
        {
            var server = new KBiPurem();
            try
            {
                object dataOut, owner = null, param;
                string error;
                server.Set_Appserver(args[0], args[1]);
                // A result of 1 means the login was refused, with the reason in error; the later
                // calls run in the session this opens.
                if (server.ProgramLogin(new object[] { args[2] }, out dataOut, out error) == 1)
                {
                    Console.WriteLine(error);
                    return 1;
                }

                param = null;
                server.AS_Execute("", "CREATE TABLE IF NOT EXISTS visitas (usuario TEXT, nota TEXT)", ref param, ref owner);
                // A single value goes in Params as is, to be bound to the one '?' of the statement
                // below.
                param = args[2];
                server.AS_Execute("", "INSERT INTO visitas VALUES (?, 'AS_Execute')", ref param, ref owner);
                Console.WriteLine("AS_Execute: 1 record");

                int count;
                // Each '\n'-separated line of the delta is one record with fields split by '|', so
                // this sends two rows of user and note; count gets how many failed and errors
                // their messages.
                var errors = server.AS_ApplyUpdates("visitas", args[2] + "|delta 1\n" + args[2] + "|delta 2", -1, out count, ref owner);
                Console.WriteLine("AS_ApplyUpdates ErrorCount: " + count + " " + errors);

                // An empty CommandText reads the whole provider table, and -1 asks for all of its
                // records.
                param = DBNull.Value;
                var records = server.AS_GetRecords("visitas", -1, out count, 0, "", ref param, ref owner);
                Console.WriteLine("AS_GetRecords RecsOut: " + count + "\n" + records);

                // The first element is the SQL and the rest are bound in order; for a query
                // dataOut holds one '|'-joined string per record.
                server.EjecutarSQL(new object[] { "SELECT count(*) FROM visitas WHERE usuario = ?", args[2] }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + string.Join(", ", (object[])dataOut) + error);

                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
                // Dispose is reached only when every call before it succeeded.
                server.Dispose();
                return 0;
            }
            catch (COMException ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
