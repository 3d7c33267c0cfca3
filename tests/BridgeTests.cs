/*
 * Each test gets a new KGnLgepx and opens KGnLgepxWCF in-process on a loopback port it finds free.
 * It points the bridge there, and Dispose closes the bridge and then the host. Most tests call
 * ProgramLogin first, because the server faults any other call made without a session.
 * RestartServer reopens the host on the same port, so the bridge's next call meets a channel whose
 * session is gone; that is how the reconnect and timeout cases are reached. Provider rows live in
 * a static dictionary that outlasts restarts and tests, so each test uses its own provider name.
 */
namespace KGnLgepxBD.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using AppServer;
    using Midas;
    using Xunit;

    /// <summary>
    /// Drives KGnLgepx as the COM client does, against the stand-in server started on a free
    /// loopback port for each test.
    /// </summary>
    public class BridgeTests : IDisposable
    {
        readonly int port;
        ServiceHost host;
        readonly KGnLgepx bridge = new KGnLgepx();
        /// <summary>
        /// This is passed as the ref OwnerData argument in every provider call; the server neither
        /// reads it nor assigns it.
        /// </summary>
        object ownerData;

        public BridgeTests()
        {
            // Binding port 0 lets the operating system choose a free port. The listener is stopped
            // right away so that the service host can bind the same number.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KGnLgepxWCF.Open(port);
            bridge.Set_Appserver("localhost:" + port, "KGnLgepxWCF");
        }

        public void Dispose()
        {
            bridge.Dispose();
            host.Close();
        }

        int Login(string user, out object dataOut, out string error)
        {
            return bridge.ProgramLogin(new object[] { user }, out dataOut, out error);
        }

        void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", out dataOut, out error));
        }

        /// <summary>
        /// The host reopens on the same port so that the bridge's address stays valid. The new host
        /// has none of the old sessions, but the provider rows survive because they are static.
        /// </summary>
        void RestartServer()
        {
            host.Close();
            host = KGnLgepxWCF.Open(port);
        }

        /// <summary>
        /// The server runs in this process, so its Console.WriteLine calls land in the redirected
        /// writer. The finally block restores Console even when the call throws.
        /// </summary>
        string Captured(Action call)
        {
            TextWriter console = Console.Out;
            StringWriter captured = new StringWriter();
            Console.SetOut(captured);
            try
            {
                call();
            }
            finally
            {
                Console.SetOut(console);
            }
            return captured.ToString();
        }

        [Fact]
        public void SetAppserverConnectsToTheServer()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
        }

        [Fact]
        public void ProgramLoginReturnsTheServersRefusal()
        {
            object dataOut;
            string error;
            Assert.Equal(1, Login("", out dataOut, out error));
            Assert.Equal("Usuario no indicado", error);
        }

        [Fact]
        public void MidasProviderCallsReachTheProvider()
        {
            Login();
            IAppServer midas = bridge;
            int count;
            // The server returns null when no row is a duplicate, and the assertion expects
            // DBNull.Value from the bridge. The trailing new line gives an empty piece, which the
            // server skips.
            Assert.Equal(DBNull.Value, midas.AS_ApplyUpdates("midas", "1 Ana\n2 Beto\n", -1, out count, ref ownerData));
            // "2 Beto" is already stored, so it comes back as the error text with a count of 1,
            // while "3 Carla" is added, leaving three rows.
            Assert.Equal("2 Beto", midas.AS_ApplyUpdates("midas", "2 Beto\n3 Carla", -1, out count, ref ownerData));
            Assert.Equal(1, count);
            object parameters = new object[] { "x" };
            // The rows that contain "a" are "1 Ana" and "3 Carla", since "2 Beto" has none; Count
            // 1 keeps only the first of them.
            Assert.Equal("1 Ana", midas.AS_GetRecords("midas", 1, out count, 0, "a", ref parameters, ref ownerData));
            Assert.Equal(1, count);
            Assert.Equal("a,b", midas.AS_DataRequest("midas", new object[] { "a", "b" }));
            // This uses Contains and not Equal because the providers of other tests remain in the
            // static dictionary.
            Assert.Contains("midas", ((string)midas.AS_GetProviderNames()).Split(','));
            // AS_GetParams returns the provider's row count: Ana, Beto and Carla.
            Assert.Equal(3, midas.AS_GetParams("midas", ref ownerData));
            Assert.Equal("3 Carla", midas.AS_RowRequest("midas", "3", 0, ref ownerData));
            object removed = null;
            midas.AS_Execute("midas", "Beto", ref removed, ref ownerData);
            // RemoveAll counts the rows that contain "Beto", and the server writes that count into
            // removed.
            Assert.Equal(1, removed);
            Assert.Equal(2, midas.AS_GetParams("midas", ref ownerData));
        }

        [Fact]
        public void GenericReturnsTheServersAnswer()
        {
            Login();
            object dataOut;
            Assert.Equal(2, bridge.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "a", "b" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersDate()
        {
            Login();
            Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            Login();
            // ActualizarSalidas returns nothing, so the test reads the server's console line
            // instead. That line also shows that the session kept the user "ana" from the login.
            Assert.Contains("programa NOM001, usuario ana", Captured(() => bridge.ActualizarSalidas("NOM001")));
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsOnePathPerProgram()
        {
            Login();
            object dataOut;
            bridge.BuscarPathProgramaArreglo(new object[] { "NOM001", "CON002" }, "programas", "A", "ana", out dataOut);
            // Path.Combine is used on both sides so that the separator matches the platform that
            // the server uses.
            Assert.Equal(new object[] { Path.Combine("programas", "NOM001.exe"), Path.Combine("programas", "CON002.exe") }, dataOut);
        }

        [Fact]
        public void GenerarRMTReachesTheServer()
        {
            Login();
            int result = 0;
            // Captured takes an Action, so the return value is assigned inside the lambda; the
            // server returns the array's length, 2.
            Assert.Contains("GenerarRMT: 2026, 12, usuario ana", Captured(() => result = bridge.GenerarRMT(new object[] { "2026", "12" })));
            Assert.Equal(2, result);
        }

        [Fact]
        public void AsignaEmpresaSetsTheSessionsCompany()
        {
            Login();
            bridge.AsignaEmpresa(new object[] { "420" });
            object dataOut;
            string error;
            bridge.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error);
            // The company lasts across calls in one session: EjecutarSQL returns the statement
            // together with the company that AsignaEmpresa stored.
            Assert.Equal(new object[] { "SELECT 1", "420" }, dataOut);
        }

        [Fact]
        public void EjecutarSQLReturnsTheServersAnswer()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(0, bridge.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            // Without AsignaEmpresa the session's company is still its initial "".
            Assert.Equal(new object[] { "SELECT 1", "" }, dataOut);
            Assert.Equal(1, bridge.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login();
            bridge.Dispose();
            COMException e = Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
            Assert.Contains("ObjectDisposedException", e.Message);
        }

        [Fact]
        public void ReconnectReplaysTheLoginAndRetriesOnce()
        {
            Login();
            IAppServer midas = bridge;
            int count;
            midas.AS_ApplyUpdates("reconnect", "1 Ana", -1, out count, ref ownerData);
            RestartServer();
            object parameters = DBNull.Value;
            // The restart loses the session but not the rows. The test expects the bridge to
            // replay the "ana" login and retry once, which reads back the row written before the
            // restart.
            Assert.Equal("1 Ana", midas.AS_GetRecords("reconnect", -1, out count, 0, null, ref parameters, ref ownerData));
        }

        [Fact]
        public void ReconnectRaisesARefusedReplayedLogin()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(1, Login("", out dataOut, out error));
            RestartServer();
            object parameters = "";
            int count;
            // The refused empty login is the last one, and it is what gets replayed. A successful
            // replay would instead give "Proveedor desconocido: nadie", so this message tells the
            // two outcomes apart.
            Assert.Equal("Usuario no indicado", Assert.Throws<COMException>(() => bridge.AS_GetRecords("nadie", -1, out count, 0, "", ref parameters, ref ownerData)).Message);
        }

        [Fact]
        public void CommunicationErrorsWithoutRetry()
        {
            Login();
            RestartServer();
            // BuscarFechaServidor is not retried after a restart. The message has two spaces
            // between the exception type and the text.
            COMException e = Assert.Throws<COMException>(() => bridge.BuscarFechaServidor());
            Assert.Equal("System.TimeoutException  El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);
            // Set_Appserver gives the bridge a channel to the new host before the next case is set
            // up.
            bridge.Set_Appserver("localhost:" + port, "KGnLgepxWCF");
            Login();
            RestartServer();
            object dataOut;
            string error;
            // After a restart, ProgramLogin still returns 0, but the error text it hands back is
            // not empty.
            Assert.Equal(0, Login("ana", out dataOut, out error));
            Assert.NotEqual("", error);
            // A timeout in AS_ApplyUpdates or EjecutarSQL is reported, not retried.
            bridge.Set_Appserver("localhost:" + port, "KGnLgepxWCF");
            Login();
            RestartServer();
            e = Assert.Throws<COMException>(() => bridge.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal("System.TimeoutException  El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);
            bridge.Set_Appserver("localhost:" + port, "KGnLgepxWCF");
            Login();
            RestartServer();
            int count;
            e = Assert.Throws<COMException>(() => bridge.AS_ApplyUpdates("timeout", "1 Ana", -1, out count, ref ownerData));
            // This message has no space between the type and the text, unlike the
            // BuscarFechaServidor and EjecutarSQL messages, which have two.
            Assert.Equal("System.TimeoutExceptionEl tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);
        }

        [Fact]
        public void ServerFaultBecomesCOMExceptionWithItsText()
        {
            // Without a login, the server's session check faults, and its text arrives unchanged
            // as the message.
            Assert.Equal("Debe iniciar sesión antes de usar el servidor de aplicaciones", Assert.Throws<COMException>(() => bridge.BuscarFechaServidor()).Message);
            Login();
            object parameters = "";
            int count;
            Assert.Equal("Proveedor desconocido: nadie", Assert.Throws<COMException>(() => bridge.AS_GetRecords("nadie", -1, out count, 0, "", ref parameters, ref ownerData)).Message);
        }

        [Fact]
        public void NormalisationsBeforeTheCall()
        {
            Login();
            IAppServer midas = bridge;
            int count;
            midas.AS_ApplyUpdates("normal", "1 Ana\n2 Beto", -1, out count, ref ownerData);
            object parameters = DBNull.Value;
            Assert.Equal("1 Ana\n2 Beto", midas.AS_GetRecords("normal", -1, out count, 0, null, ref parameters, ref ownerData));
            // The parameters went in as DBNull.Value and come back as an empty string.
            Assert.Equal("", parameters);
            Assert.Equal("", midas.AS_DataRequest("normal", DBNull.Value));
            object dataOut;
            Assert.Equal(1, bridge.Generic(DBNull.Value, out dataOut));
            // DBNull.Value becomes a one-element array that holds "", so Generic returns a length
            // of 1 and echoes {""}. AS_DataRequest likewise joins that array to "".
            Assert.Equal(new object[] { "" }, dataOut);
        }
    }
}
