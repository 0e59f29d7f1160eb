[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmPaptuWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
public interface IAppServerWcfService {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPaptuWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmPaptuWCF/AS_ApplyUpdatesResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPaptuWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmPaptuWCF/AS_GetRecordsResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPaptuWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmPaptuWCF/AS_DataRequestResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    object AS_DataRequest(string ProviderName, object[] Data);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPaptuWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmPaptuWCF/AS_GetProviderNamesResponse")]
    object AS_GetProviderNames();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPaptuWCF/AS_GetParams", ReplyAction="http://kactus/IKNmPaptuWCF/AS_GetParamsResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    object AS_GetParams(string ProviderName, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPaptuWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmPaptuWCF/AS_RowRequestResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPaptuWCF/AS_Execute", ReplyAction="http://kactus/IKNmPaptuWCF/AS_ExecuteResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPaptuWCF/ProgramLogin", ReplyAction="http://kactus/IKNmPaptuWCF/ProgramLoginResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPaptuWCF/Generic", ReplyAction="http://kactus/IKNmPaptuWCF/GenericResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    int Generic(object[] pDataIN, out object[] pDataOUT);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPaptuWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmPaptuWCF/BuscarFechaServidorResponse")]
    System.DateTime BuscarFechaServidor();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPaptuWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmPaptuWCF/ActualizarSalidasResponse")]
    void ActualizarSalidas(string pStCodProg);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPaptuWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmPaptuWCF/BuscarPathProgramaArregloResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPaptuWCF/GenerarRMT", ReplyAction="http://kactus/IKNmPaptuWCF/GenerarRMTResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    int GenerarRMT(object[] pDataIN);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPaptuWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmPaptuWCF/AsignaEmpresaResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    void AsignaEmpresa(object[] pDataIN);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPaptuWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmPaptuWCF/EjecutarSQLResponse")]
    [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
    int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
}
