// Stand-in for the application server, a separate server product that can't be had here: it hosts
// IAppServerWcf over net.tcp and computes each answer from what the call sent and the session's state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using KactusDiscovery;
using KNmIauspBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class AppServerService : IAppServerWcf
    {
        // Kept for the server's life, across sessions.
        static readonly Dictionary<string, object> config = new Dictionary<string, object>();
        static readonly Dictionary<string, List<object>> providers = new Dictionary<string, List<object>>();
        static readonly List<object[]> processes = new List<object[]>();

        string user;
        string company;
        string program;

        public static ServiceHost Host(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IAppServerWcf),
                new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + port + "/");
            OperationKnownTypes.AddTo(endpoint.Contract);
            ServiceDebugBehavior debug = host.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debug == null) { host.Description.Behaviors.Add(debug = new ServiceDebugBehavior()); }
            debug.IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Host(int.Parse(args[0]));
            Console.WriteLine("AppServer listening on net.tcp://127.0.0.1:" + args[0] + "/");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        void Call(string operation, params object[] args)
        {
            Console.WriteLine("{0} {1}({2})", user, operation, string.Join(", ", args.Select(Show)));
            if (user == null) { throw new FaultException("Sesión no iniciada: ingrese con ProgramLogin antes de " + operation); }
        }

        static string Show(object value)
        {
            object[] array = value as object[];
            if (value == null) { return "null"; }
            return array == null ? Convert.ToString(value) : "[" + string.Join(", ", array.Select(Show)) + "]";
        }

        static List<object> Rows(string provider)
        {
            List<object> rows;
            if (!providers.TryGetValue(provider, out rows)) { providers[provider] = rows = new List<object>(); }
            return rows;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            string password = pDataIN != null && pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            Console.WriteLine("ProgramLogin({0})", name);
            if (name == "" || password == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario o contraseña vacíos";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { name, "Sesión iniciada" };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
            program = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)string.Format("{0}/{1}/{2}?{3}", pStTipUsua, pStCodUsua, p, pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", (object)pDataIN);
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", (object)pDataIN);
            string sql = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (sql == "")
            {
                pDataOUT = new object[0];
                pStError = "Texto SQL vacío";
                return 1;
            }
            pDataOUT = new object[] { company, sql };
            pStError = "";
            return 0;
        }

        public int procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("procesar", (object)pDataIn);
            lock (processes)
            {
                processes.Add(pDataIn);
                pDataOut = new object[] { processes.Count };
            }
            pStError = "";
            return 0;
        }

        public int progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("progreso", (object)pDataIn);
            int id = Convert.ToInt32(pDataIn[0]);
            lock (processes)
            {
                if (id < 1 || id > processes.Count)
                {
                    pDataOut = new object[0];
                    pStError = "Proceso " + id + " no existe";
                    return 1;
                }
                pDataOut = new object[] { id, "Terminado" }.Concat(processes[id - 1]).ToArray();
            }
            pStError = "";
            return 0;
        }

        public int LeerEscribirConfig(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("LeerEscribirConfig", (object)pDataIn);
            string key = Convert.ToString(pDataIn[0]);
            lock (config)
            {
                if (pDataIn.Length > 1) { config[key] = pDataIn[1]; }
                object value;
                if (!config.TryGetValue(key, out value))
                {
                    pDataOut = new object[0];
                    pStError = "No hay valor para " + key;
                    return 1;
                }
                pDataOut = new object[] { value };
            }
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta);
            lock (providers) { Rows(ProviderName).Add(Delta); }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, CommandText, Params);
            lock (providers)
            {
                List<object> rows = Rows(ProviderName);
                object[] records = (Count == -1 ? rows : rows.Take(Count)).ToArray();
                RecsOut = records.Length;
                return records;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (providers) { return string.Join(",", providers.Keys); }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName);
            lock (providers) { return Rows(ProviderName).Count; }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText);
            lock (providers) { Rows(ProviderName).Add(CommandText); }
        }
    }
}
