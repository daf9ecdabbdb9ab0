using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmFirplBD.Tests
{
    /// <summary>
    /// Each test gets its own application-server stand-in on a free port and a KNmFirpl pointed at
    /// it, as the COM client does with Set_Appserver. Records are shared by every stand-in in the
    /// process, so each test uses its own provider.
    /// </summary>
    public class KNmFirplTests : IDisposable
    {
        /// <summary>
        /// Kept so that Reiniciar and the tests' repeated Set_Appserver calls reuse the same
        /// address.
        /// </summary>
        readonly int puerto;
        /// <summary>
        /// Not readonly, because Reiniciar replaces the host.
        /// </summary>
        ServiceHost host;
        readonly KNmFirpl firpl = new KNmFirpl();
        object ownerData = null;

        public KNmFirplTests()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            // The listener is stopped so that the ServiceHost can bind the same port.
            libre.Stop();
            host = AppServer.Program.Abrir(puerto);
            firpl.Set_Appserver("127.0.0.1", puerto.ToString());
        }

        public void Dispose()
        {
            host.Abort();
        }

        int Login(out string error)
        {
            object datos;
            return firpl.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error);
        }

        void Agregar(string proveedor, params string[] registros)
        {
            int errores;
            foreach (string registro in registros)
            {
                firpl.AS_ApplyUpdates(proveedor, registro, 0, out errores, ref ownerData);
            }
        }

        object Leer(string proveedor, object parametros, out int recsOut)
        {
            return firpl.AS_GetRecords(proveedor, -1, out recsOut, 0, null, ref parametros, ref ownerData);
        }

        void Reiniciar()
        {
            // Aborting ends every session, so the new host's sessions have no user until a login
            // reaches them.
            host.Abort();
            host = AppServer.Program.Abrir(puerto);
        }

        [Fact]
        public void ProgramLogin_ReturnsTheServersCodeAndData()
        {
            object datos;
            string error;
            Assert.Equal(0, firpl.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            // Only the first input element comes back in the out data.
            Assert.Equal(new object[] { "ana" }, datos);

            Assert.Equal(1, firpl.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.Equal("Usuario requerido", error);
        }

        [Fact]
        public void Records_AreAppliedAndReadWithParamsAsAnArray()
        {
            string error;
            Login(out error);
            int errores;
            Assert.Equal(DBNull.Value, firpl.AS_ApplyUpdates("registros", "1;Ana", 0, out errores, ref ownerData));
            Assert.Equal(0, errores);
            Agregar("registros", "2;Luis");

            object parametros = "Luis";
            int recsOut;
            Assert.Equal("2;Luis", firpl.AS_GetRecords("registros", -1, out recsOut, 0, null, ref parametros, ref ownerData));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parametros);

            // Both records come back in insertion order, joined by a newline, so the filter that
            // DBNull.Value turns into must match every record, as an empty string does.
            Assert.Equal("1;Ana\n2;Luis", Leer("registros", DBNull.Value, out recsOut));
            Assert.Equal(2, recsOut);
        }

        [Fact]
        public void ProviderInformation_ComesFromTheServer()
        {
            string error;
            Login(out error);
            Agregar("proveedores", "7;Eva");

            // Contains rather than Equal, because providers from other tests share the same static
            // records.
            Assert.Contains("proveedores", ((string)firpl.AS_GetProviderNames()).Split(','));
            Assert.Equal(1, firpl.AS_GetParams("proveedores", ref ownerData));
            // The first record that starts with "7;" is returned.
            Assert.Equal("7;Eva", firpl.AS_RowRequest("proveedores", "7;", 0, ref ownerData));
            Assert.Equal("a,b", firpl.AS_DataRequest("proveedores", new object[] { "a", "b" }));
            Assert.Equal("", firpl.AS_DataRequest("proveedores", DBNull.Value));
            // A plain string fails as InvalidCastException rather than COMException, so the cast
            // fails in the client before any call reaches the server.
            Assert.Throws<InvalidCastException>(() => firpl.AS_DataRequest("proveedores", "a"));
        }

        [Fact]
        public void AS_Execute_RemovesTheMatchingRecords()
        {
            string error;
            Login(out error);
            Agregar("ejecutar", "1;Ana", "2;Luis");

            object parametros = null;
            // Every record containing "Ana" is removed.
            firpl.AS_Execute("ejecutar", "Ana", ref parametros, ref ownerData);

            int recsOut;
            Assert.Equal("2;Luis", Leer("ejecutar", DBNull.Value, out recsOut));
        }

        [Fact]
        public void Generic_ReturnsTheServersReplyAndData()
        {
            string error;
            Login(out error);
            object datos;
            Assert.Equal(2, firpl.Generic(new object[] { "a", "b" }, out datos));
            Assert.Equal(new object[] { "a", "b" }, datos);

            // DBNull.Value arrives as a one-element array holding "", so the count is 1.
            Assert.Equal(1, firpl.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersDate()
        {
            string error;
            Login(out error);
            // Server and test run on one machine, so the dates fall within a minute of each other.
            Assert.InRange(firpl.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramCalls_ReachTheServer()
        {
            string error;
            Login(out error);
            // A whitespace program code makes the server fault, and its message is carried into
            // the COMException.
            COMException falla = Assert.Throws<COMException>(() => firpl.ActualizarSalidas(" "));
            Assert.Contains("Programa requerido", falla.Message);

            object rutas;
            firpl.BuscarPathProgramaArreglo(new object[] { "nomina", "rmt" }, "-e 01", "adm", "ana", out rutas);
            // Each program becomes type/user/program.exe followed by the parameters.
            Assert.Equal(new object[] { "adm/ana/nomina.exe -e 01", "adm/ana/rmt.exe -e 01" }, rutas);

            Assert.Equal(3, firpl.GenerarRMT(new object[] { 1, 2, 3 }));

            // Unlike AS_DataRequest, the cast failure for a non-array here reaches the test
            // wrapped in a COMException.
            falla = Assert.Throws<COMException>(() => firpl.AsignaEmpresa("01"));
            Assert.Contains("InvalidCastException", falla.Message);
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheServersResult()
        {
            string error;
            Login(out error);
            object datos;
            // Success is 1 here and an empty statement gives 0, the reverse of ProgramLogin's
            // codes.
            Assert.Equal(1, firpl.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.Equal(new object[] { "select 1" }, datos);

            Assert.Equal(0, firpl.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void ServerFaults_AreThrownAsCOMException()
        {
            COMException falla = Assert.Throws<COMException>(() => firpl.AS_GetProviderNames());
            Assert.Contains("Sesión no iniciada", falla.Message);
        }

        [Fact]
        public void LostSession_ReconnectsAndLogsInAgain()
        {
            string error;
            Login(out error);
            Agregar("reconexion", "1;Ana");

            Reiniciar();
            int recsOut;
            // The read succeeds after the restart, so KNmFirpl has opened a new session and logged
            // in again by itself.
            Assert.Equal("1;Ana", Leer("reconexion", DBNull.Value, out recsOut));

            // A write or statement whose reply timed out may already have run, so it is not sent
            // again; like Generic, it shows the inactivity message and the client logs in again.
            object datos;
            Action[] llamadas = {
                () => Agregar("reconexion", "2;Luis"),
                () => firpl.EjecutarSQL(new object[] { "select 1" }, out datos, out error),
                () => firpl.Generic(DBNull.Value, out datos) };
            foreach (Action llamada in llamadas)
            {
                Reiniciar();
                COMException falla = Assert.Throws<COMException>(llamada);
                Assert.Contains("El tiempo de inactividad ha sido superado", falla.Message);
                firpl.Set_Appserver("127.0.0.1", puerto.ToString());
                Login(out error);
            }
            // Only the first record remains, so the timed-out write of "2;Luis" never reached the
            // server.
            Assert.Equal("1;Ana", Leer("reconexion", DBNull.Value, out recsOut));

            // Then the server goes away for good.
            host.Abort();
            // With no server, login still returns 0 and the failure shows only in a non-empty
            // error.
            Assert.Equal(0, Login(out error));
            Assert.NotEqual("", error);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            string error;
            Login(out error);
            firpl.Dispose();
            // After Dispose the channel is closed, so further calls throw COMException.
            Assert.Throws<COMException>(() => firpl.BuscarFechaServidor());
        }
    }
}
