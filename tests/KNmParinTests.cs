using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KNmParinBD;
using KNmParinWCF;
using Xunit;

namespace KNmParinBD.Tests
{
    /// <summary>
    /// Each test gets its own stand-in server on a free loopback port and a KNmParin joined to it.
    /// </summary>
    public class KNmParinTests : IDisposable
    {
        private readonly int puerto;
        private ServiceHost host;
        private readonly KNmParin parin = new KNmParin();

        public KNmParinTests()
        {
            var oyente = new TcpListener(IPAddress.Loopback, 0);
            oyente.Start();
            puerto = ((IPEndPoint)oyente.LocalEndpoint).Port;
            oyente.Stop();
            host = Servidor.Abrir(puerto);
            parin.Set_Appserver("127.0.0.1", puerto.ToString());
        }

        public void Dispose()
        {
            host.Close();
        }

        [Fact]
        public void ProgramLogin_EntraYRechazaUsuarioVacio()
        {
            object salida;
            string error;
            Assert.Equal(0, parin.ProgramLogin(new object[] { "ana" }, out salida, out error));
            Assert.Equal(new object[] { "ana" }, salida);
            Assert.Equal("", error);
            Assert.Equal(1, parin.ProgramLogin(new object[] { "" }, out salida, out error));
            Assert.Contains("Usuario vacio", error);
        }
    }
}
