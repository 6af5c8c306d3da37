using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KAcRopueBD;
using Xunit;


namespace KAcRopueBD.Tests
{
    /// <summary>
    /// Drives KAcRopue as a COM client would, against the stand-in application server hosted in
    /// this process on a free loopback port; what the stand-in prints is read from salida.
    /// </summary>
    public class KAcRopueTests : IDisposable
    {
        readonly int port;
        ServiceHost host;
        readonly StringWriter salida = new StringWriter();
        /// <summary>
        /// Shared out and ref targets; a value left by one call carries into later calls of the
        /// same test, as datos does at the AS_GetRecords call in the service fault test.
        /// </summary>
        object datos;
        string error;
        int cuenta;
        object propietario;

        public KAcRopueTests()
        {
            // Port 0 lets the system pick a free port; the listener is stopped so that the host
            // can then bind that same port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            port = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = AppServer.KAcRopueWCF.Open(port);
            Console.SetOut(salida);
        }

        public void Dispose()
        {
            // Closing the host also ends the sessions of any clients a test leaves open.
            host.Close();
        }

        KAcRopue Abrir()
        {
            KAcRopue kacropue = new KAcRopue();
            kacropue.Set_Appserver("localhost", port.ToString());
            return kacropue;
        }

        KAcRopue Conectar()
        {
            KAcRopue kacropue = Abrir();
            Assert.Equal(0, kacropue.ProgramLogin(new object[] { "ADMIN" }, out datos, out error));
            return kacropue;
        }

        /// <summary>
        /// Writes the rows (1, ANA) and (2, LUIS) to the provider, and checks the null result.
        /// </summary>
        KAcRopue ConFilas(string proveedor)
        {
            KAcRopue kacropue = Conectar();
            object filas = new object[] { new object[] { 1, "ANA" }, new object[] { 2, "LUIS" } };
            Assert.Equal(DBNull.Value, kacropue.AS_ApplyUpdates(proveedor, filas, 0, out cuenta, ref propietario));
            Assert.Equal(0, cuenta);
            return kacropue;
        }

