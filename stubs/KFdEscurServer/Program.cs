// Stand-in for the application server that KFdEscurBD forwards its calls to. It serves the
// contract over net.tcp with one session per client, keeps the providers' items in memory and
// answers every call from its own input. Start: KFdEscurServer.exe PORT USER [USER...]
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KactusDiscovery;
using KFdEscurBD.ServiceReference;

namespace KFdEscurServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KFdEscurService : IKFdEscurWCF, IDisposable
    {
        static readonly object store = new object();
        static readonly Dictionary<string, List<object>> items = new Dictionary<string, List<object>>();
        static readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public static string[] Users = new string[0];
        bool loggedIn;

        static string Show(object value)
        {
            object[] array = value as object[];
            return array == null ? Convert.ToString(value) : "[" + string.Join(", ", array.Select(Show)) + "]";
        }

        void Serve(string operation, params object[] arguments)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", arguments.Select(Show)) + ")");
            if (!loggedIn)
            {
                throw new FaultException("The session has not logged in");
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + Show(pDataIN) + ")");
            string user = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : null;
            loggedIn = Users.Contains(user);
            pDataOUT = loggedIn ? new object[] { user } : new object[0];
            pStError = loggedIn ? "" : "The user '" + user + "' is not valid";
            return loggedIn ? 0 : 1;
        }

        public void Dispose()
        {
            Console.WriteLine("Session ended");
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Serve("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (store)
            {
                if (!items.ContainsKey(ProviderName))
                {
                    items[ProviderName] = new List<object>();
                }
                items[ProviderName].Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Serve("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            lock (store)
            {
                parameters[ProviderName] = Params;
                IEnumerable<object> records = items.ContainsKey(ProviderName) ? items[ProviderName] : new List<object>();
                object[] result = (Count == -1 ? records : records.Take(Count)).ToArray();
                RecsOut = result.Length;
                return result;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Serve("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Serve("AS_GetProviderNames");
            lock (store)
            {
                return items.Where(provider => provider.Value.Count > 0).Select(provider => (object)provider.Key).ToArray();
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Serve("AS_GetParams", ProviderName, OwnerData);
            lock (store)
            {
                return parameters.ContainsKey(ProviderName) ? parameters[ProviderName] : new object[0];
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Serve("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Serve("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            lock (store)
            {
                parameters[ProviderName] = Params;
            }
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Serve("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Serve("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Serve("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Serve("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Serve("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Serve("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Serve("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            KFdEscurService.Users = args.Skip(1).ToArray();
            string address = "net.tcp://localhost:" + args[0] + "/" + typeof(IKFdEscurWCF).Name;
            ServiceHost host = new ServiceHost(typeof(KFdEscurService));
            ObjectArrayKnownType.AddTo(host.AddServiceEndpoint(typeof(IKFdEscurWCF), new NetTcpBinding(SecurityMode.None), address));
            host.Open();
            Console.WriteLine("Listening on " + address);
            Console.ReadLine();
            host.Close();
        }
    }
}
