// Does the COM client's part, as the Delphi program would: creates KNmSuspgBD.KNmSuspg and calls
// each operation once through IKNmSuspg and Midas.IAppServer.
// Usage: mono ComClient.exe HOST PORT USER PASSWORD
using System;
using System.Runtime.InteropServices;
using System.Text;
using KNmSuspgBD;

namespace ComClient
{
    static class Program
    {
        /// <summary>
        /// Runs one call and prints its result under the operation's name. A COMException is
        /// printed in place of the result, so the remaining operations still run; any other
        /// exception ends the program.
        /// </summary>
        static void Show(string operation, Func<object> call)
        {
            try
            {
                Console.WriteLine(operation + ": " + Text(call()));
            }
            catch (COMException ex)
            {
                Console.WriteLine(operation + ": COMException: " + ex.Message);
            }
        }

        /// <summary>
        /// Formats a result for printing. Object arrays are formatted element by element, so {
        /// "ana", 5 } prints as [ana, 5]. Byte arrays are decoded as UTF-8 text, and null and
        /// DBNull are printed by name.
        /// </summary>
        static string Text(object value)
        {
            object[] array = value as object[];
            byte[] packet = value as byte[];
            return array != null ? "[" + string.Join(", ", Array.ConvertAll(array, Text)) + "]"
                : packet != null ? "packet \"" + Encoding.UTF8.GetString(packet) + "\""
                : value == null ? "null" : value is DBNull ? "DBNull" : value.ToString();
        }

        static void Main(string[] args)
        {
            KNmSuspg bridge = new KNmSuspg();
            IKNmSuspg suspg = bridge;
            Midas.IAppServer appServer = bridge;
            // User and password in one object array, the login data passed as pDataIN to each
            // operation that takes it.
            object login = new object[] { args[2], args[3] };
            object owner = null, dataOut;
            string error;
            int count;
            // The UTF-8 bytes of "row of " plus the user. They are sent as the delta to
            // AS_ApplyUpdates and as the row to AS_RowRequest.
            byte[] delta = Encoding.UTF8.GetBytes("row of " + args[2]);

            // Must come first: the tests show a call made before Set_Appserver raising
            // COMException. ProgramLogin follows because the server refuses most calls from a
            // session that has not logged in.
            suspg.Set_Appserver(args[0], args[1]);
            Show("ProgramLogin", () => suspg.ProgramLogin(login, out dataOut, out error) + " " + Text(dataOut) + " '" + error + "'");
            Show("BuscarFechaServidor", () => suspg.BuscarFechaServidor());
            Show("Generic", () => suspg.Generic(login, out dataOut) + " " + Text(dataOut));
            // Operations that return nothing give "sent", so Show prints once the call comes back
            // without error.
            Show("ActualizarSalidas", () => { suspg.ActualizarSalidas(args[2]); return "sent"; });
            Show("BuscarPathProgramaArreglo", () => { suspg.BuscarPathProgramaArreglo(login, args[2], "U", args[3], out dataOut); return dataOut; });
            Show("GenerarRMT", () => suspg.GenerarRMT(login));
            Show("AsignaEmpresa", () => { suspg.AsignaEmpresa(login); return "sent"; });
            Show("EjecutarSQL", () => suspg.EjecutarSQL(login, out dataOut, out error) + " " + Text(dataOut) + " '" + error + "'");
            // owner is one variable passed by ref to every AS_ call, so whatever one call leaves
            // in it is sent with the next.
            Show("AS_ApplyUpdates", () => Text(appServer.AS_ApplyUpdates(args[2], delta, -1, out count, ref owner)) + " errors " + count);
            Show("AS_GetRecords", () =>
            {
                // DBNull as Params. The tests show the bridge sending it as one empty string and
                // setting the variable to "" afterwards.
                object parameters = DBNull.Value;
                return Text(appServer.AS_GetRecords(args[2], -1, out count, 0, null, ref parameters, ref owner)) + " records " + count;
            });
            Show("AS_GetProviderNames", () => appServer.AS_GetProviderNames());
            Show("AS_GetParams", () => appServer.AS_GetParams(args[2], ref owner));
            Show("AS_RowRequest", () => appServer.AS_RowRequest(args[2], delta, 0, ref owner));
            Show("AS_DataRequest", () => appServer.AS_DataRequest(args[2], login));
            Show("AS_Execute", () =>
            {
                object parameters = args[3];
                appServer.AS_Execute(args[2], "EXECUTE " + args[2], ref parameters, ref owner);
                return "sent";
            });
            // The tests show that a call made after Dispose raises COMException.
            bridge.Dispose();
        }
    }
}
