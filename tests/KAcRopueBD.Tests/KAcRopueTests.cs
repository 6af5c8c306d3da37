using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KAcRopueBD;
using Xunit;


namespace KAcRopueBD.Tests
{
    /// <summary>
    /// Drives KAcRopue as a COM client would, against the stand-in application server hosted in
    /// this process on a free loopback port.
    /// </summary>
    public class KAcRopueTests : IDisposable
    {
        readonly int port;
        ServiceHost host;

        public KAcRopueTests()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            port = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = AppServer.KAcRopueWCF.Open(port);
        }

        public void Dispose()
        {
            host.Close();
        }

        KAcRopue Abrir()
        {
            KAcRopue kacropue = new KAcRopue();
            kacropue.Set_Appserver("localhost", port.ToString());
            return kacropue;
        }

        [Fact]
        public void ProgramLogin_ReturnsTheUserOrTheServersError()
        {
            KAcRopue kacropue = Abrir();
            object datos;
            string error;
            Assert.Equal(0, kacropue.ProgramLogin(new object[] { "ADMIN" }, out datos, out error));
            Assert.Equal(new object[] { "ADMIN" }, datos);
            Assert.Equal(1, kacropue.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.Equal("Usuario no informado", error);
        }
    }
}
