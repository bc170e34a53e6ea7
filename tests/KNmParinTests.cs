using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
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
        /// <summary>
        /// Kept so CaerSesion can reopen the host on the same port and so a test can call
        /// Set_Appserver again.
        /// </summary>
        private readonly int puerto;
        /// <summary>
        /// Not readonly because CaerSesion replaces it with a new host.
        /// </summary>
        private ServiceHost host;
        private readonly KNmParin parin = new KNmParin();

        public KNmParinTests()
        {
            // Port 0 makes the operating system choose a free port; stopping the listener releases
            // it so the host can bind it.
            var oyente = new TcpListener(IPAddress.Loopback, 0);
            oyente.Start();
            puerto = ((IPEndPoint)oyente.LocalEndpoint).Port;
            oyente.Stop();
            host = Servidor.Abrir(puerto);
            parin.Set_Appserver("127.0.0.1", puerto.ToString());
        }

        public void Dispose()
        {
            // Closes whichever host is current, including one opened by CaerSesion; the client
            // itself is disposed only where a test does so.
            host.Close();
        }

        private void Entrar(string usuario)
        {
            object salida;
            string error;
            parin.ProgramLogin(new object[] { usuario }, out salida, out error);
        }

        /// <summary>
        /// Closing the host and opening a new one on the same port drops the client's session.
        /// </summary>
        private void CaerSesion()
        {
            // A new session reaches a new Servidor instance whose user is null and whose provider
            // list is empty.
            host.Close();
            host = Servidor.Abrir(puerto);
        }

        /// <summary>
        /// What the in-process stand-in wrote to the console while the action ran.
        /// </summary>
        private static string Consola(Action accion)
        {
            // Restored in finally, so a failing assertion inside the action does not leave the
            // console redirected for later tests.
            var anterior = Console.Out;
            var texto = new StringWriter();
            Console.SetOut(texto);
            try
            {
                accion();
            }
            finally
            {
                Console.SetOut(anterior);
            }
            return texto.ToString();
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
        [Fact]
        public void AS_GetRecords_DevuelveRegistrosYVaciaParams()
        {
            Entrar("ana");
            int recs;
            object parametros = new object[] { "a", 2 };
            object owner = "o";
            object registros = parin.AS_GetRecords("clientes", -1, out recs, 0, "select", ref parametros, ref owner);
            Assert.Equal(new object[] { "a", 2 }, registros);
            Assert.Equal(2, recs);
            Assert.Equal("", parametros);
        }

        [Fact]
        public void EntradaSeFormaAntesDeViajar()
        {
            Entrar("ana");
            int recs;
            object owner = null;
            object parametros = DBNull.Value;
            string linea = Consola(() => Assert.Equal(new object[] { "" },
                parin.AS_GetRecords("p", 1, out recs, 0, null, ref parametros, ref owner)));
            Assert.Contains("AS_GetRecords p 1 0  []", linea);
            parametros = 7;
            // A plain 7 is expected to be wrapped as { 7 } before it is sent.
            Assert.Equal(new object[] { 7 }, parin.AS_GetRecords("p", 1, out recs, 0, "", ref parametros, ref owner));
            Assert.Equal(new object[] { "" }, parin.AS_DataRequest("p", DBNull.Value));
            object salida;
            Assert.Equal(1, parin.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
        }

        [Fact]
        public void AS_ApplyUpdates_NuloVuelveComoDBNull()
        {
            Entrar("ana");
            int errores = -1;
            object owner = "o";
            Assert.Equal(DBNull.Value, parin.AS_ApplyUpdates("p", new object[] { 1 }, 0, out errores, ref owner));
            Assert.Equal(0, errores);
        }

        [Fact]
        public void PeticionesAlProveedor()
        {
            Entrar("ana");
            object owner = "o";
            Assert.Equal(new object[] { "p1", "o" }, parin.AS_GetParams("p1", ref owner));
            Assert.Equal("fila", parin.AS_RowRequest("p2", "fila", 1, ref owner));
            Assert.Equal(new object[] { 1, 2 }, parin.AS_DataRequest("p3", new object[] { 1, 2 }));
            // Registrar adds each non-null provider name once, in call order, so the three calls
            // give "p1,p2,p3".
            Assert.Equal("p1,p2,p3", parin.AS_GetProviderNames());
        }

        [Fact]
        public void AS_Execute_LlegaAlServidor()
        {
            Entrar("ana");
            object parametros = "x";
            object owner = "o";
            // Texto prints strings as they are, so the line shows each argument separated by
            // single spaces.
            Assert.Contains("AS_Execute p cmd x o", Consola(() => parin.AS_Execute("p", "cmd", ref parametros, ref owner)));
        }

        [Fact]
        public void Generic_DevuelveSalida()
        {
            Entrar("ana");
            object salida;
            Assert.Equal(2, parin.Generic(new object[] { "a", "b" }, out salida));
            Assert.Equal(new object[] { "a", "b" }, salida);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveRelojDelServidor()
        {
            Entrar("ana");
            Assert.InRange(parin.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            Entrar("ana");
            Assert.Contains("ActualizarSalidas PRG01", Consola(() => parin.ActualizarSalidas("PRG01")));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveRutas()
        {
            Entrar("ana");
            object salida;
            parin.BuscarPathProgramaArreglo(new object[] { "PRG01" }, "", "A", "ana", out salida);
            Assert.Equal(new object[] { "PRG01" }, salida);
        }

        [Fact]
        public void GenerarRMT_DevuelveResultado()
        {
            Entrar("ana");
            Assert.Equal(3, parin.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaEmpresa_LlegaAlServidor()
        {
            Entrar("ana");
            // Texto writes an object[] argument in brackets.
            Assert.Contains("AsignaEmpresa [E01]", Consola(() => parin.AsignaEmpresa(new object[] { "E01" })));
        }

        [Fact]
        public void EjecutarSQL_DevuelveSalida()
        {
            Entrar("ana");
            object salida;
            string error;
            Assert.Equal(0, parin.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            Assert.Equal(new object[] { "select 1" }, salida);
            Assert.Equal("", error);
        }

        [Fact]
        public void SesionCaida_ReconectaReentraYReintenta()
        {
            Entrar("ana");
            // The next call is expected to succeed, meaning the client reconnects, logs in again
            // as "ana" and repeats the call.
            CaerSesion();
            object salida;
            string error;
            Assert.Equal(0, parin.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            CaerSesion();
            int recs;
            object parametros = new object[] { "a" };
            object owner = null;
            Assert.Equal(new object[] { "a" }, parin.AS_GetRecords("p", 1, out recs, 0, "", ref parametros, ref owner));
            // This fails on the current session but becomes the last login the client holds. After
            // the next drop, replaying it gets "Usuario vacio", which is expected as a
            // COMException.
            Entrar("");
            CaerSesion();
            Assert.Contains("Usuario vacio", Assert.Throws<COMException>(
                () => parin.EjecutarSQL(new object[] { "select 1" }, out salida, out error)).Message);
        }

        [Fact]
        public void SesionCaida_SinReintento()
        {
            Entrar("ana");
            CaerSesion();
            object salida;
            string error;
            // After the drop, a direct ProgramLogin is expected to report the failure through its
            // out values: it returns 0, salida is 0 and error is not empty, with no exception.
            Assert.Equal(0, parin.ProgramLogin(new object[] { "ana" }, out salida, out error));
            Assert.Equal(0, salida);
            Assert.NotEmpty(error);
            // Points the client at the same host again so that the login below works.
            parin.Set_Appserver("127.0.0.1", puerto.ToString());
            Entrar("ana");
            CaerSesion();
            // Here the test expects no reconnect: the dropped session surfaces as a COMException
            // whose message mentions "inactividad".
            Assert.Contains("inactividad", Assert.Throws<COMException>(
                () => parin.Generic(new object[] { "a" }, out salida)).Message);
            parin.Dispose();
        }

        [Fact]
        public void FallaDelServicioLlegaComoCOMException()
        {
            object salida;
            int recs;
            object parametros = "";
            object owner = null;
            // Without a login, Registrar throws a FaultException, and each call is expected to
            // turn it into a COMException that keeps the message.
            Assert.Contains("Sesion sin iniciar", Assert.Throws<COMException>(
                () => parin.AS_GetRecords("p", 1, out recs, 0, "", ref parametros, ref owner)).Message);
            Assert.Contains("Sesion sin iniciar", Assert.Throws<COMException>(
                () => parin.Generic(DBNull.Value, out salida)).Message);
            Assert.Contains("Sesion sin iniciar", Assert.Throws<COMException>(
                () => parin.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Entrar("ana");
            parin.Dispose();
            object salida;
            // After Dispose, any call is expected to fail as a COMException rather than reopen the
            // channel.
            Assert.Throws<COMException>(() => parin.Generic(DBNull.Value, out salida));
        }
    }
}
