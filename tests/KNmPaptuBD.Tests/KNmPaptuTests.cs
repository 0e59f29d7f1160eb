using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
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
        readonly int port = FreePort();
        ServiceHost server;

        public KNmPaptuTests()
        {
            server = AppServerService.Open(port);
        }

        public void Dispose()
        {
            server.Abort();
        }

        static int FreePort()
        {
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

        [Fact]
        public void ProgramLogin_GivesTheUserForAGoodPasswordAndTheServerTextForAnEmptyOne()
        {
            var app = Connect();
            Assert.Equal(0, app.ProgramLogin(new object[] { "ana", "secret" }, out object dataOut, out string error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal(1, app.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("User and password are required", error);
        }
    }
}
