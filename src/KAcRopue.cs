/*
 * Exposes a remote WCF service to COM clients. Each public method forwards its call over the
 * channel held in com, turns COM variants such as DBNull and boxed arrays into object[] arguments,
 * and turns most caught exceptions into a COMException. Set_Appserver must run first because it
 * creates the channel; before that, com is null and most calls end in their general catch.
 * ProgramLogin keeps its input in g_data_in, so InicializaServer can rebuild the channel from the
 * saved Set_Appserver values and log in again. After a communication or timeout failure, some
 * methods reconnect and resend, some reconnect and raise, and others only raise.
 */
using System;
using System.Runtime.InteropServices;
using KAcRopueBD.ServiceReference;
using KactusDiscovery;
using System.ServiceModel;


namespace KAcRopueBD
{
    /// <summary>
    /// AutoDual exposes a class interface to both late-bound and early-bound COM clients, and the
    /// ProgId lets COM clients create the object by name; the fixed Guid keeps the class identity
    /// stable across registrations.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("32F7A760-83EF-41FF-9615-8892C42B89BE")]
    [ProgId("KAcRopueBD.KAcRopue")]
    public class KAcRopue : IKAcRopue, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Proxy for the remote service, replaced on every Set_Appserver call; the code casts it to
        /// IClientChannel to abort or close it, so the Channel object it comes from must implement
        /// that interface.
        /// </summary>
        IKAcRopueWCF com;
               

        /// <summary>
        /// Last input passed to ProgramLogin; InicializaServer sends it again to log in on a fresh
        /// channel, and if no login has happened yet it is null and goes out as a null array.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the output and error text of the login repeated by InicializaServer; only
        /// g_Txterror is read, as the message of the COMException raised when that login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Endpoint arguments saved by Set_Appserver so InicializaServer can build the same channel
        /// again after a failure.
        /// </summary>
        string  g_valueA;
        string g_valueB;

        /// <summary>
        /// Inactivity text for users, appended to the exception type name when a call fails with a
        /// communication or timeout error; the AS_ methods and Generic join the two with no
        /// separator, the later methods with two spaces.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM activation needs this public parameterless constructor; the object has no channel
        /// until Set_Appserver is called.
        /// </summary>
        public KAcRopue()
        {
        }

