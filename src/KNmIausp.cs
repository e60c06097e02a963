/*
 * Exposes a COM object that forwards each Midas IAppServer and IKNmIausp call to a session-based
 * WCF channel held in com. It turns COM values such as DBNull and single variants into the
 * object[] arguments the contract takes, and rethrows failures as COMException. Set_Appserver must
 * run first, because it saves the host and port and builds the channel. ProgramLogin saves its
 * input in g_data_in, and InicializaServer replays that input after rebuilding the channel when a
 * call hits a CommunicationException or TimeoutException. Some methods then retry their call once,
 * others only raise a COMException, and Dispose closes or aborts the channel.
 */
using System;
using KNmIauspBD.ServiceReference;
using KactusDiscovery;
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel;




namespace KNmIauspBD
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("A77A9093-DAD4-4EDF-9943-CD33A3AECB1C")]
    [ProgId("KNmIauspBD.KNmIausp")]
    [ComVisible(true)]
    public class KNmIausp : KNmIauspBD.IKNmIausp, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Inactivity text placed after the exception type name in the COMException raised for most
        /// timeouts and lost connections that are not retried.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Service proxy shared by every member. It stays null until Set_Appserver, so an earlier
        /// call ends in a NullReferenceException that the members' last handler rethrows as a
        /// COMException.
        /// </summary>
        KNmIauspBD.ServiceReference.IAppServerWcf com = null;

        /// <summary>
        /// Input of the latest ProgramLogin call, stored before that call is attempted.
        /// InicializaServer passes it back to ProgramLogin after reconnecting.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// This and g_Txterror receive the outputs of the replayed login, which InicializaServer
        /// reads to decide whether the reconnect succeeded.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Saved by Set_Appserver so that InicializaServer can rebuild the channel to the same
        /// endpoint.
        /// </summary>
        string g_host;
        string g_port;

        public KNmIausp()
        {
        }

        /// <summary>
        /// Both a lost connection and a timeout trigger one reconnect and a second attempt. A null
        /// result is returned as DBNull.Value, so the COM client sees a Null variant rather than an
        /// empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException, the service's own error reply, derives from CommunicationException.
            // Its handler therefore comes first, and such replies never trigger a reconnect.
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) { return DBNull.Value; }
                return result;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                // If the retried call fails again, the sibling handlers do not catch it, so it
                // leaves as the raw WCF exception. A failed login replay instead surfaces as the
                // COMException thrown by InicializaServer.
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) { return DBNull.Value; }
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) { return DBNull.Value; }
                return result;
            }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText becomes "" and a DBNull Params becomes "", so the contract always
            // gets a string and a non-null array element.
            if (CommandText == null) { CommandText = ""; }
            if (Params is DBNull) { Params = ""; }

            object[] pParams;

            // A Params that already holds a variant array is passed as is; any other value is
            // wrapped in a one-element array. For example, Params = 5 gives {5}, and a DBNull
            // Params gives {""}.
            if ((Params is Object[]) && !(Params is DBNull))
            {
                pParams = (object[])Params;
            }
            else
            {
                pParams = new object[1];
                pParams[0] = Params;
            }
            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                // Params is reset to "" after every successful call, so changes the service makes
                // to pParams do not reach the caller.
                Params = "";
                return result;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                // Same single reconnect-and-retry as AS_ApplyUpdates, used for both lost
                // connections and timeouts.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pData;
            // A non-DBNull Data must already be an object[]. This cast runs before the try, so any
            // other type escapes as an InvalidCastException rather than a COMException. DBNull
            // becomes the one-element array {""}.
            if (!(Data is DBNull))
            {
                pData = (object[])Data;
            }
            else
            {
                pData = new object[1];
                pData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, pData);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                // Only a lost connection is retried here. A timeout goes straight to a
                // COMException with the inactivity text, as in AS_GetProviderNames, AS_GetParams
                // and AS_RowRequest.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference straight through, so the value the service
                // returns replaces the caller's.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        /// <summary>
        /// AS_Execute never reconnects. A lost connection raises a COMException with the WCF
        /// message, and a timeout raises one with the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }


        /// <summary>
        /// Stores the endpoint and replaces com. InicializaServer calls this again with the stored
        /// values to reconnect.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;

            // Any earlier channel, often faulted after a lost connection, is aborted before it is replaced.
            if (com != null) { ((IClientChannel)com).Abort(); }
            // The channel is later cast to IClientChannel for Abort, Close and the state check, so
            // the proxy that ServiceWrapper returns has to implement that interface.
            com = new KactusDiscovery.ServiceWrapper<KNmIauspBD.ServiceReference.IAppServerWcf>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #region IKNmIausp Members


        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // g_data_in is set before the cast below, so it holds this input even when the
                // call fails, and a later reconnect replays it.
                g_data_in = p_data_in;
                // p_data_in must be an object[]. Any other type throws an InvalidCastException,
                // which the last handler rethrows as a COMException.
                object[] sFmCab = (object[])p_data_in;

                object[] pDataOut;

                int result = com.ProgramLogin(sFmCab, out pDataOut, out p_txtError);

                p_data_out = pDataOut;

                return result;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                // Unlike the other members, a lost connection or timeout is reported through the
                // outputs: result 0, the error text, and a boxed int 0 as p_data_out.
                // InicializaServer detects that int with its is-int test.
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
            catch (Exception ex) { throw new COMException(ex.Message); }
            
         }
        
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData;
            // DBNull input becomes {""}. Any other value must be an object[], and that cast sits
            // outside the try.
            if (pDataIN is DBNull)
            {
                pData = new object[1];
                pData[0] = "";
            }
            else
            {
                pData = (object[])pDataIN;
            }


            try
            {
                object[] pDataTmp;
                // Generic never reconnects. Lost connections and timeouts both become a
                // COMException holding the type name followed by the inactivity text.
                int result = com.Generic(pData, out pDataTmp);
                pDataOUT = pDataTmp;
                return result;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex) { throw new COMException(ex.GetType().FullName + Message); }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }
        

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // From here on, the COMException text separates the exception type name from the
                // message with two spaces.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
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
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Nothing is returned. Success is only the absence of an exception, and a
                // COMException is raised for every failure.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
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
            try
            {
                // pArrPrograma must be an object[]. The cast is inside the try, so another type
                // surfaces as a COMException, and pDataOUT is set only when the service call
                // returns.
                object[] parrPrograma = (object[])pArrPrograma;
                object[] pData;
                com.BuscarPathProgramaArreglo(parrPrograma, pStParams, pStTipUsua, pStCodUsua, out pData);
                pDataOUT = pData;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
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
            try
            {
                object[] pData = (object[])pDataIN;
                // The service's int is returned unchanged. Like AsignaEmpresa below, this method
                // does not reconnect on a lost connection or timeout.
                return com.GenerarRMT(pData);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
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
            try
            {
                object[] pData = (object[])pDataIN;
                com.AsignaEmpresa(pData);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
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
        /// EjecutarSQL is the only IKNmIausp member that reconnects and retries once, for both lost
        /// connections and timeouts. The cast is repeated in each handler because pData belongs to
        /// the try block's scope.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                object[] pTmp;
                int result = com.EjecutarSQL(pData, out pTmp, out pStError);
                pDataOUT = pTmp;
                return result;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                InicializaServer();
                // On the retry, pStError and pDataOUT come from the second call. If
                // InicializaServer throws, the error reaches the caller as that COMException,
                // without any output values.
                object[] pData = (object[])pDataIN;
                object[] pTmp;
                int result = com.EjecutarSQL(pData, out pTmp, out pStError);
                pDataOUT = pTmp;
                return result;

            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] pData = (object[])pDataIN;
                object[] pTmp;
                int result = com.EjecutarSQL(pData, out pTmp, out pStError);
                pDataOUT = pTmp;
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// procesar, progreso and LeerEscribirConfig share one shape: cast the input to object[],
        /// call the service, copy the array out, and raise a COMException on any failure without
        /// reconnecting.
        /// </summary>
        public int procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pData = (object[])pDataIn;
                object[] pTmp;
                int result = com.procesar(pData, out pTmp, out pStError);
                pDataOut = pTmp;
                return result;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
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

        public int progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pData = (object[])pDataIn;
                object[] pTmp;
                // pStError is filled only when the service answers. Connection problems appear as
                // a COMException, not through this output.
                int result = com.progreso(pData, out pTmp, out pStError);
                pDataOut = pTmp;
                return result;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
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

        public int LeerEscribirConfig(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pData = (object[])pDataIn;
                object[] pTmp;
                // Same pattern as procesar: the int result and the error text are passed back
                // unchanged from the service.
                int result = com.LeerEscribirConfig(pData, out pTmp, out pStError);
                pDataOut = pTmp;
                return result;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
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


        #endregion

        /// <summary>
        /// Called only from the communication and timeout handlers. When it returns normally, the
        /// calling handler repeats its own request once on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            // Set_Appserver stores the same host and port again and swaps in a new channel before
            // the login is replayed on it.
            Set_Appserver(g_host, g_port);

            // Login is replayed with the first caller's saved input; a result of 1, or the output 0 of
            // a lost connection, is treated as failure and its error text becomes the COMException message.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int) { throw new COMException(g_Txterror); }
        }

        /// <summary>
        /// A faulted WCF channel cannot be closed gracefully, because Close throws on it, so it is
        /// aborted instead. A channel in any other state is closed normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
