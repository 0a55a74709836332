/*
 * Bridges a COM client to a WCF service by forwarding each call through one session channel held
 * in a field. Set_Appserver has to run first: it records the host and port and builds the channel,
 * and calls made before it fail because the channel is still null. ProgramLogin keeps its input,
 * so that InicializaServer can rebuild the channel and log in again with the same data. Each
 * forwarding method converts COM variants (DBNull, a lone value, an object array) into the
 * object[] shapes the contract expects, calls the channel, and turns WCF failures into
 * COMException. Some methods reconnect and retry once after a connection loss or timeout. The
 * others report an inactivity message instead. Dispose closes the channel when it is healthy and
 * aborts it when it has faulted.
 */
using System;

using System.Runtime.InteropServices;

using Midas;
using System.ServiceModel;
using System.ServiceModel.Channels;

using KactusDiscovery;

using KFdEscurBD.ServiceReference;


namespace KFdEscurBD
{
    #region Interfaz
    /// <summary>
    /// COM-facing contract for the login, generic-call and utility operations; the AS_ provider
    /// methods come to the class through IAppServer instead.
    /// </summary>
    [Guid("816378FF-49D9-40C0-83DD-B61DB4DAE52E")]
    [ComVisible(true)]
    public interface IKFdEscur
    {
        //Interfaz Entre Cliente y Servidor (AppServer)
        void Set_Appserver(string host, string port);

        //Interfaz Entre cliente y servidor
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
    #endregion
            
    
    
    #region Clase
    /// <summary>
    /// AutoDual exposes the class members to COM through a dual interface, so both early- and
    /// late-bound clients can call them, and the ProgId lets a client create the object by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("E6C71B84-1F13-4784-81DA-CE1877F94C44")]
    [ProgId("KFdEscurBD.KFdEscur")]
    [ComVisible(true)]
    public class KFdEscur : IKFdEscur, IAppServer, IDisposable
    {
      /// <summary>
      /// The service channel proxy: null until Set_Appserver runs, and replaced on every reconnect.
      /// It is cast to IClientChannel for Abort and Close, which works because proxies produced by
      /// WCF channel factories implement that interface.
      /// </summary>
      IKFdEscurWCF com;

      /// <summary>
      /// COM creation requires a public parameterless constructor; no channel exists yet, so
      /// Set_Appserver must run before any service call.
      /// </summary>
      public KFdEscur()

        {
        }


        #region Atributo
        /// <summary>
        /// Spanish text saying the inactivity time was exceeded and asking the user to log in
        /// again; it is appended to the exception type name when a connection or timeout failure is
        /// not retried.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Login input from the last ProgramLogin call, kept so InicializaServer can send the same
        /// login again on a fresh channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the outputs of a replayed login; only the error text is used, as the message of
        /// the COMException raised when that login fails.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Last address given to Set_Appserver, reused by InicializaServer to build the replacement
        /// channel.
        /// </summary>
        string g_host;
        string g_port;
        #endregion

      #region ReconectarServidor
      /// <summary>
      /// The contract requires a session, so a new channel starts a new session; the order matters:
      /// the channel is rebuilt first and the stored login is then sent on it.
      /// </summary>
      void InicializaServer()
      {
        Set_Appserver(g_host, g_port);
        // A login result of 1 means the server rejected the credentials or could not be reached
        // (see ProgramLogin). The error text is raised to the COM caller.
        if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
        {
          throw new COMException(g_Txterror);
        }
      }
      #endregion

      #region Interfaz Entre Cliente y Servidor AppSever
      public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;

            // Replaces the channel the bridge uses, releasing the previous one. Later calls and
            // reconnects all use this channel.
            if (com != null)
            {
              ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<IKFdEscurWCF>(host,port).Channel;
        }
        #endregion


