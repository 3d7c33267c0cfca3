/*
 * Exposes a WCF session service to COM clients as a Midas IAppServer plus the IAppServerBridge
 * operations, forwarding each call through the one channel held in com. Set_Appserver must run
 * first to build that channel, and ProgramLogin opens the session. Both record their inputs so
 * InicializaServer can rebuild the channel and replay the login. Every method turns server faults
 * into a COMException carrying the fault text. Several methods reconnect once and repeat the call
 * after a communication error, while timeouts and other failures become COMExceptions. Dispose
 * closes or aborts the channel.
 */
namespace KGnLgepxBD
{
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using Midas;

    /// <summary>
    /// AutoDual exposes the class's own public members through a dual COM interface, and COM
    /// clients create the object by its ProgId. The Guid is its class identity, so changing it or
    /// the ProgId breaks registered clients.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual),
    Guid("19876B68-C335-4F1C-8CFF-AEEE20AF9C10"),
    ComVisible(true), ProgId("KGnLgepxBD.KGnLgepx")]
    public class KGnLgepx : IAppServerBridge, IAppServer, IDisposable
    {
        #region KactusDiscovery

        /// <summary>
        /// Appended after the exception type name to the COMException text when a call fails by
        /// communication error or timeout and is not retried.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #endregion

        #region Variables Globales

        /// <summary>
        /// WCF channel to the session service, null until Set_Appserver runs. Every forwarding
        /// method dereferences it inside its try, so calls made before Set_Appserver come back as
        /// COMException through the general catch.
        /// </summary>
        KGnLgepxBD.ServiceReference.IKGnLgepxWCF com;

        /// <summary>
        /// Last login input from ProgramLogin; InicializaServer resends it to reopen the session
        /// after a reconnect.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the reply and error text of that replayed login; g_Txterror becomes the
        /// COMException message when the replay returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Endpoint arguments saved by Set_Appserver so InicializaServer can rebuild the channel
        /// with the same values.
        /// </summary>
        string g_server;
        string g_service;
        #endregion

        /// <summary>
        /// Creates no channel; callers must call Set_Appserver and then ProgramLogin before the
        /// other methods.
        /// </summary>
        public KGnLgepx()
        {
        }


        /// <summary>
        /// Rebuilds the channel from the saved server and service, aborting the old one, then
        /// replays the saved login; a return of 1 throws with the server's error text. If the
        /// replayed login itself hits a communication error or timeout, ProgramLogin returns 0
        /// instead of throwing, so no exception is raised here and the caller's retry runs on the
        /// new channel.
        /// </summary>
        private void InicializaServer()
        {
            
            Set_Appserver(g_server, g_service);
            if (ProgramLogin(g_data_in, out  g_data_out, out  g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }


        #region Metodos List Midas.IAppServer

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object ToReceiveApply=com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply becomes DBNull.Value, which COM marshals as a Null variant instead
                // of an Empty one.
                if(ToReceiveApply==null)
                    return System.DBNull.Value;
                return ToReceiveApply;
                
            }
            catch (System.ServiceModel.FaultException s)
            {
                // FaultException derives from CommunicationException, so it is caught first:
                // server-reported faults are rethrown with their text and never trigger the
                // reconnect below.
                throw new COMException(s.Message);
            }
            #region KactusDiscovery

            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and replays the login, then sends the delta once more. This retry
                // sits outside the try, so its own failures reach the COM caller unwrapped instead
                // of as COMException.
                InicializaServer();
                object ToReceiveApply=com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if(ToReceiveApply==null)
                    return System.DBNull.Value;
                return ToReceiveApply;
            }
            catch (System.TimeoutException fe)
            {
                // Not retried: the server may have applied the delta before the timeout.
                throw new COMException(fe.GetType().FullName + Message);
            }

            #endregion
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if(Params is System.DBNull)
                Params = "";
            // The contract takes Params as object[], so the variant is normalised: an array passes
            // through, while DBNull (already turned into "") or any scalar is wrapped in a
            // one-element array. For example, Params = 7 gives p = {7} and DBNull gives p = {""}.
            object[] p;
            //CR0370 --- 19/04/2016 Se corrige parametro params que no se pueda transalar a xml en .net
            if (Params is object[] && (Params is System.DBNull == false))
                p = (object[])Params;
            else
            {
                p = new object[1];
                p[0] = Params;
            }
            
            //fin CR0370
            try
            {            
                object aRecibidoGR=com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref  p, ref  OwnerData);
                // Params is reset to "" instead of receiving p, so parameter values the service
                // returns in p are not passed back to the COM caller.
                Params = "";
                return aRecibidoGR;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            #region KactusDiscovery

            catch (System.ServiceModel.CommunicationException)
            {

                InicializaServer();
                object aRecibidoGR=com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref  p, ref  OwnerData);
                Params = "";
                return (aRecibidoGR);
            }
            catch (System.TimeoutException)
            {
                // Unlike the other methods, a timeout here is handled like a communication error:
                // reconnect, replay the login, and repeat the request once.
                InicializaServer();
                
                object aRecibidoGR=com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref  p, ref  OwnerData);
                Params = "";
                return aRecibidoGR;
            }
            #endregion
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            object[] _options;
            // A DBNull Data becomes {""}. Any other value is cast to object[] outside the try, so
            // a non-array variant throws InvalidCastException directly rather than a COMException.
            if (!(Data is System.DBNull))
                _options = (object[])Data;
            else
            {
                _options = new object[1];
                _options[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, _options);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            #region KactusDiscovery

            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, _options);
            }
            catch (System.TimeoutException fe)
            {
                throw new COMException(fe.GetType().FullName + Message);
            }

            #endregion
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates, a communication error reconnects and repeats the call once, while
        /// a timeout is reported with the inactivity text and not retried.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            #region KactusDiscovery

            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException fe)
            {
                throw new COMException(fe.GetType().FullName + Message);
            }
            #endregion
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference, so values the service returns in it reach the
                // COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            #region KactusDiscovery

            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException fe)
            {
                throw new COMException(fe.GetType().FullName + Message);
            }

            #endregion
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Forwards a row-level request; after a communication error it reconnects and resends
        /// once, as AS_GetParams does.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref  object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            #region KactusDiscovery

            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException fe)
            {
                throw new COMException(fe.GetType().FullName + Message);
            }

            #endregion
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            #region KactusDiscovery

            catch (System.ServiceModel.CommunicationException fe)
            {
                // Unlike the other AS_ methods, a communication error is not retried here; it is
                // reported with the inactivity text.
                throw new COMException(fe.GetType().FullName + Message);
            }
            catch (System.TimeoutException fe)
            {
                throw new COMException(fe.GetType().FullName + Message);
            }
            #endregion
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }
        #endregion //Metodos List Midas.IAppServer

        #region Metodos List IAppServerBridge
        //1
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is saved before the call, even if the login then fails, so
                // InicializaServer replays the most recent login attempt.
                g_data_in = p_data_in;
                object[] out1;
                // The cast is inside the try, so a non-array input is reported as a COMException
                // carrying only the cast error's message.
                int ret = com.ProgramLogin((object[])p_data_in, out out1, out p_txtError);
                p_data_out = out1;
                return ret;
            }
            catch (System.ServiceModel.FaultException s)
            {
                throw new COMException(s.Message);
            }
            #region KactusDiscovery

            catch (System.ServiceModel.CommunicationException c)
            {
                // Connection failures do not throw. p_data_out is set to a boxed 0, the error text
                // to the exception message, and 0 is returned, so callers must read p_txtError;
                // InicializaServer treats only a return of 1 as failure.
                p_data_out = 0;
                p_txtError = c.Message;
                return 0;
            }
            catch (System.TimeoutException t)
            {
                p_data_out = 0;
                p_txtError = t.Message;
                return 0;
            }
            #endregion
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        //2
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] p;
            // DBNull input is sent as {""}, the same substitution AS_DataRequest makes; a
            // non-array input throws InvalidCastException before the try.
            if (pDataIN is DBNull)
            {
                p = new object[1];
                p[0] = "";
            }
            else
            {
                p = (object[])pDataIN;
            }

            try
            {
                
                object[] pDataOUT1;
                int ret = com.Generic(p, out pDataOUT1);
                pDataOUT = pDataOUT1;
                return ret;
            }
            catch (System.ServiceModel.FaultException s)
            {
                throw new COMException(s.Message);
            }
            #region KactusDiscovery

            catch (System.ServiceModel.CommunicationException c)
            {
                // Generic is not retried after a communication error; the failure goes to the
                // caller with the inactivity text.
                throw new COMException(c.GetType().FullName + Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }

            #endregion
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        //3
        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Of the remaining bridge methods, only EjecutarSQL reconnects on failure; this
                // one and the next four report every failure as a COMException.
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException s)
            {
                throw new COMException(s.Message);
            }
            #region KactusDiscovery

            catch (System.ServiceModel.CommunicationException c)
            {
                // These messages separate the type name from the text with two spaces, unlike the
                // AS_ methods above, which join them directly.
                throw new COMException(c.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }

            #endregion
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        //4
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException s)
            {
                throw new COMException(s.Message);
            }
            #region KactusDiscovery

            catch (System.ServiceModel.CommunicationException c)
            {
                throw new COMException(c.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }

            #endregion
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        //5
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] out1;
                // pArrPrograma must hold an object[]. The typed out array is assigned to pDataOUT
                // only when the call returns normally.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out out1);
                pDataOUT = out1;
            }
            catch (System.ServiceModel.FaultException s)
            {
                throw new COMException(s.Message);
            }
            #region KactusDiscovery

            catch (System.ServiceModel.CommunicationException c)
            {
                throw new COMException(c.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            #endregion
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        //6
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The cast to object[] is inside the try, so a wrong input type also comes back as
                // a COMException.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException s)
            {
                throw new COMException(s.Message);
            }
            #region KactusDiscovery

            catch (System.ServiceModel.CommunicationException c)
            {
                throw new COMException(c.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            #endregion
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        //7
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Returns nothing; success is signalled only by the absence of a COMException.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException s)
            {
                throw new COMException(s.Message);
            }
            #region KactusDiscovery

            catch (System.ServiceModel.CommunicationException c)
            {
                throw new COMException(c.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            #endregion
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        //8  string to Object
        public int EjecutarSQL(object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] out1;
                // The outcome of the statement comes back in the return code and pStError from the
                // service; only transport, server or cast failures raise exceptions here.
                int ret = com.EjecutarSQL((object[])pDataIN,out out1, out pStError);
                pDataOUT = out1;
                return ret;
            }
            catch (System.ServiceModel.FaultException s)
            {
                throw new COMException(s.Message);
            }
            #region KactusDiscovery

            catch (System.ServiceModel.CommunicationException)
            {
                // A communication error reconnects, replays the login and sends the statement
                // again once; exceptions from this retry are not wrapped.
                InicializaServer();
                object[] out1;
                int ret = com.EjecutarSQL((object[])pDataIN,out out1, out pStError);
                pDataOUT = out1;
                return ret;
            }
            catch (System.TimeoutException t)
            {
                // Not retried: the server may have run the statement before the timeout.
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            #endregion
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion//Metodos List IAppServerBridge

        public void Set_Appserver(string server, string service)
        {
            // Saved before the channel is replaced so InicializaServer can later rebuild it with
            // the same endpoint values.
            g_server = server;
            g_service = service;
            // The previous channel is aborted, not closed, because Close on a faulted channel throws.
            if (com != null)
                ((IClientChannel)com).Abort();
            // Only the channel is built here. InicializaServer follows this with the saved login,
            // while first-time callers must call ProgramLogin themselves.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKGnLgepxWCF>(server, service).Channel;
        }

        #region KactusDiscovery

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #endregion
        #region IDispossable Members

        /// <summary>
        /// Ends the session channel: a faulted channel is aborted and any other is closed, which
        /// lets WCF shut the session down in order. com still refers to the disposed channel
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else

                    ((IClientChannel)com).Close(); 
        }
        #endregion
    }
}