        /// <summary>
        /// Reconnects after a dropped or timed-out channel: it rebuilds the channel from the saved
        /// endpoint values, then repeats the last login on it before the caller resends or raises.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // A result of 1 is taken as a failed login. ProgramLogin returns 0 instead of throwing
            // when the new channel also fails to communicate, so that case does not throw here.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores the endpoint values and replaces the channel; it is both the public entry that
        /// must precede other calls and the first step of every reconnect.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // Each call opens a new channel; the old one is aborted, as it may have lost its connection.
            if (com != null) ((System.ServiceModel.IClientChannel)(com)).Abort();
            // The contract requires a session, so a new channel starts a new server session; this
            // is why InicializaServer logs in again right after calling this.
            com = new ServiceWrapper<IKAcRopueWCF>(valueA, valueB).Channel;
        }

        #region IAppServer Members

        /// <summary>
        /// After a lost connection or a timeout the channel is reopened, but the Delta is not resent:
        /// the first attempt may have reached the server, so the failure is raised.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object objR;
            try
            {
                objR = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull so the COM client receives a Null variant
                // rather than an empty one.
                return objR == null ? System.DBNull.Value : objR;
            }
            catch (FaultException ext)
            {
                // Server-side faults keep only their own message, without the exception type name
                // that the other branches add.
                throw new System.Runtime.InteropServices.COMException(ext.Message);
            }
            catch (CommunicationException ext)
            {
                // If the repeated login returns 1, InicializaServer raises its own COMException
                // and the one below is never reached.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + Message);
            }
            catch (TimeoutException ext)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + Message);
            }
            catch (Exception ext)
            {
                // Any other error, including a null channel before Set_Appserver, reaches the
                // client as the type name followed directly by the message.
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + ext.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // COM callers may pass null for CommandText or DBNull for Params; both become empty
            // strings before the call.
            if (CommandText == null) CommandText = "";
            if (Params is System.DBNull) Params = "";
            Object[] PamIN;
            // Params is always sent as an array: an array passes through unchanged and any other
            // value is wrapped, so DBNull becomes {""}, 5 becomes {5} and null becomes {null}.
            if (Params is object[]) PamIN = (object[])Params;
            else
            {
                PamIN = new Object[1];
                PamIN[0] = Params;
            }
            object objR;
            try
            {
                objR = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref PamIN, ref OwnerData);
                // The caller's Params is reset to an empty string after the call; parameters the
                // service hands back through PamIN are not copied into it.
                Params = "";
                return objR;
            }
            catch (FaultException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and sends the same request once more; the retry sits outside the try,
                // so a second failure leaves the method as the raw WCF exception, not a
                // COMException.
                InicializaServer();
                objR = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref PamIN, ref OwnerData);
                Params = "";
                return objR;
            }
            catch (TimeoutException)
            {
                // Timeouts get the same single retry as communication errors.
                InicializaServer();
                objR = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref PamIN, ref OwnerData);
                Params = "";
                return objR;
            }
            catch (Exception ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + ext.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] PamIN;
            // Any non-DBNull Data is cast to object[] before the try, so a scalar raises
            // InvalidCastException straight to the caller and null passes as a null array; DBNull
            // becomes {""}.
            if (!(Data is System.DBNull)) PamIN = (object[])Data;
            else
            {
                PamIN = new object[1];
                PamIN[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, PamIN);
            }
            catch (FaultException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.Message);
            }
            catch (CommunicationException)
            {
                // One resend on a new channel; as in AS_GetRecords, a failure of the resend is not
                // wrapped.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, PamIN);
            }
            catch (TimeoutException ext)
            {
                // Unlike AS_GetRecords, a timeout here is not retried.
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + Message);
            }
            catch (Exception ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + ext.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.Message);
            }
            catch (CommunicationException)
            {
                // Same single reconnect-and-resend as AS_DataRequest, while a timeout is only
                // raised.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + Message);
            }
            catch (Exception ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + ext.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect and resend once, the same pattern as the other read calls.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + Message);
            }
            catch (Exception ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + ext.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect and resend once; a failed resend propagates unwrapped.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + Message);
            }
            catch (Exception ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + ext.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.Message);
            }
            catch (CommunicationException ext)
            {
                // AS_Execute never reconnects: a communication failure is raised with its bare
                // message, and the channel stays as it is until Set_Appserver or another method's
                // reconnect replaces it.
                throw new System.Runtime.InteropServices.COMException(ext.Message);
            }
            catch (TimeoutException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + Message);
            }
            catch (Exception ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + ext.Message);
            }
        }
        #endregion
       
        #region IKAcRopue Members
        
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call so that InicializaServer can repeat this exact login
                // later, even when this attempt fails.
                g_data_in = p_data_in;
                object[] pDataOUT;

                // A p_data_in that is not an object array fails the cast inside the try and comes
                // back as a COMException carrying only its message.
                int iResut = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);

                p_data_out = pDataOUT;
                return iResut;
            }
            catch (FaultException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication and timeout failures are not thrown: the method returns 0 with the
                // error text and a boxed 0 as output, so callers see them only through p_txtError.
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
            catch (Exception ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDatIN;
            // DBNull input becomes {""}; any other value is cast before the try, so a non-array
            // raises InvalidCastException directly.
            if (pDataIN is DBNull) { pDatIN = new object[1]; pDatIN[0] = ""; }
            else pDatIN = (object[])pDataIN;

            try
            {
                object[] pDatOU;
                int iResut = com.Generic(pDatIN, out pDatOU);
                pDataOUT = pDatOU;
                return iResut;
            }
            catch (FaultException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.Message);
            }
            catch (CommunicationException ext)
            {
                // Generic does not reconnect; both network failures are raised with the inactivity
                // text.
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + Message);
            }
            catch (TimeoutException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + Message);
            }
            catch (Exception ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + ext.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Plain pass-through of the server's DateTime; this method and the next four raise
                // network failures without reconnecting.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.Message);
            }
            catch (CommunicationException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + "  " + Message);
            }
            catch (Exception ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + "  " + ext.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                 com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.Message);
            }
            catch (CommunicationException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + "  " + Message);
            }
            catch (Exception ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + "  " + ext.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arr;
                // The cast sits inside the try, so a non-array pArrPrograma reaches the client as
                // a COMException carrying the cast error.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out arr);
                pDataOUT = arr;
            }
            catch (FaultException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.Message);
            }
            catch (CommunicationException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + "  " + Message);
            }
            catch (Exception ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + "  " + ext.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // As in BuscarPathProgramaArreglo, a non-array input surfaces through the general
                // catch.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.Message);
            }
            catch (CommunicationException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + "  " + Message);
            }
            catch (Exception ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + "  " + ext.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.Message);
            }
            catch (CommunicationException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + "  " + Message);
            }
            catch (Exception ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + "  " + ext.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDatOU;
                // The result code, output array and error text are passed back unchanged; this
                // method does not inspect them.
                int iResut = com.EjecutarSQL((Object[])pDataIN, out pDatOU, out pStError);
                pDataOUT = pDatOU;
                return iResut;
            }
            catch (FaultException ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.Message);
            }
            catch (CommunicationException ext)
            {
                // The channel is reopened, but the statement is not resent: it may have run on the
                // server before the failure.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ext)
            {
                // Timeouts follow the same reconnect-then-raise path as lost connections.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + "  " + Message);
            }
            catch (Exception ext)
            {
                throw new System.Runtime.InteropServices.COMException(ext.GetType().FullName + "  " + ext.Message);
            }
        }
        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members
        /// <summary>
        /// Releases the channel: a faulted channel is aborted because Close on a faulted WCF
        /// channel throws, and a channel in any other state is closed gracefully.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)(com)).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)(com)).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)(com)).Close();
                }
            }
        }
        #endregion
    }
}
