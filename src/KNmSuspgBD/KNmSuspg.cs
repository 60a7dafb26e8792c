/*
 * Exposes a COM object that passes each COM call on to a WCF service channel. It converts
 * COM-style arguments (DBNull, single values, untyped arrays) into the object[] shapes the service
 * contract expects and turns WCF failures into COMException. Set_Appserver must be called first to
 * record host and port and build the channel; ProgramLogin then records its input so the session
 * can be replayed. Seven methods reconnect once: on a CommunicationException, and in three of them
 * also on a TimeoutException, InicializaServer rebuilds the channel from the stored endpoint,
 * repeats the login with the stored data, and the call is sent again. Dispose closes the channel,
 * or aborts it when it is faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusComBridge.ServiceReference;
using KactusDiscovery;

namespace KNmSuspgBD
{
    /// <summary>
    /// Registered for COM with a fixed class GUID and ProgID; AutoDual gives COM clients a dual
    /// class interface covering every public member, including the IAppServer methods and Dispose,
    /// for early or late binding.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmSuspgBD.KNmSuspg")]
    [Guid("11BFABFA-4623-40E3-86DE-FF963AB89317")]
    public class KNmSuspg : IKNmSuspg, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Service channel used by every call; it stays null until Set_Appserver runs, so any
        /// earlier call fails, and it is replaced whenever InicializaServer reconnects.
        /// </summary>
        IKactusWcfService com;
        /// <summary>
        /// Notice appended after the exception type name when a call is given up for a lost
        /// connection or timeout; it tells the user the inactivity time was exceeded and asks them
        /// to log in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Input of the last ProgramLogin call, kept so InicializaServer can repeat the login on a
        /// fresh channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the output and error text of the login replayed by InicializaServer; g_Txterror
        /// becomes the exception message when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint recorded by Set_Appserver and reused by InicializaServer to build a replacement
        /// channel.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// COM activation creates the object through this parameterless constructor; no channel
        /// exists until Set_Appserver is called.
        /// </summary>
        public KNmSuspg()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored host and port, aborting the old one, then repeats
        /// ProgramLogin with the stored input. Only a return of 1 counts as a failed login. A lost
        /// connection or timeout during the replay makes ProgramLogin return 0, so no exception is
        /// raised here and the caller simply sends its call again.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// A null result is returned as DBNull.Value so the COM caller receives a Null variant
        /// instead of Empty. FaultException is handled before CommunicationException because it
        /// derives from it; C# rejects the reverse order.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object rta;

            try
            {
                rta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (rta == null)
                {
                    return DBNull.Value;
                }
                return rta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The session is rebuilt and the call sent once more; an exception from this
                // second attempt is not caught by the sibling handlers and reaches the caller
                // unwrapped.
                InicializaServer();
                rta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (rta == null)
                {
                    return DBNull.Value;
                }
                return rta;
            }
            catch (TimeoutException)
            {
                // Timeouts get the same single reconnect and retry here, unlike most other
                // methods, which report them with the inactivity notice.
                InicializaServer();
                rta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (rta == null)
                {
                    return DBNull.Value;
                }
                return rta;
            }
            catch (Exception ex)
            {
                // Any other failure, such as a call made before Set_Appserver, becomes a
                // COMException whose text is the exception type name directly followed by its
                // message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Normalises the COM arguments: a null command becomes an empty string, and Params always
        /// reaches the service as an object[]. Example: DBNull becomes "" and then { "" }, the
        /// value 5 becomes { 5 }, and an array passes through unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object resultado = null;

            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] pParams;
            if (Params is object[])
            {
                pParams = (object[])Params;
            }
            else
            {
                pParams = new object[] { Params };
            }

            try
            {
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                // The caller's by-ref Params is reset to an empty string after the call; whatever
                // the service returned in pParams is not passed back.
                Params = "";
                return resultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// A non-DBNull Data must be an object[]. The cast sits outside the try, so any other value
        /// throws InvalidCastException straight to the caller rather than a COMException. DBNull is
        /// sent as { "" }.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pData;

            if (!(Data is DBNull))
            {
                pData = (object[])Data;
            }
            else
            {
                pData = new object[] { "" };
            }

            try
            {
                return com.AS_DataRequest(ProviderName, pData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pData);
            }
            catch (TimeoutException ex)
            {
                // Timeouts are not retried here; the message is the exception type name followed
                // by the inactivity notice.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same handling as AS_DataRequest: one reconnect and retry on a lost connection, and
        /// timeouts reported with the notice.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData travels by reference both ways; the retry after a reconnect passes the same
        /// variable again.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other IAppServer methods, no reconnect is attempted: a lost connection is
        /// reported with its WCF message, and a timeout with the inactivity notice.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        #region "Métodos"


        /// <summary>
        /// The input is stored in g_data_in before the cast, so even a value that then fails the
        /// object[] cast replaces the data InicializaServer replays. The result code comes from the
        /// service unchanged.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            Object[] l_data_out;
            int rta;

            try
            {
                g_data_in = p_data_in;
                Object[] l_data_in = ((object[])p_data_in);
                rta = com.ProgramLogin(l_data_in, out l_data_out, out p_txtError);
                p_data_out = l_data_out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A lost connection or timeout is not raised. The method returns 0, with the boxed
                // integer 0 as output and the WCF message as error text, which InicializaServer
                // does not treat as a failed login.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
            return rta;
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] l_data_out;
            object[] l_data_in;
            int rta;

            // DBNull is sent as { "" }; any other value must be an object[], and because this cast
            // precedes the try, a wrong type escapes as InvalidCastException rather than
            // COMException.
            l_data_in = pDataIN is DBNull? new object[] { "" } : (object[])pDataIN;

            try
            {
                rta = com.Generic(l_data_in, out l_data_out);
                pDataOUT = l_data_out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Lost connections and timeouts are not retried here; both report the exception
                // type name followed by the inactivity notice.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            return rta;
        }

        public System.DateTime BuscarFechaServidor()
        {
            DateTime rta;

            try
            {
                rta = com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // From here on the type name and the text are separated by two spaces, for example
                // "System.TimeoutException  " followed by the notice.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            return rta;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            object[] l_data_in;
            object[] l_data_out;

            try
            {
                // The cast is inside the try, so input that is not an object[] is reported as a
                // COMException starting with the InvalidCastException type name.
                l_data_in = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(l_data_in, pStParams, pStTipUsua, pStCodUsua, out l_data_out);
                pDataOUT = l_data_out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            object[] l_data_in;
            int rta = 0;

            try
            {
                l_data_in = (object[])pDataIN;
                // The service's code is returned unchanged; every failure, including a wrong input
                // type, leaves as a COMException.
                rta = com.GenerarRMT(l_data_in);
                return rta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            object[] l_data_in;
            try
            {
                l_data_in = (object[])pDataIN;
                com.AsignaEmpresa(l_data_in);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Lost connections and timeouts get one reconnect and retry, as in AS_ApplyUpdates; a
        /// failure of that retry is not wrapped.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] l_data_in;
            object[] l_data_out;
            int rta;

          

            try
            {
                l_data_in = (object[])pDataIN;
                rta = com.EjecutarSQL(l_data_in, out l_data_out, out pStError);
                pDataOUT = l_data_out;
                return rta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The input is cast again because l_data_in is not definitely assigned inside a
                // catch block. The retry also assigns pDataOUT and pStError, which the out
                // parameters require before the method returns.
                l_data_in = (object[])pDataIN;
                rta = com.EjecutarSQL(l_data_in, out l_data_out, out pStError);
                pDataOUT = l_data_out;
                return rta;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                l_data_in = (object[])pDataIN;
                rta = com.EjecutarSQL(l_data_in, out l_data_out, out pStError);
                pDataOUT = l_data_out;
                return rta;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        #region Methods OF Appserver

        /// <summary>
        /// Stores the endpoint values and creates a new channel, aborting any earlier one, which a
        /// reconnect finds faulted or with its connection lost.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            // Kept so InicializaServer can rebuild the channel with the same endpoint after a lost
            // connection or timeout.
            g_host = host;
            g_port = port;
            if (com != null)
            {
                (com as ICommunicationObject).Abort();
            }
            com = new ServiceWrapper<IKactusWcfService>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Does nothing when Set_Appserver was never called and no channel exists.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Close throws on a faulted WCF channel, so a channel in that state is aborted
                // instead.
                if ((com as ICommunicationObject).State == CommunicationState.Faulted)
                {
                    (com as ICommunicationObject).Abort();
                    return;
                }

                (com as ICommunicationObject).Close();
            }

        }
    }
}
