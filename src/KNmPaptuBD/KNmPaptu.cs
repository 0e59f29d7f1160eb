/*
 * Wraps a session-based WCF channel in a COM-creatable object, forwarding each IAppServer and
 * IKNmPaptu call and raising WCF faults, timeouts and other errors as COMException. Set_Appserver
 * stores host and port and builds the channel; ProgramLogin stores the login input;
 * InicializaServer replays both after a lost connection. Most IAppServer methods and EjecutarSQL
 * then repeat the failed call once, while the rest report the inactivity message. Array arguments
 * arrive as COM variants typed object and are cast to object[], and Dispose closes the channel or
 * aborts it if faulted.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KNmPaptuBD
{
    [ComVisible(true)]
    [ProgId("KNmPaptuBD.KNmPaptu")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("1B9A4E24-BE9B-4D96-82DF-EEAA4CC298EC")]
    public class KNmPaptu : IKNmPaptu, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The channel every forwarding method calls; it stays null until Set_Appserver runs, so a
        /// member called earlier hits a NullReferenceException, which its catch-all handler raises
        /// as a COMException.
        /// </summary>
        IAppServerWcfService com = null;
        /// <summary>
        /// Appended to the exception's type name when a call times out or, in the methods that do
        /// not retry, loses its connection; for example a timeout becomes the full type name
        /// followed by this text.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        //Guarda las credenciales con que se inicializa el componente//
        object g_data_in;
        /// <summary>
        /// g_data_in, set by every ProgramLogin call, is what InicializaServer sends again;
        /// g_data_out receives that re-login's output and is the integer 0 when the re-login lost
        /// its connection or timed out.
        /// </summary>
        object g_data_out;
        /// <summary>
        /// Error text from the last re-login, raised by InicializaServer as the COMException
        /// message when that login fails.
        /// </summary>
        string g_Txterror;
        /// <summary>
        /// Host and port are kept so InicializaServer can rebuild the channel to the same server
        /// after a lost connection.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// COM activation uses this parameterless constructor; it builds no channel, so com stays
        /// null until Set_Appserver.
        /// </summary>
        public KNmPaptu()
        {
        }

        /// <summary>
        /// Rebuilds the channel to the stored address and logs in again with the input of the last
        /// ProgramLogin, so a session exists before a retried call. Because ProgramLogin stores its
        /// input in g_data_in, this re-login writes the same value back.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // A login result of 1, or a lost connection (g_data_out is then the integer 0), is
            // treated as failure and its text is raised to the COM caller.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
            {
                // After a lost connection g_Txterror holds the exception's message; after a
                // rejected login it holds the server's text.
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Must be called before any other member; it aborts the previous channel before replacing
        /// it.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port; 

            if (com != null)
                ((System.ServiceModel.IClientChannel)(com)).Abort();
            // Only the wrapper's Channel is kept; Dispose and the next Set_Appserver cast it to
            // IClientChannel to close or abort it.
            com = new ServiceWrapper<IAppServerWcfService>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IAppServer Members

        /// <summary>
        /// On a lost connection this logs in again and sends the same Delta once more; an error in
        /// that second attempt escapes unwrapped, not as a COMException. A timeout is reported with
        /// the inactivity message, since the server may already have applied the Delta.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is handed to COM as DBNull.Value, which interop passes as a null
                // variant rather than a null reference.
                return retorno == null ? DBNull.Value : retorno;
            }
            catch (System.ServiceModel.FaultException fault)
            {
                // A fault carries the server's own error, so only its message is passed on,
                // without the exception type name.
                throw new COMException(fault.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return retorno == null ? DBNull.Value : retorno;
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Any other failure, such as an invalid cast, reports the full type name joined
                // directly to the message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments first: a null CommandText becomes empty, DBNull Params
        /// becomes an empty string, and a non-array Params is wrapped in a one-element array, so a
        /// single value 5 is sent as { 5 } and DBNull as { "" }. Unlike the other retrying methods,
        /// a timeout here also triggers a re-login and a second call, and errors from either second
        /// call escape unwrapped.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut,
            int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] param;
            if (Params is object[] && !(Params is DBNull))
                param = (object[])Params;
            else
            {
                param = new object[1];
                param[0] = Params;
            }
            try
            {
                object Retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                // Params is set to an empty string instead of the returned param array, so
                // parameter values sent back by the server do not reach the COM caller.
                Params = "";
                return Retorno;

            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object Retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return Retorno;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object Retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return Retorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// DBNull Data is sent as { "" }; any other value is cast to object[] before the try, so a
        /// non-array value escapes as InvalidCastException rather than a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] param;
            if (!(Data is DBNull))
                param = (object[])Data;
            else
            {
                param = new object[1];
                param[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, param);
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // After the re-login the request is sent once more; an error from this second call
                // leaves the method unwrapped.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, param);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// With no arguments to prepare, the method is a plain forward with the shared retry-once
        /// handling for a lost connection.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData goes by reference, so the value the server returns replaces the caller's, on
        /// the retry as well.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is forwarded as given, without the DBNull substitution the data methods apply; a
        /// lost connection triggers one re-login and retry.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other IAppServer methods, a lost connection is not retried: the
        /// CommunicationException's own message is raised and the command is not sent again.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (System.ServiceModel.CommunicationException communication)
            {
                throw new COMException(communication.Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region KNmPaptu Members

        /// <summary>
        /// Returns the server's result code and output array. A lost connection or a timeout does
        /// not throw here but returns 0, sets p_data_out to the integer 0 and puts the exception's
        /// message in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so even an input that fails the cast becomes the
                // credentials InicializaServer later replays.
                g_data_in = p_data_in;
                object[] data_in = (object[])p_data_in;
                object[] data_out;
  
                int intValue = com.ProgramLogin(data_in, out data_out, out p_txtError);
                p_data_out = data_out;

                return intValue;
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (System.ServiceModel.CommunicationException communication)
            {
                p_data_out = 0;
                p_txtError = communication.Message;
                return 0;
            }
            catch (System.TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as { "" }; any other value is cast to object[] before the try, so a
        /// wrong type escapes as InvalidCastException. A lost connection is not retried but
        /// reported with the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] paramIn;
            if (pDataIN is DBNull)
            {
                paramIn = new object[1];
                paramIn[0] = "";
            }
            else
                paramIn = (object[])pDataIN;

            try
            {
                object[] paramOut;
                int result = com.Generic(paramIn, out paramOut);
                pDataOUT = paramOut;
                return result;
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (System.ServiceModel.CommunicationException communication)
            {
                throw new COMException(communication.GetType().FullName + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
 
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after logging in again on connection loss; the repeated cast and call sit
        /// outside any handler, so a second failure escapes unwrapped. A timeout is reported with the
        /// inactivity message, since the server may already have run the statement.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {

                // This cast is inside the try, so a non-array input is raised as a COMException,
                // unlike the cast in Generic.
                object[] paramIn = (object[])pDataIN;
                object[] paramOut;
                int result = com.EjecutarSQL(paramIn, out paramOut, out pStError);
                pDataOUT = paramOut;
                return result;
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object[] paramIn = (object[])pDataIN;
                object[] paramOut;
                int result = com.EjecutarSQL(paramIn, out paramOut, out pStError);
                pDataOUT = paramOut;
                return result;
            }
            catch (System.TimeoutException te)
            {
                // These messages put two spaces between the type name and the text, unlike the
                // IAppServer methods.
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
 
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// A faulted channel cannot be closed gracefully, so it is aborted; otherwise Close ends
        /// the session. com is not reset, so it still holds the closed channel afterwards.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)(com)).State == CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)(com)).Abort();
                else
                    ((System.ServiceModel.IClientChannel)(com)).Close();
            }
        }

        #endregion

        #region IKNmPaptu Members

        /// <summary>
        /// Returns the server's date and time. Neither this nor the methods after it retry: a lost
        /// connection is reported with the inactivity message exactly like a timeout.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (System.ServiceModel.CommunicationException communication)
            {
                throw new COMException(communication.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion
        #region IKNmPaptu Members


        /// <summary>
        /// Returns nothing on success; only errors come back, wrapped as in BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {

            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (System.ServiceModel.CommunicationException communication)
            {
                throw new COMException(communication.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion
        #region IKNmPaptu Members


        /// <summary>
        /// The program array is cast inside the try, so a non-array input is raised as a
        /// COMException; the returned array is handed back typed object for COM.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {

                object[] param1 = (object[])pArrPrograma;
                object[] param2;
                com.BuscarPathProgramaArreglo(param1, pStParams, pStTipUsua, pStCodUsua, out param2);
                pDataOUT = param2;
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (System.ServiceModel.CommunicationException communication)
            {
                throw new COMException(communication.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion
        #region IKNmPaptu Members


        /// <summary>
        /// The input cast happens inside the try, so a wrong type is raised as a COMException; the
        /// server's integer result is returned unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {

                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (System.ServiceModel.CommunicationException communication)
            {
                throw new COMException(communication.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion

        #region IKNmPaptu Members


        /// <summary>
        /// Sends the input array and returns nothing; errors are wrapped the same way as in the
        /// other methods that do not retry.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (System.ServiceModel.CommunicationException communication)
            {
                throw new COMException(communication.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        #endregion
    }
}
