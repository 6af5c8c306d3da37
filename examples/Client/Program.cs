// Example: a client that does a COM client's part against the application server (or the stand-in
// in stubs/AppServer): it logs in, then calls each member of IKAcRopue and Midas.IAppServer once.
using System;
using KAcRopueBD;


namespace Client
{
    class Program
    {
        /// <summary>
        /// Turns a value into text for printing: DBNull gives "DBNull", nested arrays are formatted
        /// recursively, and anything else goes through Convert.ToString; for example { 1, { "x" } }
        /// gives "[1, [x]]".
        /// </summary>
        static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            if (valor is DBNull) return "DBNull";
            return arreglo == null ? Convert.ToString(valor) : "[" + string.Join(", ", Array.ConvertAll(arreglo, Texto)) + "]";
        }

        static void Main(string[] args)
        {
            KAcRopue kacropue = new KAcRopue();
            kacropue.Set_Appserver(args.Length > 0 ? args[0] : "localhost", args.Length > 1 ? args[1] : "8733");

            object datos;
            string error;
            int resultado = kacropue.ProgramLogin(new object[] { "ADMIN" }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + Texto(datos) + " " + error);

            resultado = kacropue.Generic(new object[] { "CONSULTA", 1 }, out datos);
            Console.WriteLine("Generic: " + resultado + " " + Texto(datos));
            Console.WriteLine("BuscarFechaServidor: " + kacropue.BuscarFechaServidor());
            // ActualizarSalidas and AsignaEmpresa return nothing, so only their completion is
            // printed.
            kacropue.ActualizarSalidas("NOMINA");
            Console.WriteLine("ActualizarSalidas: done");
            kacropue.BuscarPathProgramaArreglo(new object[] { "NOMINA", "PERSONAL" }, "-e 1", "A", "ADMIN", out datos);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(datos));
            Console.WriteLine("GenerarRMT: " + kacropue.GenerarRMT(new object[] { "RMT", 2026 }));
            kacropue.AsignaEmpresa(new object[] { 1 });
            Console.WriteLine("AsignaEmpresa: done");
            resultado = kacropue.EjecutarSQL(new object[] { "UPDATE EMPLEADOS SET ACTIVO = 1" }, out datos, out error);
            Console.WriteLine("EjecutarSQL: " + resultado + " " + Texto(datos) + " " + error);

            int cuenta;
            // The owner data and parameters are passed by ref, so each AS_ call may replace them.
            object propietario = null;
            object parametros = new object[] { "Parametro" };
            object filas = new object[] { new object[] { 1, "ANA" }, new object[] { 2, "LUIS" } };
            Console.WriteLine("AS_ApplyUpdates: " + Texto(kacropue.AS_ApplyUpdates("EMPLEADOS", filas, 0, out cuenta, ref propietario)) + " errors " + cuenta);
            // A Count of -1 asks for every row of the provider.
            Console.WriteLine("AS_GetRecords: " + Texto(kacropue.AS_GetRecords("EMPLEADOS", -1, out cuenta, 0, "SELECT * FROM EMPLEADOS", ref parametros, ref propietario)) + " records " + cuenta);
            Console.WriteLine("AS_RowRequest: " + Texto(kacropue.AS_RowRequest("EMPLEADOS", 2, 0, ref propietario)));
            Console.WriteLine("AS_DataRequest: " + Texto(kacropue.AS_DataRequest("EMPLEADOS", new object[] { "Dato" })));
            Console.WriteLine("AS_GetProviderNames: " + Texto(kacropue.AS_GetProviderNames()));
            parametros = new object[] { "Ejecutado" };
            kacropue.AS_Execute("EMPLEADOS", "DELETE FROM EMPLEADOS WHERE ID = 1", ref parametros, ref propietario);
            Console.WriteLine("AS_Execute: done");
            Console.WriteLine("AS_GetParams: " + Texto(kacropue.AS_GetParams("EMPLEADOS", ref propietario)));
            // After Dispose the channel is closed, and any further call on this client raises a
            // COMException.
            kacropue.Dispose();
        }
    }
}
