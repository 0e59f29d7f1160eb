// Stand-in for the application server behind the IKNmPaptuWCF contract, which can't be had here:
// it hosts the contract on net.tcp, answers each call from its input and keeps the records in memory.
// Start: mono AppServer.exe PORT
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text;
using System.Threading;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class AppServerService : IAppServerWcfService
    {
        // Text records per provider name, for the life of the process.
        static readonly Dictionary<string, List<string>> records = new Dictionary<string, List<string>>();
        string user;

        /// <summary>Opens the host at net.tcp://localhost:port/KNmPaptuWCF.</summary>
        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerWcfService), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/KNmPaptuWCF");
            // Only then does Mono send a FaultException's own text.
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Console.WriteLine("AppServer listening on net.tcp://localhost:" + args[0] + "/KNmPaptuWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Prints the call and refuses it in a session that has not logged in.</summary>
        void Enter(string operation, params object[] args)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", args.Select(Show)) + ")");
            if (user == null)
                throw new FaultException(operation + ": the session has not logged in");
        }

        static string Show(object value)
        {
            if (value is object[] items)
                return "{" + string.Join(", ", items.Select(Show)) + "}";
            if (value is byte[] bytes)
                return Encoding.UTF8.GetString(bytes).Replace("\n", "; ");
            return Convert.ToString(value);
        }

        static byte[] Packet(IEnumerable<string> lines)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", lines));
        }

        static List<string> Find(string provider, string text)
        {
            lock (records)
            {
                if (!records.TryGetValue(provider, out var list))
                    throw new FaultException("Provider " + provider + " has no records");
                return list.Where(r => r.Contains(text)).ToList();
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + Show(pDataIN?.FirstOrDefault()) + ")");
            pDataOUT = null;
            pStError = "";
            if (pDataIN == null || pDataIN.Length < 2 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0]))
                || string.IsNullOrEmpty(Convert.ToString(pDataIN[1])))
            {
                pStError = "User and password are required";
                return 1;
            }
            user = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { user };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Enter("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            var lines = Encoding.UTF8.GetString((byte[])Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            lock (records)
            {
                if (!records.TryGetValue(ProviderName, out var list))
                    records[ProviderName] = list = new List<string>();
                list.AddRange(lines);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Enter("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            var found = Find(ProviderName, Convert.ToString(Params[0]));
            if (Count > 0)
                found = found.Take(Count).ToList();
            RecsOut = found.Count;
            return Packet(found);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Enter("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Packet(Find(ProviderName, Convert.ToString(Row)));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Enter("AS_GetParams", ProviderName, OwnerData);
            return Find(ProviderName, "").Count;
        }

        public object AS_GetProviderNames()
        {
            Enter("AS_GetProviderNames");
            lock (records)
                return string.Join(",", records.Keys);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Enter("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Enter("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Enter("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Enter("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            if (!string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
                return 0;
            pStError = "No SQL statement was given";
            return 1;
        }

        public DateTime BuscarFechaServidor()
        {
            Enter("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Enter("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Enter("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Enter("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Enter("AsignaEmpresa", pDataIN);
        }
    }
}
