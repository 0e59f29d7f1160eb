using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using AppServer;
using Xunit;

namespace KNmPaptuBD.Tests
{
    /// <summary>
    /// Drives KNmPaptu as the COM host does, against the stand-in application server opened in
    /// this process on a free loopback port.
    /// </summary>
    public class KNmPaptuTests : IDisposable
    {
        /// <summary>
        /// This field initializer picks the port before the constructor opens the host on it. xUnit
        /// creates a new instance for each test, so each test gets its own port and host.
        /// </summary>
        readonly int port = FreePort();
        ServiceHost server;

        public KNmPaptuTests()
        {
            server = AppServerService.Open(port);
        }

        public void Dispose()
        {
            // The reconnection test replaces the host, so this aborts whichever host the field
            // holds last.
            server.Abort();
        }

        static int FreePort()
        {
            // Port 0 lets the system choose any free port. The listener stops at once so the host
            // can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        KNmPaptu Connect()
        {
            var app = new KNmPaptu();
            app.Set_Appserver("localhost", port.ToString());
            return app;
        }

        KNmPaptu LoggedIn()
        {
            var app = Connect();
            app.ProgramLogin(new object[] { "ana", "secret" }, out object dataOut, out string error);
            return app;
        }

        /// <summary>Writes to a provider of this test's own, since the server keeps records for the process.</summary>
        string Write(KNmPaptu app, string records)
        {
            // The server keeps its records in a static dictionary for the whole process, so the
            // port in the name keeps each test's records apart.
            string provider = "people" + port;
            object owner = null;
            // The server returns null here, and the test expects KNmPaptu to hand it back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, app.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes(records), 0, out int errors, ref owner));
            Assert.Equal(0, errors);
            return provider;
        }

        static string Read(KNmPaptu app, string provider, ref object text, out int count)
        {
            object owner = null;
            // A Count of 0 sets no limit on the server. The text passed by ref is the search text
            // that each returned record must contain.
            return Encoding.UTF8.GetString((byte[])app.AS_GetRecords(provider, 0, out count, 0, null, ref text, ref owner));
        }

        [Fact]
        public void ProgramLogin_GivesTheUserForAGoodPasswordAndTheServerTextForAnEmptyOne()
        {
            var app = Connect();
            Assert.Equal(0, app.ProgramLogin(new object[] { "ana", "secret" }, out object dataOut, out string error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal(1, app.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("User and password are required", error);
        }

        [Fact]
        public void Records_AreWrittenAndReadBackByTheirText()
        {
            var app = LoggedIn();
            string provider = Write(app, "ana;1\nbeto;2");
            object text = DBNull.Value;
            // DBNull as the search text is expected to select both records, as an empty text
            // would.
            Assert.Equal("ana;1\nbeto;2", Read(app, provider, ref text, out int count));
            Assert.Equal(2, count);
            text = "beto";
            Assert.Equal("beto;2", Read(app, provider, ref text, out count));
            // The ref text is expected to come back as an empty string.
            Assert.Equal("", text);
            // The server's fault text for an unknown provider is expected to reach the caller
            // inside a COMException.
            var fault = Assert.Throws<COMException>(() => Read(app, "none" + port, ref text, out count));
            Assert.Contains("none" + port + " has no records", fault.Message);
        }

        [Fact]
        public void ProviderCalls_AnswerFromTheProvidersRecords()
        {
            var app = LoggedIn();
            string provider = Write(app, "Bogota\nCali");
            object owner = null, prms = 5;
            Assert.Contains(provider, ((string)app.AS_GetProviderNames()).Split(','));
            // This counts the records that contain the empty string, which is both of them.
            Assert.Equal(2, app.AS_GetParams(provider, ref owner));
            // Of the two records, only "Cali" contains "Cal".
            Assert.Equal("Cali", Encoding.UTF8.GetString((byte[])app.AS_RowRequest(provider, "Cal", 0, ref owner)));
            Assert.Equal("", app.AS_DataRequest(provider, DBNull.Value));
            app.AS_Execute(provider, "refresh", ref prms, ref owner);
            // The server stores the command text in OwnerData, which comes back through the ref
            // argument.
            Assert.Equal("refresh", owner);
        }

        [Fact]
        public void ServiceCalls_HandBackWhatTheServerAnswers()
        {
            var app = LoggedIn();
            Assert.Equal(1, app.Generic(DBNull.Value, out object generic));
            // DBNull is expected to reach the server as a one-element array holding an empty
            // string. The server echoes that array back and returns its length, 1.
            Assert.Equal(new object[] { "" }, generic);
            Assert.Equal(0, app.EjecutarSQL(new object[] { "select 1" }, out object rows, out string error));
            Assert.Equal(new object[] { "select 1" }, rows);
            Assert.Equal(1, app.EjecutarSQL(new object[] { "" }, out rows, out error));
            Assert.Equal("No SQL statement was given", error);
            // Server and test read the same machine's clock, so a minute either way is ample.
            Assert.InRange(app.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            app.BuscarPathProgramaArreglo(new object[] { "KNm" }, "", "A", "ana", out object path);
            Assert.Equal(new object[] { "KNm" }, path);
            Assert.Equal(2, app.GenerarRMT(new object[] { "a", "b" }));
            app.ActualizarSalidas("KNm");
            app.AsignaEmpresa(new object[] { "01" });
        }

        [Fact]
        public void LostConnection_LogsInAgainOnlyWhereTheCodeRetries()
        {
            var app = LoggedIn();
            var other = LoggedIn();
            var writer = LoggedIn();
            var runner = LoggedIn();
            string provider = Write(app, "ana;1");
            // Aborting and reopening on the same port drops every session, so no client is logged
            // in any more. The static records survive in this process.
            server.Abort();
            server = AppServerService.Open(port);
            object text = DBNull.Value;
            // The read is expected to succeed, meaning KNmPaptu logs in again and sends it once
            // more.
            Assert.Equal("ana;1", Read(app, provider, ref text, out int count));
            // A timeout leaves unknown whether the server applied the call, so writes are not sent again.
            var unsent = Assert.Throws<COMException>(() => Write(writer, "beto;2"));
            Assert.Contains("El tiempo de inactividad ha sido superado", unsent.Message);
            unsent = Assert.Throws<COMException>(() => runner.EjecutarSQL(new object[] { "delete" }, out object rows, out string sqlError));
            Assert.Contains("El tiempo de inactividad ha sido superado", unsent.Message);
            // With no host left, even a call of a kind that would be retried fails.
            server.Abort();
            var lost = Assert.Throws<COMException>(() => other.Generic(DBNull.Value, out object generic));
            Assert.Contains("El tiempo de inactividad ha sido superado", lost.Message);
            // A login with no server is expected to return 0 yet carry error text, which is why
            // Example.cs checks both the result and the error.
            Assert.Equal(0, app.ProgramLogin(new object[] { "ana", "secret" }, out object dataOut, out string error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Calls_FailBeforeSetAppserverAndAfterDispose()
        {
            // A call is expected to fail with a COMException both before Set_Appserver and after
            // Dispose.
            Assert.Throws<COMException>(() => new KNmPaptu().BuscarFechaServidor());
            var app = LoggedIn();
            app.Dispose();
            Assert.Throws<COMException>(() => app.BuscarFechaServidor());
        }
    }
}
