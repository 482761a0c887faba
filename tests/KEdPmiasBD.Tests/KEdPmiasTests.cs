using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KEdPmiasBD.Tests
{
    /// <summary>
    /// Drives KEdPmias as a caller would, against the stand-in application server opened in this
    /// process on a free loopback port.
    /// </summary>
    public class KEdPmiasTests : IDisposable
    {
        /// <summary>
        /// Compared with EndsWith, so only the tail of the message has to match.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private const string SinLogin = "The session has not logged in: call ProgramLogin first";
        private int port;
        private ServiceHost host;
        private KEdPmias pmias = new KEdPmias();
        private object datos;
        private string error;
        private object owner = "owner";
        private int cuenta;

        public KEdPmiasTests()
        {
            // Port 0 makes the system choose a free port; the listener is stopped at once so the
            // host can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            port = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = AppServer.AppServer.Abrir(port);
        }

        public void Dispose()
        {
            // Abort drops any open session at once instead of closing it gracefully.
            host.Abort();
        }

        private int Conectar(string clave)
        {
            pmias.Set_Appserver("localhost", port.ToString());
            return pmias.ProgramLogin(new object[] { "ana", clave }, out datos, out error);
        }

        /// <summary>
        /// Stops the server and opens it again on the same port, dropping the open channel.
        /// </summary>
        private void Reiniciar()
        {
            // The host is per-session, so the reopened one starts with no logged-in user and no
            // stored providers; any later call on it fails unless the client logs in again.
            host.Abort();
            host = AppServer.AppServer.Abrir(port);
        }

        /// <summary>
        /// What the server printed while the call ran.
        /// </summary>
        private static string Consola(Action llamada)
        {
            // Console.SetOut is process-wide, and the server runs in-process, so its printed lines
            // land in the StringWriter. The finally block restores the writer even when the
            // captured call throws, as the assertions passed in from later tests do.
            TextWriter salida = Console.Out;
            StringWriter consola = new StringWriter();
            Console.SetOut(consola);
            try
            {
                llamada();
            }
            finally
            {
                Console.SetOut(salida);
            }
            return consola.ToString();
        }

        private object GetRecords(string commandText, ref object parametros)
        {
            // Count -1 and Options 0 are fixed here; the record count lands in the cuenta field.
            return pmias.AS_GetRecords("clientes", -1, out cuenta, 0, commandText, ref parametros, ref owner);
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuarioOElError()
        {
            Assert.Equal(0, Conectar("clave"));
            Assert.Equal(new object[] { "ana" }, datos);
            // The second login, with an empty password, is refused with 1.
            Assert.Equal(1, Conectar(""));
            Assert.Equal("The password is missing", error);
        }

        [Fact]
        public void AS_GetRecords_DevuelveLoQueAS_ApplyUpdatesGuardo()
        {
            Conectar("clave");
            object delta = new object[] { 1, "Ana" };
            Assert.Equal(DBNull.Value, pmias.AS_ApplyUpdates("clientes", delta, 0, out cuenta, ref owner));
            Assert.Equal(0, cuenta);
            object parametros = new object[] { "p" };
            Assert.Equal(delta, GetRecords("select", ref parametros));
            Assert.Equal(1, cuenta);
            Assert.Equal("clientes", pmias.AS_GetProviderNames());
        }

        [Fact]
        public void LasOtrasLlamadasDeProveedor_LlevanYTraenSusValores()
        {
            Conectar("clave");
            Assert.Equal(new object[] { "clientes", "owner" }, pmias.AS_GetParams("clientes", ref owner));
            Assert.Equal(new object[] { 7 }, pmias.AS_RowRequest("clientes", new object[] { 7 }, 2, ref owner));
            Assert.Equal(new object[] { "dato" }, pmias.AS_DataRequest("clientes", new object[] { "dato" }));
            object parametros = new object[] { "p" };
            // The server printed the arguments as received, and Params comes back with the
            // contents it was sent.
            Assert.Contains("AS_Execute { clientes, update, { p }, owner }",
                Consola(() => pmias.AS_Execute("clientes", "update", ref parametros, ref owner)));
            Assert.Equal(new object[] { "p" }, parametros);
        }

        [Fact]
        public void Generic_DevuelveLaCuentaYLosDatos()
        {
            Conectar("clave");
            Assert.Equal(2, pmias.Generic(new object[] { "a", "b" }, out datos));
            Assert.Equal(new object[] { "a", "b" }, datos);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveElRelojDelServidor()
        {
            Conectar("clave");
            // Server and test share one clock; the one-minute window allows for call time.
            Assert.InRange(pmias.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void LasLlamadasDePrograma_LleganAlServidor()
        {
            Conectar("clave");
            string consola = Consola(() =>
            {
                pmias.ActualizarSalidas("PROG01");
                pmias.AsignaEmpresa(new object[] { "EMP01" });
            });
            // These calls return nothing, so only the server's printed line proves they arrived.
            Assert.Contains("ActualizarSalidas { PROG01 }", consola);
            Assert.Contains("AsignaEmpresa { EMP01 }", consola);
            pmias.BuscarPathProgramaArreglo(new object[] { "PROG01" }, "params", "A", "ana", out datos);
            Assert.Equal(new object[] { new object[] { "PROG01" }, "params", "A", "ana" }, datos);
            Assert.Equal(3, pmias.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_DevuelveElResultadoYLosDatos()
        {
            Conectar("clave");
            Assert.Equal(1, pmias.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.Equal(new object[] { "select 1" }, datos);
            Assert.Equal("", error);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Conectar("clave");
            pmias.Dispose();
            // After Dispose, a call fails with COMException instead of reaching the server.
            Assert.Throws<COMException>(() => pmias.Generic(new object[] { 1 }, out datos));
        }

        [Fact]
        public void LasEntradasNulasOEscalaresSeAdaptanAlContrato()
        {
            Conectar("clave");
            // Traced through the printed line: a null CommandText arrives as an empty string, and
            // DBNull.Value for Params arrives as an empty array, printed as "{  }".
            object parametros = DBNull.Value;
            Assert.Contains("AS_GetRecords { clientes, -1, 0, , {  }, owner }",
                Consola(() => GetRecords(null, ref parametros)));
            // In both cases Params comes back as "", not as the value that was sent.
            Assert.Equal("", parametros);
            parametros = 5;
            // A scalar Params of 5 is wrapped into a one-item array before it is sent.
            Assert.Contains("AS_GetRecords { clientes, -1, 0, select, { 5 }, owner }",
                Consola(() => GetRecords("select", ref parametros)));
            Assert.Equal("", parametros);
            // DBNull.Value given as an array input arrives as an array holding one empty string;
            // Generic counts it as 1.
            Assert.Equal(new object[] { "" }, pmias.AS_DataRequest("clientes", DBNull.Value));
            Assert.Equal(1, pmias.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
        }

        [Fact]
        public void UnFalloDelServidor_LlegaComoCOMExceptionConSuTexto()
        {
            pmias.Set_Appserver("localhost", port.ToString());
            Assert.Equal(SinLogin, Assert.Throws<COMException>(
                () => pmias.AS_ApplyUpdates("clientes", new object[] { 1 }, 0, out cuenta, ref owner)).Message);
            Assert.Equal(SinLogin, Assert.Throws<COMException>(() => pmias.Generic(new object[] { 1 }, out datos)).Message);
        }

        [Fact]
        public void UnaLlamadaAntesDeSet_Appserver_NombraNullReferenceException()
        {
            // With no server set, the failure still comes back as a COMException, whose message
            // names NullReferenceException.
            Assert.Contains("NullReferenceException",
                Assert.Throws<COMException>(() => pmias.Generic(new object[] { 1 }, out datos)).Message);
        }

        [Fact]
        public void TrasUnaConexionCaida_LasLlamadasDeRegistrosSeReconectanYReintentan()
        {
            // After the drop, AS_GetRecords reconnects, logs in again and retries. The fresh
            // session has stored nothing, so the result is null and cuenta is 0.
            Conectar("clave");
            Reiniciar();
            object parametros = "";
            Assert.Null(GetRecords("select", ref parametros));
            Assert.Equal(0, cuenta);
        }

        [Fact]
        public void TrasUnaConexionCaida_LasEscriturasSeReconectanSinReenviarse()
        {
            Conectar("clave");
            Reiniciar();
            object delta = new object[] { 1 };
            // The first write after the drop fails with the inactivity message, and the server
            // prints no AS_ApplyUpdates, so the write was not resent. The next call goes through
            // on the restored connection.
            string consola = Consola(() => Assert.EndsWith(Inactividad, Assert.Throws<COMException>(
                () => pmias.AS_ApplyUpdates("clientes", delta, 0, out cuenta, ref owner)).Message));
            Assert.DoesNotContain("AS_ApplyUpdates", consola);
            Assert.Equal(DBNull.Value, pmias.AS_ApplyUpdates("clientes", delta, 0, out cuenta, ref owner));
            Reiniciar();
            // EjecutarSQL follows the same pattern: it is not resent after the drop, and the call
            // after it succeeds.
            consola = Consola(() => Assert.EndsWith(Inactividad, Assert.Throws<COMException>(
                () => pmias.EjecutarSQL(new object[] { "select 1" }, out datos, out error)).Message));
            Assert.DoesNotContain("EjecutarSQL", consola);
            Assert.Equal(1, pmias.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
        }

        [Fact]
        public void TrasUnaConexionCaida_LasDemasLlamadasInformanElError()
        {
            Conectar("clave");
            Reiniciar();
            // Generic neither retries nor resends; it reports the inactivity message.
            Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => pmias.Generic(new object[] { 1 }, out datos)).Message);
            Conectar("clave");
            Reiniciar();
            Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => pmias.BuscarFechaServidor()).Message);
            Conectar("clave");
            Reiniciar();
            object parametros = "";
            // Only the exception type is checked for AS_Execute.
            Assert.Throws<COMException>(() => pmias.AS_Execute("clientes", "update", ref parametros, ref owner));
            Conectar("clave");
            Reiniciar();
            // ProgramLogin after a drop still returns 0, but datos is 0 and error is filled, so
            // the return value alone does not show the failure.
            Assert.Equal(0, pmias.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal(0, datos);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void TrasUnLoginFallido_LaReconexionDevuelveSuError()
        {
            // The failed login is replayed on reconnection, and the COMException carries the
            // server's refusal text.
            Conectar("");
            Reiniciar();
            object parametros = "";
            Assert.Equal("The password is missing",
                Assert.Throws<COMException>(() => GetRecords("select", ref parametros)).Message);
        }
    }
}
