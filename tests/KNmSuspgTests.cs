using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Threading;
using AppServer;
using KNmSuspgBD;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Hosts the stand-in application server on a free localhost port and keeps what it writes.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// Kept as text, the form Set_Appserver takes, and parsed back to int wherever the host is
        /// opened.
        /// </summary>
        public readonly string Port;
        /// <summary>
        /// Holds everything written to Console from the fixture's construction on, including the
        /// server's line for each call and for each closed session.
        /// </summary>
        public readonly StringWriter Log = new StringWriter();
        ServiceHost host;

        public ServerFixture()
        {
            // Binding port 0 lets the system pick a free loopback port. The listener is stopped at
            // once so the service host can bind that same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            // This replaces Console output for the whole process. Synchronized serializes the
            // writes, since the service writes from the threads that handle its calls while tests
            // read the log.
            Console.SetOut(TextWriter.Synchronized(Log));
            host = KactusWcfService.Open(int.Parse(Port));
        }

        /// <summary>Drops every session, as a restart of the application server does.</summary>
        public void Restart()
        {
            host.Close();
            host = KactusWcfService.Open(int.Parse(Port));
        }

        public void Dispose()
        {
            host.Close();
        }
    }

    /// <summary>
    /// IClassFixture makes xUnit build one ServerFixture before the first test of this class and
    /// dispose it after the last.
    /// </summary>
    public class KNmSuspgTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture server;

        public KNmSuspgTests(ServerFixture server)
        {
            this.server = server;
        }

        KNmSuspg LoggedIn(string user)
        {
            KNmSuspg bridge = new KNmSuspg();
            IKNmSuspg suspg = bridge;
            object dataOut;
            string error;
            suspg.Set_Appserver("localhost", server.Port);
            Assert.Equal(0, suspg.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error));
            return bridge;
        }

        [Fact]
        public void ProgramLoginReturnsTheServersAnswer()
        {
            IKNmSuspg suspg = new KNmSuspg();
            object dataOut;
            string error;
            suspg.Set_Appserver("localhost", server.Port);

            // An empty user name makes the server return 1 with an error text. The bridge hands
            // both back to the caller and raises nothing.
            Assert.Equal(1, suspg.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("ProgramLogin: no user was given", error);
            Assert.Equal(0, suspg.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "clave" }, dataOut);

            // Connecting again ends the session of the earlier channel. The new channel is used at
            // once, as a reconnect does: under Mono the server accepts no other connection while a
            // connected channel has sent nothing.
            suspg.Set_Appserver("localhost", server.Port);
            // The second Set_Appserver replaced the channel. The first session's end shows only as
            // the server's "Session of \"ana\" closed" line.
            Assert.Equal(0, suspg.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            // The close line is written on the server's side, not during the call. This polls up
            // to 50 times at 100 ms, about 5 seconds, before asserting.
            for (int i = 0; i < 50 && !server.Log.ToString().Contains("Session of \"ana\" closed"); i++) Thread.Sleep(100);
            Assert.Contains("Session of \"ana\" closed", server.Log.ToString());
        }

        [Fact]
        public void ProviderReadsReachTheServer()
        {
            Midas.IAppServer appServer = LoggedIn("lector");
            object parameters = DBNull.Value, owner = null;
            int recsOut;

            Assert.Null(appServer.AS_GetRecords("vacio", -1, out recsOut, 0, null, ref parameters, ref owner));
            Assert.Equal(0, recsOut);
            Assert.Equal("", parameters);
            // The logged arguments show how the bridge sent them: CommandText null as "", Params
            // DBNull as a one-element array [""], and OwnerData as null.
            Assert.Contains("AS_GetRecords(\"vacio\", -1, 0, \"\", [\"\"], null)", server.Log.ToString());
            Assert.Equal("lector", appServer.AS_GetParams("lector", ref owner));
            Assert.Equal(new byte[] { 7 }, appServer.AS_RowRequest("lector", new byte[] { 7 }, 1, ref owner));
            Assert.Equal("[\"\"]", appServer.AS_DataRequest("lector", DBNull.Value));
            Assert.Equal("[\"a\", 2]", appServer.AS_DataRequest("lector", new object[] { "a", 2 }));
        }

        [Fact]
        public void ProviderWritesAreReadBack()
        {
            Midas.IAppServer appServer = LoggedIn("escritor");
            byte[] delta = Encoding.UTF8.GetBytes("cambios");
            object parameters = "p1", owner = null;
            int errors, recsOut;

            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("clientes", delta, -1, out errors, ref owner));
            Assert.Equal(0, errors);
            Assert.Equal(delta, appServer.AS_GetRecords("clientes", -1, out recsOut, 0, "", ref parameters, ref owner));
            Assert.Equal(1, recsOut);
            // Names arrive as one comma-joined string. Providers stored by other tests may be in
            // it, hence Contains rather than Equal.
            Assert.Contains("clientes", ((string)appServer.AS_GetProviderNames()).Split(','));
            appServer.AS_Execute("clientes", "BORRAR", ref parameters, ref owner);
            // Params is logged as "", although parameters was set to "p1" and then passed by ref
            // through AS_GetRecords before this call.
            Assert.Contains("AS_Execute(\"clientes\", \"BORRAR\", \"\", null)", server.Log.ToString());
        }

        [Fact]
        public void GenericSendsDBNullAsOneEmptyString()
        {
            IKNmSuspg suspg = LoggedIn("generico");
            object dataOut;

            Assert.Equal(1, suspg.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidorGivesTheServersTime()
        {
            IKNmSuspg suspg = new KNmSuspg();
            suspg.Set_Appserver("localhost", server.Port);

            // Server and test share one machine clock. The one-minute window only allows for
            // delay.
            Assert.InRange(suspg.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void CallsWithNoReplyReachTheServer()
        {
            IKNmSuspg suspg = LoggedIn("salidas");

            suspg.ActualizarSalidas("PRG01");
            suspg.AsignaEmpresa(new object[] { "EMP7" });
            Assert.Contains("ActualizarSalidas(\"PRG01\")", server.Log.ToString());
            Assert.Contains("AsignaEmpresa(\"EMP7\")", server.Log.ToString());
        }

        [Fact]
        public void ProgramOperationsGiveBackTheServersResults()
        {
            IKNmSuspg suspg = LoggedIn("programas");
            object dataOut;
            string error;

            suspg.BuscarPathProgramaArreglo(new object[] { "NOM01" }, "p", "A", "programas", out dataOut);
            Assert.Equal(new object[] { "[\"NOM01\"]", "p", "A", "programas" }, dataOut);
            Assert.Equal(3, suspg.GenerarRMT(new object[] { 1, 2, 3 }));
            Assert.Equal(2, suspg.EjecutarSQL(new object[] { "SELECT 1", 5 }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1", 5 }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void RetryingOperationsLogInAgainAfterTheServerRestarts()
        {
            KNmSuspg bridge = LoggedIn("reintento");
            Midas.IAppServer appServer = bridge;
            object parameters = DBNull.Value, owner = null, dataOut;
            int recsOut, errors;
            string error;

            // Each restart drops the session. The next call must reconnect and replay the
            // remembered login before it can succeed.
            server.Restart();
            Assert.Null(appServer.AS_GetRecords("reintento", -1, out recsOut, 0, null, ref parameters, ref owner));
            server.Restart();
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("reintento", new byte[] { 1 }, -1, out errors, ref owner));
            server.Restart();
            // Three restarts, each followed by one call, give one replayed login apiece. With the
            // first login that makes 4 login lines, and splitting the log on that text yields 5
            // pieces, hence the -1.
            Assert.Equal(1, bridge.EjecutarSQL(new object[] { "SELECT 2" }, out dataOut, out error));
            // The first login and one again after each restart.
            Assert.Equal(4, server.Log.ToString().Split(new[] { "ProgramLogin([\"reintento\", \"clave\"])" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void FailuresReachTheCallerAsCOMException()
        {
            IKNmSuspg suspg = new KNmSuspg();
            object dataOut, owner = null;
            string error;

            // With no Set_Appserver yet there is no channel to call, and the failure comes out as
            // COMException.
            Assert.Throws<COMException>(() => suspg.BuscarFechaServidor());
            suspg.Set_Appserver("localhost", server.Port);
            Assert.Equal("Generic: the session has not logged in", Assert.Throws<COMException>(() => suspg.Generic(new object[] { 1 }, out dataOut)).Message);

            // A login that failed is replayed on reconnect, and its failure is raised.
            Assert.Equal(1, suspg.ProgramLogin(new object[] { null }, out dataOut, out error));
            server.Restart();
            // After the restart, EjecutarSQL reconnects and replays the failed login, which again
            // returns 1. Its error text is raised in place of running the call.
            Assert.Equal("ProgramLogin: no user was given", Assert.Throws<COMException>(() => suspg.EjecutarSQL(new object[] { 1 }, out dataOut, out error)).Message);

            KNmSuspg bridge = LoggedIn("caida");
            server.Restart();
            // AS_GetParams does not log in again after a restart. Its message ends with this fixed
            // text.
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", Assert.Throws<COMException>(() => bridge.AS_GetParams("caida", ref owner)).Message);
            bridge.Dispose();
            // After Dispose, every call tried here raises COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => bridge.GenerarRMT(new object[0])).Message);

            // A lost connection during login is not raised: ProgramLogin returns 0 with the error text.
            bridge = LoggedIn("perdida");
            server.Restart();
            // The restart left the old channel dead. ProgramLogin reports the failure through its
            // out arguments rather than reconnecting.
            Assert.Equal(0, bridge.ProgramLogin(new object[] { "perdida" }, out dataOut, out error));
            // On this path dataOut is 0, not the echo of the login data.
            Assert.Equal(0, dataOut);
            Assert.NotEqual("", error);
        }
    }
}
