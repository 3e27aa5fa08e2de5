namespace Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using KBiPuremBD;
    using Xunit;

    /// <summary>
    /// Drives KBiPurem as its COM client does, against the stand-in server started in this process.
    /// </summary>
    public class KBiPuremTests : IDisposable
    {
        readonly int port = FreePort();
        readonly ServiceHost host;
        /// <summary>
        /// OwnerData shared by ref across every IAppServer call in a test; no test checks its
        /// value.
        /// </summary>
        object owner;

        public KBiPuremTests()
        {
            host = AppServer.Program.Start(port);
        }

        public void Dispose()
        {
            // Abort tears the host down at once, without waiting for open sessions to close.
            host.Abort();
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick a free port, which is read and then released so the
        /// host can take it.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        KBiPurem Connect()
        {
            var server = new KBiPurem();
            server.Set_Appserver("localhost", port.ToString());
            return server;
        }

        KBiPurem Login()
        {
            var server = Connect();
            object dataOut;
            string error;
            // Each KBiPurem gets its own session on the per-session service; a refused login fails
            // the test here.
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            return server;
        }

        void Execute(KBiPurem server, string sql, object param)
        {
            // AS_Execute takes Params by ref, so the value is first copied into this local
            // parameter.
            server.AS_Execute("", sql, ref param, ref owner);
        }

        [Fact]
        public void ProgramLogin_ReturnsServerDataOrError_AndCallsNeedLoginAndChannel()
        {
            var server = Connect();
            object dataOut;
            string error;
            Assert.Equal(1, server.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Usuario requerido", error);
            // Without a successful login, the server's 'Sesión no iniciada' fault is expected as a
            // COMException with exactly that message.
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => server.AS_GetProviderNames()).Message);

            Assert.Equal(0, server.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            Assert.Equal("", error);

            // A KBiPurem never given an address must also fail with a COMException rather than
            // another exception type.
            Assert.Throws<COMException>(() => new KBiPurem().AS_GetProviderNames());
        }

        [Fact]
        public void ReadOperations_ReturnWhatTheTableHolds()
        {
            var server = Login();
            Execute(server, "CREATE TABLE leer (id INTEGER, nombre TEXT)", null);
            Execute(server, "INSERT INTO leer VALUES (1, ?)", "uno");
            Execute(server, "INSERT INTO leer VALUES (2, ?)", "dos");
            int recsOut;

            object param = DBNull.Value;
            // A null CommandText is expected to read the whole table in insertion order, and
            // Params to come back as an empty string.
            Assert.Equal("1|uno\n2|dos", server.AS_GetRecords("leer", -1, out recsOut, 0, null, ref param, ref owner));
            Assert.Equal(2, recsOut);
            Assert.Equal("", param);

            param = "%o%";
            // '%o%' matches both rows, so Count 1 is what cuts the result to '1|uno' and RecsOut
            // to 1.
            Assert.Equal("1|uno", server.AS_GetRecords("", 1, out recsOut, 0, "SELECT * FROM leer WHERE nombre LIKE ?", ref param, ref owner));
            Assert.Equal(1, recsOut);
            Assert.Equal("", param);

            Assert.Contains("leer", ((string)server.AS_GetProviderNames()).Split(','));
            // Column names come back comma-joined in declared order.
            Assert.Equal("id,nombre", server.AS_GetParams("leer", ref owner));
            // 2 is the rowid SQLite gave the second insert, so its record reads '2|dos'.
            Assert.Equal("2|dos", server.AS_RowRequest("leer", 2, 0, ref owner));
            // The first element is the SQL and the rest its bound values; only the first column of
            // the first record comes back.
            Assert.Equal("uno", server.AS_DataRequest("", new object[] { "SELECT nombre FROM leer WHERE id = ?", 1 }));
        }

        [Fact]
        public void AS_ApplyUpdates_ReturnsDBNullWhenAllGoIn_ElseTheErrors()
        {
            var server = Login();
            Execute(server, "CREATE TABLE escribir (id INTEGER PRIMARY KEY, nombre TEXT)", null);
            int errorCount;

            // Both lines insert cleanly, and an answer with no errors is expected as DBNull.Value.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("escribir", "1|a\n2|b", -1, out errorCount, ref owner));
            Assert.Equal(0, errorCount);

            // Each line is its own insert: 3 goes in and 1 hits the primary key, so one UNIQUE
            // error is counted.
            Assert.Contains("UNIQUE", (string)server.AS_ApplyUpdates("escribir", "3|c\n1|a", -1, out errorCount, ref owner));
            Assert.Equal(1, errorCount);
        }

        [Fact]
        public void AddedOperations_ReturnTheServersAnswers()
        {
            var server = Login();
            object dataOut;
            string error;
            Execute(server, "CREATE TABLE sql (nombre TEXT)", null);
            Execute(server, "INSERT INTO sql VALUES (?)", "uno");

            // The '?' in the select list binds 'x', so the single row reads 'uno|x'.
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT nombre, ? FROM sql", "x" }, out dataOut, out error));
            Assert.Equal(new object[] { "uno|x" }, (object[])dataOut);
            // Invalid SQL returns 1 with the SQLite message in error instead of throwing.
            Assert.Equal(1, server.EjecutarSQL(new object[] { "SELEC 1" }, out dataOut, out error));
            Assert.Contains("syntax error", error);

            server.AsignaEmpresa(new object[] { "kactus" });
            // Generic returns the count of its inputs and echoes them after the session's user and
            // the company set just above.
            Assert.Equal(1, server.Generic(new object[] { "x" }, out dataOut));
            Assert.Equal(new object[] { "ana", "kactus", "x" }, (object[])dataOut);

            server.BuscarPathProgramaArreglo(new object[] { "nomina", "caja" }, "-p", "adm", "ana", out dataOut);
            // Each program becomes user type, user code and program joined by '/', then a space
            // and the parameters.
            Assert.Equal(new object[] { "adm/ana/nomina -p", "adm/ana/caja -p" }, (object[])dataOut);

            Assert.Equal(2, server.GenerarRMT(new object[] { "rmt", 7 }));
            // The server clock is only checked to lie within a minute of the local one.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            server.ActualizarSalidas("nomina");
        }

        [Fact]
        public void ServerFault_ReachesCallerAsCOMExceptionWithItsText()
        {
            var server = Login();
            object param = DBNull.Value;
            int recsOut;
            // A missing table fails inside SQLite on the server; the test expects that text inside
            // the COMException.
            var ex = Assert.Throws<COMException>(() => server.AS_GetRecords("no_existe", -1, out recsOut, 0, "", ref param, ref owner));
            Assert.Contains("no such table: no_existe", ex.Message);
        }

        [Fact]
        public void DroppedChannel_IsRebuiltAndLoggedInAgain_WhereTheCodeRetries()
        {
            KBiPurem records = Login(), sql = Login(), names = Login();
            // Aborting the host drops all three sessions; the new host on the same port holds
            // none, so each client must log in again.
            host.Abort();
            using (var again = AppServer.Program.Start(port))
            {
                object param = "", dataOut;
                string error;
                int recsOut;
                // AS_GetRecords and EjecutarSQL are expected to rebuild the channel, log in again
                // and return normally; 'SELECT 1 WHERE 0' yields no rows, hence ''.
                Assert.Equal("", records.AS_GetRecords("", -1, out recsOut, 0, "SELECT 1 WHERE 0", ref param, ref owner));
                Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                // AS_GetProviderNames is expected not to retry and to surface this message
                // instead.
                Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => names.AS_GetProviderNames()).Message);
            }
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            var server = Login();
            server.Dispose();
            // After Dispose, any further call is expected to fail with a COMException.
            Assert.Throws<COMException>(() => server.AS_GetProviderNames());
        }
    }
}
