/*
 * Declares the request-reply service contract that KAcProgp's channel is typed to, with each
 * operation named on the wire by its Action and ReplyAction. SessionMode.Required demands a
 * session-capable binding, and each new channel opens a new session; KAcProgp logs in again after
 * replacing its channel. Client endpoint configuration refers to the contract by its
 * ConfigurationName, which differs from the interface name.
 */
namespace KAcProgpBD.ServiceReference {
    using System;
    
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKAcProgpWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IProgramGatewayService {
        
        /// <summary>
        /// ServiceKnownType lets the object-typed parameters and result, such as Delta, OwnerData
        /// and the return value, be serialized when they hold object arrays.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcProgpWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKAcProgpWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Params is typed object[] here, while the COM side passes any variant; KAcProgp wraps
        /// single values before the call.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcProgpWCF/AS_GetRecords", ReplyAction="http://kactus/IKAcProgpWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// Takes an object array where the COM method takes any variant; KAcProgp sends DBNull as a
        /// one-element array.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcProgpWCF/AS_DataRequest", ReplyAction="http://kactus/IKAcProgpWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        /// <summary>
        /// Of the AS_ operations, only this one declares no known type; it has no parameters.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcProgpWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKAcProgpWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcProgpWCF/AS_GetParams", ReplyAction="http://kactus/IKAcProgpWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcProgpWCF/AS_RowRequest", ReplyAction="http://kactus/IKAcProgpWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcProgpWCF/AS_Execute", ReplyAction="http://kactus/IKAcProgpWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// Returns its status as an int; KAcProgp treats 1 as a refused login when it replays this
        /// call.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcProgpWCF/ProgramLogin", ReplyAction="http://kactus/IKAcProgpWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        /// <summary>
        /// Unlike ProgramLogin, EjecutarSQL, Procesar and Progreso, this has no error-text output,
        /// so outcomes arrive through the result code, pDataOUT or exceptions.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcProgpWCF/Generic", ReplyAction="http://kactus/IKAcProgpWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        /// <summary>
        /// Returns a DateTime that KAcProgp hands to COM unchanged.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcProgpWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKAcProgpWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcProgpWCF/ActualizarSalidas", ReplyAction="http://kactus/IKAcProgpWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        /// <summary>
        /// The only operation that returns data solely through an out array, with no result value.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcProgpWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKAcProgpWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        /// <summary>
        /// Returns an int and has no outputs; KAcProgp passes the value straight back.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcProgpWCF/GenerarRMT", ReplyAction="http://kactus/IKAcProgpWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcProgpWCF/AsignaEmpresa", ReplyAction="http://kactus/IKAcProgpWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// EjecutarSQL, Procesar and Progreso share one shape: an input array in, an output array
        /// and error text out, and an integer result.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcProgpWCF/EjecutarSQL", ReplyAction="http://kactus/IKAcProgpWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcProgpWCF/Procesar", ReplyAction="http://kactus/IKAcProgpWCF/ProcesarResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcProgpWCF/Progreso", ReplyAction="http://kactus/IKAcProgpWCF/ProgresoResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError);
    }
}
