// Stand-in for the remote application server: hosts IProgramGatewayService over net.tcp and
// answers every operation from the call's own input and the session's user.
namespace ProgramGatewayServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using KAcProgpBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ProgramGatewayService : IProgramGatewayService
    {
        /// <summary>
        /// User of the session's last accepted login, and the providers it has named.
        /// </summary>
        string user;
        List<string> providers = new List<string>();

        public static ServiceHost Open(string port)
        {
            ServiceHost host = new ServiceHost(typeof(ProgramGatewayService));
            host.AddServiceEndpoint(typeof(IProgramGatewayService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Open(args[0]);
            Console.WriteLine("Listening on net.tcp://localhost:" + args[0] + "/, Enter stops");
            Console.ReadLine();
            host.Close();
        }

        static string Show(object value)
        {
            object[] items = value as object[];
            if (items != null)
            {
                return "[" + string.Join(", ", items.Select(Show)) + "]";
            }
            if (value is string)
            {
                return "\"" + value + "\"";
            }
            return value == null ? "null" : value.ToString();
        }

        /// <summary>
        /// Prints the call and refuses it on a session with no login.
        /// </summary>
        void Call(string operation, params object[] arguments)
        {
            Console.WriteLine(operation + " (" + (user ?? "no user") + ") " + Show(arguments));
            if (user == null && operation != "ProgramLogin")
            {
                throw new FaultException("No user is logged in on this session");
            }
        }

        string Provider(string operation, string name, params object[] arguments)
        {
            Call(operation, new object[] { name }.Concat(arguments).ToArray());
            if (!providers.Contains(name))
            {
                providers.Add(name);
            }
            return operation + " " + name + ": " + Show(arguments);
        }

        /// <summary>
        /// The session's user followed by the items received.
        /// </summary>
        object[] Echo(object[] items)
        {
            return new object[] { user }.Concat(items ?? new object[0]).ToArray();
        }

        /// <summary>
        /// The shape shared by EjecutarSQL, Procesar and Progreso.
        /// </summary>
        int Reply(string operation, object[] items, out object[] dataOut, out string error)
        {
            Call(operation, items);
            dataOut = Echo(items);
            error = "";
            return items.Length;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", pDataIN);
            string name = pDataIN == null || pDataIN.Length == 0 ? null : Convert.ToString(pDataIN[0]);
            if (string.IsNullOrEmpty(name))
            {
                pDataOUT = null;
                pStError = "Login refused: no user given";
                return 1;
            }
            user = name;
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = Echo(pDataIN);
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
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = Echo(pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray());
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Reply("EjecutarSQL", pDataIN, out pDataOUT, out pStError);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Reply("Procesar", pDataIn, out pDataOut, out pStError);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Reply("Progreso", pDataIn, out pDataOut, out pStError);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Provider("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params == null ? 0 : Params.Length;
            return Provider("AS_GetRecords", ProviderName, CommandText, Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Provider("AS_DataRequest", ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Provider("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Provider("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Provider("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }
    }
}
