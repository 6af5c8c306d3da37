// Plain stand-in of the application server behind IKAcRopueWCF, which is a whole business server
// and is not rebuilt here. One session per client: it keeps the login, program code, company and
// statement count of the session, and in-memory provider tables shared by all sessions. Each
// reply is computed from the request and that state; each call received is printed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using KAcRopueBD.ServiceReference;
using KactusDiscovery;


namespace AppServer
{
    // Mono sends the text of an undeclared FaultException only with the exception details.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KAcRopueWCF : IKAcRopueWCF
    {
        static readonly Dictionary<string, List<object>> tablas = new Dictionary<string, List<object>>();
        static readonly Dictionary<string, object> parametros = new Dictionary<string, object>();

        string usuario;
        string programa;
        object empresa;
        int sentencias;

        /// <summary>
        /// Prints the call; every operation but ProgramLogin and BuscarFechaServidor needs a login.
        /// </summary>
        void Recibe(string operacion, object detalle, bool requiereLogin = true)
        {
            Console.WriteLine("[" + usuario + " " + empresa + " " + programa + "] " + operacion + " " + detalle);
            if (requiereLogin && usuario == null)
            {
                throw new FaultException(operacion + ": no se ha iniciado sesión");
            }
        }

        List<object> Tabla(string ProviderName)
        {
            List<object> tabla;
            if (!tablas.TryGetValue(ProviderName, out tabla))
            {
                throw new FaultException("El proveedor " + ProviderName + " no existe");
            }
            return tabla;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            Recibe("ProgramLogin", user, false);
            pDataOUT = null;
            if (user == "")
            {
                pStError = "Usuario no informado";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Recibe("BuscarFechaServidor", "", false);
            return DateTime.Now;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibe("Generic", string.Join(",", pDataIN));
            pDataOUT = (object[])pDataIN.Clone();
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibe("ActualizarSalidas", pStCodProg);
            programa = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibe("BuscarPathProgramaArreglo", string.Join(",", pArrPrograma));
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibe("GenerarRMT", pDataIN.Length);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibe("AsignaEmpresa", pDataIN[0]);
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string sentencia = Convert.ToString(pDataIN[0]);
            Recibe("EjecutarSQL", sentencia);
            pDataOUT = null;
            if (sentencia == "")
            {
                pStError = "Sentencia vacía";
                return 1;
            }
            pDataOUT = new object[] { ++sentencias };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Recibe("AS_ApplyUpdates", ProviderName);
            lock (tablas)
            {
                if (!tablas.ContainsKey(ProviderName)) tablas[ProviderName] = new List<object>();
                tablas[ProviderName].AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Recibe("AS_GetRecords", ProviderName + " " + CommandText.Trim());
            lock (tablas)
            {
                List<object> tabla = Tabla(ProviderName);
                parametros[ProviderName] = Params;
                object[] filas = (Count == -1 ? tabla : tabla.Take(Count)).ToArray();
                RecsOut = filas.Length;
                return filas;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Recibe("AS_DataRequest", ProviderName);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Recibe("AS_GetProviderNames", "");
            lock (tablas)
            {
                return tablas.Keys.ToArray<object>();
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Recibe("AS_GetParams", ProviderName);
            lock (tablas)
            {
                Tabla(ProviderName);
                object valor;
                parametros.TryGetValue(ProviderName, out valor);
                return valor;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Recibe("AS_RowRequest", ProviderName);
            lock (tablas)
            {
                return Tabla(ProviderName).FirstOrDefault(fila => Equals(((object[])fila)[0], Row));
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Recibe("AS_Execute", ProviderName + " " + CommandText);
            lock (tablas)
            {
                parametros[ProviderName] = Params;
            }
        }

        /// <summary>
        /// Opens the stand-in at net.tcp://localhost:{port}/KAcRopueWCF.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KAcRopueWCF));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKAcRopueWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/KAcRopueWCF");
            KnownTypesBehavior.Apply(endpoint);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8733;
            using (ServiceHost host = Open(port))
            {
                Console.WriteLine("Stand-in application server listening on net.tcp://localhost:" + port + "/KAcRopueWCF (ends with standard input)");
                Console.In.ReadToEnd();
            }
        }
    }
}