        [Fact]
        public void ProgramLogin_ReturnsTheUserOrTheServersError()
        {
            KAcRopue kacropue = Abrir();
            Assert.Equal(0, kacropue.ProgramLogin(new object[] { "ADMIN" }, out datos, out error));
            Assert.Equal(new object[] { "ADMIN" }, datos);
            Assert.Equal(1, kacropue.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.Equal("Usuario no informado", error);
        }

        [Fact]
        public void Generic_ReturnsTheServersAnswer()
        {
            Assert.Equal(2, Conectar().Generic(new object[] { "CONSULTA", 1 }, out datos));
            Assert.Equal(new object[] { "CONSULTA", 1 }, datos);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersTime()
        {
            DateTime antes = DateTime.Now.AddSeconds(-1);
            Assert.InRange(Conectar().BuscarFechaServidor(), antes, DateTime.Now.AddSeconds(1));
        }

        [Fact]
        public void ActualizarSalidas_ReachesTheServer()
        {
            Conectar().ActualizarSalidas("NOMINA");
            // Recibe prints "[ADMIN  ] ActualizarSalidas NOMINA": the company and program are
            // still empty, because the program code is stored only after the line is printed.
            Assert.Contains("ActualizarSalidas NOMINA", salida.ToString());
        }

        [Fact]
        public void AsignaEmpresa_ReachesTheServer()
        {
            Conectar().AsignaEmpresa(new object[] { 7 });
            Assert.Contains("AsignaEmpresa 7", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsOnePathPerProgram()
        {
            Conectar().BuscarPathProgramaArreglo(new object[] { "NOMINA", "PERSONAL" }, "-e 1", "A", "ADMIN", out datos);
            Assert.Equal(new object[] { "NOMINA.exe -e 1", "PERSONAL.exe -e 1" }, datos);
        }

        [Fact]
        public void GenerarRMT_ReturnsTheServersCount()
        {
            Assert.Equal(3, Conectar().GenerarRMT(new object[] { "RMT", 2026, 12 }));
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheServersResult()
        {
            Assert.Equal(0, Conectar().EjecutarSQL(new object[] { "UPDATE EMPLEADOS SET ACTIVO = 1" }, out datos, out error));
            // The statement counter belongs to the session and starts at 0, so the first statement
            // of a fresh login gets 1.
            Assert.Equal(new object[] { 1 }, datos);
        }

        [Fact]
        public void AS_ApplyUpdates_ThenAS_GetRecords_ReadsTheRowsBack()
        {
            object parametros = new object[] { "P" };
            // Count -1 returns every row of the table, so RecsOut is 2.
            object filas = ConFilas("GETRECORDS").AS_GetRecords("GETRECORDS", -1, out cuenta, 0, "SELECT *", ref parametros, ref propietario);
            Assert.Equal(new object[] { new object[] { 1, "ANA" }, new object[] { 2, "LUIS" } }, filas);
            Assert.Equal(2, cuenta);
        }

        [Fact]
        public void AS_RowRequest_ReturnsTheRowOfTheKey()
        {
            Assert.Equal(new object[] { 2, "LUIS" }, ConFilas("ROWREQUEST").AS_RowRequest("ROWREQUEST", 2, 0, ref propietario));
        }

        [Fact]
        public void AS_GetProviderNames_ListsTheProviders()
        {
            Assert.Contains("PROVIDERNAMES", (object[])ConFilas("PROVIDERNAMES").AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParams_ReturnsTheParamsOfAS_GetRecords()
        {
            KAcRopue kacropue = ConFilas("GETPARAMS");
            object parametros = new object[] { "P", 1 };
            kacropue.AS_GetRecords("GETPARAMS", 1, out cuenta, 0, "SELECT *", ref parametros, ref propietario);
            Assert.Equal(new object[] { "P", 1 }, kacropue.AS_GetParams("GETPARAMS", ref propietario));
        }

        [Fact]
        public void AS_DataRequest_ReturnsTheServersAnswer()
        {
            Assert.Equal(new object[] { "Dato" }, Conectar().AS_DataRequest("DATAREQUEST", new object[] { "Dato" }));
        }

        [Fact]
        public void AS_Execute_SendsTheCommandAndParams()
        {
            KAcRopue kacropue = ConFilas("EXECUTE");
            object parametros = new object[] { "E" };
            kacropue.AS_Execute("EXECUTE", "DELETE FROM EXECUTE", ref parametros, ref propietario);
            Assert.Contains("AS_Execute EXECUTE DELETE FROM EXECUTE", salida.ToString());
            Assert.Equal(new object[] { "E" }, kacropue.AS_GetParams("EXECUTE", ref propietario));
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            KAcRopue kacropue = Conectar();
            kacropue.Dispose();
            Assert.Throws<COMException>(() => kacropue.Generic(new object[] { 1 }, out datos));
        }

        [Fact]
        public void ServiceFaults_ReachTheCallerAsCOMExceptionWithTheServersText()
        {
            KAcRopue kacropue = Conectar();
            // Tabla faults with this exact text for a provider that has no table.
            Assert.Equal("El proveedor NOEXISTE no existe", Assert.Throws<COMException>(() => kacropue.AS_GetRecords("NOEXISTE", -1, out cuenta, 0, "", ref datos, ref propietario)).Message);
            // Abrir does not log in, so Recibe faults before GenerarRMT does anything.
            Assert.Equal("GenerarRMT: no se ha iniciado sesión", Assert.Throws<COMException>(() => Abrir().GenerarRMT(new object[0])).Message);
        }

        [Fact]
        public void LostConnection_IsReopenedWithTheLoginReplayedWhereTheMemberRetries()
        {
            // Seven clients for the members that reconnect, one for the rest: Mono hosts ten sessions at a time.
            KAcRopue[] k = Enumerable.Range(0, 8).Select(i => ConFilas("RECONEXION")).ToArray();
            // Reopening on the same port drops every session and with it every login, but the
            // static tables survive: RECONEXION holds 16 rows, two from each of the eight ConFilas
            // calls.
            host.Close();
            host = AppServer.KAcRopueWCF.Open(port);

            object parametros = "";
            // Take(2) of the 16 rows gives 2.
            Assert.Equal(2, ((object[])k[0].AS_GetRecords("RECONEXION", 2, out cuenta, 0, "", ref parametros, ref propietario)).Length);
            Assert.Equal(new object[] { "Dato" }, k[2].AS_DataRequest("RECONEXION", new object[] { "Dato" }));
            Assert.Contains("RECONEXION", (object[])k[3].AS_GetProviderNames());
            // The parameters that k[0] sent through AS_GetRecords are stored in a dictionary
            // shared by all sessions, so k[4] reads them back as { "" }.
            Assert.Equal(new object[] { "" }, k[4].AS_GetParams("RECONEXION", ref propietario));
            // The first row with key 1 is the (1, ANA) from the first seeding.
            Assert.Equal(new object[] { 1, "ANA" }, k[5].AS_RowRequest("RECONEXION", 1, 0, ref propietario));
            // The calls that change data are not resent, as the first attempt may have run: they raise, and the next call runs.
            string inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
            Assert.EndsWith(inactividad, Assert.Throws<COMException>(() => k[1].AS_ApplyUpdates("RECONEXION", new object[0], 0, out cuenta, ref propietario)).Message);
            // The failed attempt leaves the client reconnected, so the same call now returns
            // normally.
            Assert.Equal(DBNull.Value, k[1].AS_ApplyUpdates("RECONEXION", new object[0], 0, out cuenta, ref propietario));
            Assert.EndsWith(inactividad, Assert.Throws<COMException>(() => k[6].EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error)).Message);
            Assert.Equal(0, k[6].EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));

            // Members that do not retry: each one raises the inactivity message instead of being
            // resent.
            Action[] sinReintento =
            {
                () => k[7].Generic(new object[] { 1 }, out datos),
                () => k[7].BuscarFechaServidor(),
                () => k[7].ActualizarSalidas("NOMINA"),
                () => k[7].BuscarPathProgramaArreglo(new object[] { "NOMINA" }, "", "A", "ADMIN", out datos),
                () => k[7].GenerarRMT(new object[] { 1 }),
                () => k[7].AsignaEmpresa(new object[] { 1 }),
            };
            foreach (Action llamada in sinReintento)
            {
                Assert.EndsWith(inactividad, Assert.Throws<COMException>(llamada).Message);
            }
            Assert.Equal(0, k[7].ProgramLogin(new object[] { "ADMIN" }, out datos, out error));
            Assert.Equal(0, datos);
            Assert.NotEmpty(error);
            // AS_Execute is expected to raise as well; datos, now 0, is passed as its parameters.
            Assert.Throws<COMException>(() => k[7].AS_Execute("RECONEXION", "", ref datos, ref propietario));
        }

        [Fact]
        public void PayloadRules()
        {
            KAcRopue kacropue = ConFilas("PAYLOAD");
            // A string where an array is needed raises before any result comes back.
            Assert.Throws<COMException>(() => kacropue.ProgramLogin("ADMIN", out datos, out error));
            Assert.Throws<COMException>(() => kacropue.EjecutarSQL("SELECT 1", out datos, out error));
            Assert.Equal(1, kacropue.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
            Assert.Equal(new object[] { "" }, kacropue.AS_DataRequest("PAYLOAD", DBNull.Value));

            object parametros = DBNull.Value;
            kacropue.AS_GetRecords("PAYLOAD", -1, out cuenta, 0, null, ref parametros, ref propietario);
            Assert.Equal("", parametros);
            Assert.Equal(new object[] { "" }, kacropue.AS_GetParams("PAYLOAD", ref propietario));
        }
    }
}