        #region Interfaz Entre Cliente Remoto y Servidor AppSever
        /// <summary>
        /// Forwards an update batch and returns the service result. A connection loss or timeout
        /// triggers one reconnect and one repeat of the call.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
          // FaultException derives from CommunicationException, so its clause must come first, or
          // service faults would be treated as connection losses and retried.
          try
          {
            object objRetorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
            if (objRetorno == null)
            {
              // A null result is returned as DBNull.Value, which COM receives as a Null variant
              // rather than an Empty one.
              return DBNull.Value;
            }
            else
            {
              return objRetorno;
            }
          }
          catch (System.ServiceModel.FaultException ex)
          {
            throw new COMException(ex.Message);
          }
          catch (System.ServiceModel.CommunicationException)
          {
            // An exception from the reconnect or the repeated call leaves the method unwrapped,
            // because the later catch clauses of the same try do not handle exceptions thrown
            // inside a catch block.
            InicializaServer();
            object objRetorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
            if (objRetorno == null)
            {
              return DBNull.Value;
            }
            else
            {
              return objRetorno;
            }
          }
          catch (System.TimeoutException)
          {
            InicializaServer();
            object objRetorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
            if (objRetorno == null)
            {
              return DBNull.Value;
            }
            else
            {
              return objRetorno;
            }
          }
          catch (Exception ex)
          {
            throw new COMException(ex.GetType().FullName + ex.Message);
          }
        }

