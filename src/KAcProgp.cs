/*
 * Exposes a WCF session service to COM clients. Each COM-visible method turns variants such as
 * DBNull or single values into the object arrays the contract needs, forwards them through one
 * shared channel, and turns WCF failures into COMException. Set_Appserver builds the channel from
 * a host and port, and ProgramLogin records its input so that InicializaServer can rebuild the
 * channel and log in again. On connection loss some methods call InicializaServer and retry once
 * on the new channel, and AS_GetRecords and Progreso also do this on timeout. The others report
 * the failure at once, except ProgramLogin and Procesar, which return 0 instead of throwing.
 */
namespace KAcProgpBD
{
    using System;
    using System.ServiceModel;
    using KAcProgpBD.ServiceReference;
    using System.Runtime.InteropServices;
    using KactusDiscovery;

    /// <summary>
    /// ProgId lets late-bound COM clients create the class by name. AutoDual also publishes its
    /// public members, including the IAppServer methods, as a dual class interface.
    /// </summary>
    [System.Runtime.InteropServices.Guid("1511B325-369F-470D-8922-1C1C55119A52"), System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual), System.Runtime.InteropServices.ProgId("KAcProgpBD.KAcProgp")]
    public class KAcProgp : IKAcProgp, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Single channel shared by every call. It is null until Set_Appserver runs, and both
        /// Set_Appserver and InicializaServer replace it.
        /// </summary>
        IProgramGatewayService com;
        /// <summary>
        /// Session-expired text added after the exception type name when a timeout or connection
        /// loss is reported instead of retried.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last input given to ProgramLogin, kept so InicializaServer can log in again with the
        /// same data on a new channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the results of the replayed login; only InicializaServer reads them.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused when InicializaServer rebuilds
        /// the channel.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// Opens no connection; com stays null here.
        /// </summary>
        public KAcProgp()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored host and port, then replays the stored login.
        /// Callers invoke it from a catch block and then repeat their request once on the new
        /// channel. A refused or failed login throws COMException with the login error text, which
        /// ends the caller's retry.
        /// </summary>
        private void InicializaServer()
        {
            // Order matters: the broken channel must be replaced before the login is sent, because
            // the login itself goes through com.
            Set_Appserver(g_host, g_port);
            int returnServerInit = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);

            // A result of 1 is a refused login; a connection or timeout failure inside
            // ProgramLogin returns 0 with g_data_out set to 0 instead of an array. Both stop the
            // retry.
            if (returnServerInit == 1 || g_data_out is int)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Must be called before any other member. Each call makes a new channel and aborts the old
        /// one.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            // Stored before the channel is built, so a later re-login reuses them even if building
            // this channel throws.
            g_host = valueA;
            g_port = valueB;

            // Abort is used instead of Close because the old channel may be faulted, and Close
            // would then throw.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }

            com = new ServiceWrapper<IProgramGatewayService>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region Lado de datos
        /// <summary>
        /// Connection loss triggers one new login and one retry; a timeout is not retried, as the
        /// server may already have applied the delta. The retry sits inside a catch block, so its
        /// own failure is not converted to a COMException. A null result becomes DBNull so the COM
        /// side gets a Null variant rather than Empty.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch has to come first.
            // A fault raised by the service is passed on with its own message and never retried,
            // while a transport loss falls to the retry branch.
            try
            {
                // OwnerData travels by ref to the service and back, so the COM caller sees any
                // change the service makes to it.
                object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null)
                {
                    return DBNull.Value;
                }
                return data;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (data == null)
                {
                    return DBNull.Value;
                }
                return data;
            }
            catch (TimeoutException ex)
            {
                // Example: a timeout gives the type name joined to the session text with no
                // separator, as System.TimeoutException followed directly by Message.
                throw new System.Runtime.InteropServices.COMException((ex.GetType()).FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType()).FullName + ex.Message);
            }
        }

        /// <summary>
        /// Converts the COM arguments into the array the contract expects and calls the service. On
        /// connection loss or timeout it logs in again and repeats the call once; unlike the update
        /// path, a timeout is retried here too.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull becomes an empty string so the next step wraps it as a one-element array.
            // Examples: DBNull gives [""], the number 5 gives [5], null gives [null], and an
            // object array is passed through unchanged.
            if ((Params is DBNull) == true)
            {
                Params = "";
            }

            object[] arrParams;
            if ((Params is object[]) && !(Params is DBNull))
            {
                arrParams = (object[])Params;
            }
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }
            
            try
            {
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // The caller's Params is reset to an empty string after every successful call, so
                // any array the service returns through arrParams is not handed back to the COM
                // side.
                Params = "";
                return data;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return data;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return data;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType()).FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object array. The cast runs before the try, so a mismatch
        /// surfaces as InvalidCastException. DBNull is sent as a single empty string.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] aSQL;
            if ((Data is DBNull) != true)
            {
                aSQL = (object[])Data;
            }
            else
            {
                aSQL = new object[1];
                aSQL[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, aSQL);
            }
            catch (FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                // After the re-login the same request array is sent again; an exception from this
                // second call leaves the method as it is.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, aSQL);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType()).FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType()).FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_DataRequest, without any argument conversion: one re-login and retry
        /// on connection loss, and a timeout reported as a COMException with the session text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType()).FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType()).FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards OwnerData by ref with no conversion. A connection loss retries once after
        /// re-login; a timeout is reported.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType()).FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType()).FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is passed on unchanged as an object; the contract's known type lets it carry an
        /// object array. Retry and error handling match AS_GetParams.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType()).FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType()).FullName + ex.Message);
            }
        }

        /// <summary>
        /// The only data-side member with no retry: a connection loss is reported at once as a
        /// COMException carrying the exception message, without the session text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new System.Runtime.InteropServices.COMException(exception.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType()).FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException((ex.GetType()).FullName + ex.Message);
            }
        }
        #endregion

        #region Inicializador

        /// <summary>
        /// Logs in through the current channel and returns the service's result code with its
        /// output array. Connection loss and timeout are returned, not thrown: the result is 0,
        /// p_data_out is the boxed integer 0 and p_txtError is the exception message, which is how
        /// InicializaServer tells a failed replay from a real reply. It never retries on its own,
        /// because InicializaServer calls it.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast, so the replay in InicializaServer uses exactly what the
                // caller passed, even if this attempt fails.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException here, which the last catch turns
                // into a COMException.
                object[] arrProgramLogIn = (object[])p_data_in;
                
                object[] arrProgramLogOut;
                int resultado = com.ProgramLogin(arrProgramLogIn, out arrProgramLogOut, out p_txtError);
                
                p_data_out = arrProgramLogOut;
                
                return resultado;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        #endregion


        /// <summary>
        /// DBNull input is sent as a one-element array holding an empty string; any other input
        /// must be an object array, and that cast runs before the try. Connection loss and timeout
        /// are not retried; both are reported as the exception type name joined directly to the
        /// session text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrIN;
            
            if (pDataIN is DBNull == true)
            {
                arrIN = new object[1];
                arrIN[0] = "";
            }
            else
            {
                arrIN = (object[])pDataIN;
            }
            
            try
            {
                object[] arrOUT;
                
                int resultado = com.Generic(arrIN, out arrOUT);
                
                pDataOUT = arrOUT;

                return resultado;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException((e.GetType()).FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's DateTime. Here and in the methods below, error texts put two
        /// spaces between the exception type name and the message: the type name, two spaces, then
        /// the session text for a connection loss or timeout.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// No retry: a fault passes on its message, and a connection loss or timeout becomes a
        /// COMException with the session text.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try, so a non-array pArrPrograma becomes a COMException naming
        /// InvalidCastException. pDataOUT is set only when the call returns normally.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrPrograma = (object[])pArrPrograma;

                object[] arrDataOUT;

                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrDataOUT);

                pDataOUT = arrDataOUT;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result directly; there is no retry on connection loss or
        /// timeout.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] arrDataIN = (object[])pDataIN;
                
                return com.GenerarRMT(arrDataIN);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Same handling as GenerarRMT, with no result.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arrDataIN = (object[])pDataIN;

                com.AsignaEmpresa(arrDataIN);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Connection loss triggers one new login and one retry; a timeout is not retried, as the
        /// server may already have run the statement. The input is cast again inside the catch; if
        /// the failure was the first cast, the matching catch is the generic one, so this only
        /// repeats for a lost connection.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrDataIN = (object[])pDataIN;

                object[] arrDataOUT;
                int resultado = com.EjecutarSQL(arrDataIN, out arrDataOUT, out pStError);
                pDataOUT = arrDataOUT;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // If the re-login throws, the method exits with that COMException and the
                // statement is not sent again.
                InicializaServer();
                object[] arrDataIN = (object[])pDataIN;
                object[] arrDataOUT;
                int resultado = com.EjecutarSQL(arrDataIN, out arrDataOUT, out pStError);
                pDataOUT = arrDataOUT;
                return resultado;
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// As in ProgramLogin, connection loss and timeout are returned instead of thrown, and are
        /// not retried. The result is 0, pDataOut holds the boxed integer 0 instead of an array,
        /// and pStError holds the exception message. Callers must check pDataOut's type before
        /// treating it as an array.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] arrDataIn = (object[])pDataIn;

                object[] arrDataOut;
                int resultado = com.Procesar(arrDataIn, out arrDataOut, out pStError);
                pDataOut = arrDataOut;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Retried once after a new login on connection loss or timeout.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] arrDataIn = (object[])pDataIn;

                object[] arrDataOut;
                int resultado = com.Progreso(arrDataIn, out arrDataOut, out pStError);
                pDataOut = arrDataOut;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The try block's local array is out of scope here, so the input is cast again.
                object[] arrDataIn = (object[])pDataIn;
                object[] arrDataOut;
                int resultado = com.Progreso(arrDataIn, out arrDataOut, out pStError);
                pDataOut = arrDataOut;
                return resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] arrDataIn = (object[])pDataIn;
                object[] arrDataOut;
                int resultado = com.Progreso(arrDataIn, out arrDataOut, out pStError);
                pDataOut = arrDataOut;
                return resultado;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// A faulted WCF channel throws from Close, so it is aborted instead. Earlier channels were
        /// already aborted by Set_Appserver.
        /// </summary>
        public void Dispose()
        {
            // com is null when Set_Appserver was never called; then there is nothing to release.
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
    }
}
