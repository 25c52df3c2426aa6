// Stand-in for the application server, which can't be had here: it hosts IAppServerService on
// net.tcp so that KNmIMoic can run. Each answer is computed from the call's arguments and the
// session; nothing is stored beyond the logged-in user. Mono's WCF can't send an object[] where the
// contract declares object, so those answers are the received values written out as text.
using System;
using System.Linq;
using System.ServiceModel;
using KNmIMoicBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        private static string[] providers = new string[0];
        private string user;

        /// <summary>
        /// Usage: AppServer server[:port] service [provider ...]; runs until stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            Open(args[0], args[1], args.Skip(2).ToArray());
            Console.WriteLine("Listening on net.tcp://" + args[0] + "/" + args[1]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public static ServiceHost Open(string server, string service, params string[] providerNames)
        {
            providers = providerNames;
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://" + server + "/" + service);
            host.Open();
            return host;
        }

        private static string Show(object value)
        {
            var items = value as object[];
            return items == null ? (value ?? "null").ToString() : "{" + string.Join(", ", items.Select(Show)) + "}";
        }

        /// <summary>
        /// Writes the call and gives back its arguments; only a logged-in session may call.
        /// </summary>
        private object[] Call(string operation, params object[] args)
        {
            Console.WriteLine(operation + " " + Show(args));
            if (user == null) throw new FaultException(operation + ": no hay una sesión iniciada");
            return args;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + Show(pDataIN));
            var name = Convert.ToString(pDataIN[0]);
            if (name == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario no válido";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            OwnerData = Show(Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return Show(Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Show(Call("AS_DataRequest", ProviderName, Data));
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Show(Call("AS_GetParams", ProviderName, OwnerData));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Show(Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            if (string.IsNullOrEmpty(CommandText)) throw new FaultException("AS_Execute: el comando está vacío");
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = Call("Generic", pDataIN);
            return 0;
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
            pDataOUT = Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return Call("GenerarRMT", pDataIN).Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = Call("EjecutarSQL", pDataIN);
            pStError = "";
            return 0;
        }
    }
}
