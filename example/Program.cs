// Plays the part of the COM client, a host that can't be had here: it creates the real KGnLgepx,
// as the client does through its ProgId, and calls each job once.
// Arguments: [server] [service] [user] [provider] [seconds to wait for a server restart]
namespace Example
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;
    using KGnLgepxBD;
    using Midas;

    /// <summary>
    /// Each job is called once in a fixed order against one bridge object, and the provider rows
    /// written early are what the later provider calls read back.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // A missing positional argument falls back to its default: port 8733 and the name
            // KGnLgepxWCF, which are where the AppServer host listens when it is started without
            // arguments.
            string server = args.Length > 0 ? args[0] : "localhost:8733";
            string service = args.Length > 1 ? args[1] : "KGnLgepxWCF";
            string user = args.Length > 2 ? args[2] : "ana";
            string provider = args.Length > 3 ? args[3] : "clientes";
            object data;
            string error;
            int count;
            object ownerData = null;

            KGnLgepx bridge = new KGnLgepx();
            // Set_Appserver has to come first because it gives the address for every later call;
            // ProgramLogin then opens the session, and the server faults every other operation
            // until that session exists.
            bridge.Set_Appserver(server, service);
            // A refusal is a return value, not an exception: with the user "" the server returns
            // 1, with null data and the text "Usuario no indicado".
            Console.WriteLine("ProgramLogin: " + bridge.ProgramLogin(new object[] { user }, out data, out error) + " " + Show(data) + " " + error);

            IAppServer midas = bridge;
            // The delta is a set of rows separated by new lines. The server adds each new row and
            // returns the rows it already holds. Against a fresh server the errores count is 0.
            // Its rows persist while its process runs, so a second run finds Ana and Beto again
            // and reports 2: Carla was removed below.
            Console.WriteLine("AS_ApplyUpdates: " + Show(midas.AS_ApplyUpdates(provider, "1 Ana\n2 Beto\n3 Carla", -1, out count, ref ownerData)) + ", errores: " + count);
            object parameters = DBNull.Value;
            // Count -1 takes every match, and a null CommandText matches every row, so against a
            // fresh server this prints the three rows with registros 3.
            Console.WriteLine("AS_GetRecords: " + Show(midas.AS_GetRecords(provider, -1, out count, 0, null, ref parameters, ref ownerData)) + ", registros: " + count);
            Console.WriteLine("AS_DataRequest: " + Show(midas.AS_DataRequest(provider, new object[] { "a", "b" })));
            Console.WriteLine("AS_GetProviderNames: " + Show(midas.AS_GetProviderNames()));
            Console.WriteLine("AS_GetParams: " + Show(midas.AS_GetParams(provider, ref ownerData)));
            // Row "2" selects the rows that start with "2", here "2 Beto".
            Console.WriteLine("AS_RowRequest: " + Show(midas.AS_RowRequest(provider, "2", 0, ref ownerData)));
            object removed = null;
            // removed receives the number of rows that contain "Carla" and that the server
            // deleted: 1 after the update above.
            midas.AS_Execute(provider, "Carla", ref removed, ref ownerData);
            Console.WriteLine("AS_Execute: " + removed);

            Console.WriteLine("Generic: " + bridge.Generic(new object[] { "x", "y" }, out data) + " " + Show(data));
            Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
            bridge.ActualizarSalidas("NOM001");
            Console.WriteLine("ActualizarSalidas: NOM001");
            bridge.BuscarPathProgramaArreglo(new object[] { "NOM001", "CON002" }, "/opt/programas", "A", user, out data);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Show(data));
            Console.WriteLine("GenerarRMT: " + bridge.GenerarRMT(new object[] { "2026", "12" }));
            bridge.AsignaEmpresa(new object[] { "420" });
            Console.WriteLine("AsignaEmpresa: 420");
            Console.WriteLine("EjecutarSQL: " + bridge.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error) + " " + Show(data) + " " + error);

            try
            {
                // The unknown provider makes the server fault. The fault arrives here as a
                // COMException whose message is the server's text, "Proveedor desconocido:
                // desconocido".
                midas.AS_GetRecords("desconocido", -1, out count, 0, "", ref parameters, ref ownerData);
            }
            catch (COMException e)
            {
                Console.WriteLine("Error del servidor: " + e.Message);
            }

            if (args.Length > 4)
            {
                Console.WriteLine("Reinicie el servidor de aplicaciones; se esperan " + args[4] + " segundos.");
                // int.Parse throws on text that is not a number, which ends the program before
                // Dispose runs.
                Thread.Sleep(int.Parse(args[4]) * 1000);
                try
                {
                    Console.WriteLine("AS_GetRecords tras reconectar: " + Show(midas.AS_GetRecords(provider, -1, out count, 0, null, ref parameters, ref ownerData)));
                }
                catch (Exception e)
                {
                    // A restarted stand-in has lost its rows: this fault, which the retry passes on
                    // unwrapped, comes from the new, logged-in session.
                    Console.WriteLine("AS_GetRecords tras reconectar: " + e.Message);
                }
            }

            // After Dispose, any further call on bridge fails with a COMException that names
            // ObjectDisposedException.
            bridge.Dispose();
            Console.WriteLine("Dispose: canal cerrado");
        }

        static string Show(object value)
        {
            if (value is DBNull)
                return "DBNull";
            object[] items = value as object[];
            // Arrays print as {a, b}, and a packet of rows joined by new lines prints on one line
            // with " | " between the rows; null prints as an empty string.
            return items != null ? "{" + string.Join(", ", items) + "}" : Convert.ToString(value).Replace("\n", " | ");
        }
    }
}
