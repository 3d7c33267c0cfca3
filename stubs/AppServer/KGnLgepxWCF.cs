// Stand-in for the WCF application server, a host program that can't be had here. It hosts
// ServiceReference.IKGnLgepxWCF on net.tcp://localhost:PORT/KGnLgepxWCF and computes its answers
// from what it receives: providers and their rows live in memory for the process, the login and
// the company in the session. Rows are strings and a data packet is rows joined by new lines,
// because Mono's WCF cannot carry an object[] inside an object.
namespace AppServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using KGnLgepxBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KGnLgepxWCF : IKGnLgepxWCF
    {
        static readonly Dictionary<string, List<string>> providers = new Dictionary<string, List<string>>();

        string user;
        string company = "";

        /// <summary>
        /// Opens a host for the service on net.tcp://localhost:port/KGnLgepxWCF.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KGnLgepxWCF));
            host.AddServiceEndpoint(typeof(IKGnLgepxWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KGnLgepxWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Open(args.Length > 0 ? int.Parse(args[0]) : 8733);
            Console.WriteLine("Servidor de aplicaciones escuchando en " + host.Description.Endpoints[0].Address + " (Ctrl+C para detener)");
            Thread.Sleep(Timeout.Infinite);
        }

        void CheckLogin()
        {
            if (user == null)
                throw new FaultException("Debe iniciar sesión antes de usar el servidor de aplicaciones");
        }

        /// <summary>
        /// The rows of a known provider; the caller holds the lock.
        /// </summary>
        static List<string> Rows(string ProviderName)
        {
            List<string> rows;
            if (!providers.TryGetValue(ProviderName, out rows))
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            return rows;
        }

        static bool Matches(string row, string CommandText)
        {
            return string.IsNullOrEmpty(CommandText) || row.Contains(CommandText);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = null;
            if (name == "")
            {
                pStError = "Usuario no indicado";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            List<string> errors = new List<string>();
            lock (providers)
            {
                List<string> rows;
                if (!providers.TryGetValue(ProviderName, out rows))
                    providers[ProviderName] = rows = new List<string>();
                foreach (string row in Convert.ToString(Delta).Split('\n').Where(r => r != ""))
                {
                    if (rows.Contains(row))
                        errors.Add(row);
                    else
                        rows.Add(row);
                }
            }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : string.Join("\n", errors);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            lock (providers)
            {
                IEnumerable<string> found = Rows(ProviderName).Where(r => Matches(r, CommandText));
                string[] rows = (Count >= 0 ? found.Take(Count) : found).ToArray();
                RecsOut = rows.Length;
                return string.Join("\n", rows);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            lock (providers)
                return string.Join(",", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            lock (providers)
                return Rows(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            lock (providers)
                return string.Join("\n", Rows(ProviderName).Where(r => r.StartsWith(Convert.ToString(Row))));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            lock (providers)
                Params = Rows(ProviderName).RemoveAll(r => Matches(r, CommandText));
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            Console.WriteLine("ActualizarSalidas: programa " + pStCodProg + ", usuario " + user);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma.Select(code => (object)Path.Combine(pStParams, code + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            Console.WriteLine("GenerarRMT: " + string.Join(", ", pDataIN) + ", usuario " + user);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            string statement = Convert.ToString(pDataIN[0]);
            pDataOUT = null;
            if (statement == "")
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = new object[] { statement, company };
            pStError = "";
            return 0;
        }
    }
}