        /// <summary>
        /// Reads records through the provider after normalising the COM arguments. It retries once
        /// after a reconnect on connection loss or timeout.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText,ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // Params goes through three shapes: DBNull becomes "" and is then wrapped, giving
            // {""}; an object[] is sent as it is; any other single value v is sent as {v}.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] Paramss;
            if(Params is object[] && !(Params is DBNull))
            {
                Paramss = (object[])Params;
            }
            else
            {              
              Paramss = new object[1];
              Paramss[0] = Params;
            }
          try
          {
            object objRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Paramss, ref OwnerData);
            // Whatever the service hands back through the ref array is discarded, and the caller's
            // Params is set to "".
            Params = "";
            return objRetorno;
          }
          catch (System.ServiceModel.FaultException fe)
          {
            throw new COMException(fe.Message);
          }
          catch (System.ServiceModel.CommunicationException)
          {
            InicializaServer();
            object objRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Paramss, ref OwnerData);
            Params = "";
            return objRetorno;
          }
          catch (System.TimeoutException)
          {
            InicializaServer();
            object objRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Paramss, ref OwnerData);
            Params = "";
            return objRetorno;
          }
          catch (Exception ex)
          {
            throw new COMException(ex.GetType().FullName + ex.Message);
          }
        }

        /// <summary>
        /// Data must be DBNull or an object[]. The cast happens before the try, so any other type
        /// raises InvalidCastException unwrapped. DBNull is sent as {""}.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Datas;
            if (!(Data is DBNull))
            {
                Datas = (object[])Data;
            }
            else
            {
                Datas = new object[1];
                Datas[0] = "";
            }
          try
          {
            return com.AS_DataRequest(ProviderName, Datas);
          }
          catch (System.ServiceModel.FaultException fe)
          {
            throw new COMException(fe.Message);
          }
          catch (System.ServiceModel.CommunicationException)
          {
            // Only a connection loss is retried here; a timeout is reported with the inactivity
            // message and not retried.
            InicializaServer();
            return com.AS_DataRequest(ProviderName, Datas);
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
        /// Asks the service for its provider names. It retries once after reconnecting on
        /// connection loss only.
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
        /// Fetches provider parameters, with OwnerData passed through by reference. Retry rules are
        /// the same as AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
          try
          {
            return com.AS_GetParams(ProviderName, ref OwnerData);
          }
          catch (System.ServiceModel.FaultException fe)
          {
            throw new COMException(fe.Message);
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
        /// Forwards a row request unchanged. It retries only after a connection loss.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
          try
          {
            return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
          }
          catch (System.ServiceModel.FaultException fe)
          {
            throw new COMException(fe.Message);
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
        /// No retry at all: a connection loss is raised with its own message, and a timeout with
        /// the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion



        #region Interfaz Entre Cliente (COM) y Servidor
        /// <summary>
        /// Función que realiza el login de ingreso y construye las estructuras con el CommonBD
        /// </summary>
        /// <param name="p_data_in">Parametros Entrada</param>
        /// <param name="p_data_out">Parametros Salida</param>
        /// <param name="p_txtError">Texto Error Servidor</param>
        /// <returns>Error en la validación Sin error 0 error 1</returns>

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the call, so even a login that fails is what
                // InicializaServer will replay.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the last clause turns into
                // a COMException with the bare message.
                object[] InputArray = ((System.Object[])(p_data_in));
                object[] OutputArray;
                int retorno = com.ProgramLogin(InputArray, out OutputArray, out p_txtError);
                p_data_out = OutputArray;
                return retorno;


            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // A connection loss or timeout is not raised. The method returns the error code 1,
                // with p_data_out set to 0 and the error text in p_txtError.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// Función que permite hacer llamados al servidor a cualquier método
        /// </summary>
        /// <param name="pDataIN">Parametros Entrada</param>
        /// <param name="pDataOUT">Parametros Salida</param>
        /// <returns>Error en la validación Sin error 0 error x</returns>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull, which a COM client sends for a missing value, becomes the one-element array
            // {""}; any other value must be an object[].
            object[] inputArray;
            if (pDataIN is DBNull)
            {
                inputArray = new object[] { ""};
            }
            else
            {
                inputArray = ((object[])(pDataIN));
            }
          try
          {
            object[] OutputArray;
            // The service's integer result is returned as is, with its output array passed back as
            // the out value.
            int retorno = com.Generic(inputArray, out OutputArray);
            pDataOUT = OutputArray;
            return retorno;
          }
          catch (System.ServiceModel.FaultException ex)
          {
            throw new COMException(ex.Message);
          }
          catch (System.ServiceModel.CommunicationException ex)
          {
            // Failures here are never retried; the COM caller sees the exception type name
            // followed by the inactivity message.
            throw new COMException(ex.GetType().FullName + Message);
          }
          catch (System.TimeoutException ex)
          {
            throw new COMException(ex.GetType().FullName + Message);
          }
          catch (Exception ex)
          {
            throw new COMException(ex.GetType().FullName + ex.Message);
          }
        }

        /// <summary>
        /// Función que devuelve la fecha del servidor
        /// </summary>
        /// <returns>Retorna fecha del servidor</returns>
        public DateTime BuscarFechaServidor()
        {
          // Returns the service's date, with no reconnect; its error messages put two spaces
          // between the type name and the text.
          try
          {
            return com.BuscarFechaServidor();
          }
          catch (System.ServiceModel.FaultException ex)
          {
            throw new COMException(ex.Message);
          }
          catch (System.ServiceModel.CommunicationException ex)
          {
            throw new COMException(ex.GetType().FullName + "  " + Message);
          }
          catch (System.TimeoutException ex)
          {
            throw new COMException(ex.GetType().FullName + "  " + Message);
          }
          catch (Exception ex)
          {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
          }
        }

        /// <summary>
        /// Función que actualiza la fecha de las salidas de los programas
        /// </summary>
        /// <param name="pStCodProg">Código del Programa</param>
        public void ActualizarSalidas(string pStCodProg)
        {
          // Forwards the program code unchanged; failures are wrapped as in BuscarFechaServidor
          // and are never retried.
          try
          {
            com.ActualizarSalidas(pStCodProg);
          }
          catch (System.ServiceModel.FaultException ex)
          {
            throw new COMException(ex.Message);
          }
          catch (System.ServiceModel.CommunicationException ex)
          {
            throw new COMException(ex.GetType().FullName + "  " + Message);
          }
          catch (System.TimeoutException ex)
          {
            throw new COMException(ex.GetType().FullName + "  " + Message);
          }
          catch (Exception ex)
          {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
          }
        }

        /// <summary>
        /// Función que devuelve el path del programa que esta siendo llamado
        /// </summary>
        /// <param name="pArrPrograma">Arreglo con el código y path del programa desde el inicial</param>
        /// <param name="pStParams">Parametros</param>
        /// <param name="pStTipUsua">Tipo de usuario</param>
        /// <param name="pStCodUsua">Código de usuario</param>
        /// <param name="pDataOUT">Parametros de Salida</param>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
          try
          {
            // The cast sits inside the try, so a non-array value ends as a COMException carrying
            // the exception type name.
            object[] inputArrayArrPrograma = ((object[])(pArrPrograma));
            object[] OutputArray;

            com.BuscarPathProgramaArreglo(inputArrayArrPrograma, pStParams, pStTipUsua, pStCodUsua, out OutputArray);
            pDataOUT = OutputArray;
          }
          catch (System.ServiceModel.FaultException ex)
          {
            throw new COMException(ex.Message);
          }
          catch (System.ServiceModel.CommunicationException ex)
          {
            throw new COMException(ex.GetType().FullName + "  " + Message);

          }
          catch (System.TimeoutException ex)
          {
            throw new COMException(ex.GetType().FullName + "  " + Message);
          }
          catch (Exception ex)
          {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
          }
        }

        /// <summary>
        /// Función que llama a la generación de el RMT del empleado que este ingresando o se este grabando
        /// </summary>
        /// <param name="pDataIN">Parametros Entrada</param>
        public int GenerarRMT(object pDataIN)
        {
          try
          {
            // Same input rule as BuscarPathProgramaArreglo; the service's integer result is
            // returned unchanged.
            object[] inputArray = ((object[])(pDataIN));
            return com.GenerarRMT(inputArray);
          }
          catch (System.ServiceModel.FaultException ex)
          {
            throw new COMException(ex.Message);
          }
          catch (System.ServiceModel.CommunicationException ex)
          {
            throw new COMException(ex.GetType().FullName + "  " + Message);
          }
          catch (System.TimeoutException ex)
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
            // Sends the array and returns nothing; like GenerarRMT, it has no reconnect.
            object[] inputArray = ((object[])(pDataIN));
            com.AsignaEmpresa(inputArray);

          }
          catch (System.ServiceModel.FaultException ex)
          {
            throw new COMException(ex.Message);
          }
          catch (System.ServiceModel.CommunicationException ex)
          {
            throw new COMException(ex.GetType().FullName + "  " + Message);
          }
          catch (System.TimeoutException ex)
          {
            throw new COMException(ex.GetType().FullName + "  " + Message);
          }
          catch (Exception ex)
          {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
          }
        }


        /// <summary>
        /// FunciÓn que ejecuta desde del servidor         
        /// </summary>
        /// <param name="pDataIN">Parametros Entradas</param>
        /// <param name="pDataOUT">Parametros Salidas</param>
        /// <param name="pStError">Error</param>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
          // Runs a request through the service and returns its code, output array and error text.
          // It retries once after reconnecting on connection loss or timeout.
          try
          {
            object[] inputArray = ((object[])(pDataIN));
            object[] OutputArray;
            int retorno = com.EjecutarSQL(inputArray, out OutputArray, out pStError);
            pDataOUT = OutputArray;
            return retorno;
          }
          catch (System.ServiceModel.FaultException ex)
          {
            throw new COMException(ex.Message);
          }
          catch (System.ServiceModel.CommunicationException)
          {

            // Reconnects, then casts the input again, because the locals of the try block are out
            // of scope in the catch block; a failure of the repeated call propagates unwrapped.
            InicializaServer();
            object[] inputArray = ((object[])(pDataIN));
            object[] OutputArray;
            int retorno = com.EjecutarSQL(inputArray, out OutputArray, out pStError);
            pDataOUT = OutputArray;
            return retorno;

          }
          catch (System.TimeoutException)
          {
            InicializaServer();
            object[] inputArray = ((object[])(pDataIN));
            object[] OutputArray;
            int retorno = com.EjecutarSQL(inputArray, out OutputArray, out pStError);
            pDataOUT = OutputArray;
            return retorno;
          }
          catch (Exception ex)
          {
            throw new COMException(ex.GetType().FullName + "  " + ex.Message);
          }
        }
        #endregion

        #region Microsoft
        void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Close on a faulted channel throws, so a faulted channel is aborted; in any other state
        /// it is closed so the session ends cleanly.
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
        #endregion
    }
    #endregion

}
