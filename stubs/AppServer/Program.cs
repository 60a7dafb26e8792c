// Stand-in for the application server, which can't be had here: a plain WCF service of the
// contract IKactusWcfService on net.tcp://localhost:{port}/KNmSuspgWCF, answering each call from
// what it was sent and writing one line for each call it receives and each session that closes.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KactusComBridge.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KactusWcfService : IKactusWcfService, IDisposable
    {
        /// <summary>Data providers of all sessions: provider name to the last packet applied.</summary>
        static readonly Dictionary<string, object> Store = new Dictionary<string, object>();
        string loggedInUser;

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KactusWcfService));
            host.AddServiceEndpoint(typeof(IKactusWcfService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KNmSuspgWCF");
            host.Open();
            return host;
        }

        public void Dispose()
        {
            Console.WriteLine("Session of " + Show(loggedInUser) + " closed");
        }

        static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]));
            Console.WriteLine("Listening on net.tcp://localhost:" + args[0] + "/KNmSuspgWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        static void Log(string operation, params object[] sent)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", Array.ConvertAll(sent, Show)) + ")");
        }

        void Received(string operation, params object[] sent)
        {
            Log(operation, sent);
            if (loggedInUser == null)
            {
                throw new FaultException(operation + ": the session has not logged in");
            }
        }

        static string Show(object value)
        {
            object[] array = value as object[];
            byte[] packet = value as byte[];
            return array != null ? "[" + string.Join(", ", Array.ConvertAll(array, Show)) + "]"
                : packet != null ? "<" + packet.Length + " bytes>"
                : value is string ? "\"" + value + "\""
                : value == null ? "null" : value.ToString();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", (object)pDataIN);
            string user = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            pDataOUT = pDataIN;
            if (string.IsNullOrEmpty(user))
            {
                pStError = "ProgramLogin: no user was given";
                return 1;
            }
            loggedInUser = user;
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Received("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (Store)
            {
                Store[ProviderName] = Delta;
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Received("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object packet;
            lock (Store)
            {
                Store.TryGetValue(ProviderName, out packet);
            }
            RecsOut = packet == null ? 0 : 1;
            return packet;
        }

        public object AS_GetProviderNames()
        {
            Received("AS_GetProviderNames");
            lock (Store)
            {
                return string.Join(",", Store.Keys);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Received("AS_DataRequest", ProviderName, Data);
            return Show(Data);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Received("AS_GetParams", ProviderName, OwnerData);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Received("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Received("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Received("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Received("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Received("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = new object[] { Show(pArrPrograma), pStParams, pStTipUsua, pStCodUsua };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Received("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Received("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Received("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
