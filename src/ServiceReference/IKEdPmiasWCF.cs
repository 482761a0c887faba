using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ServiceModel;


namespace KEdPmiasBD.ServiceReference {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKEdPmiasWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
	public interface IKEdPmiasWCF {
		
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPmiasWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKEdPmiasWCF/AS_ApplyUpdatesResponse")]
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPmiasWCF/AS_GetRecords", ReplyAction="http://kactus/IKEdPmiasWCF/AS_GetRecordsResponse")]
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
		
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPmiasWCF/AS_DataRequest", ReplyAction="http://kactus/IKEdPmiasWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPmiasWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKEdPmiasWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
		
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPmiasWCF/AS_GetParams", ReplyAction="http://kactus/IKEdPmiasWCF/AS_GetParamsResponse")]
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
		
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPmiasWCF/AS_RowRequest", ReplyAction="http://kactus/IKEdPmiasWCF/AS_RowRequestResponse")]
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
		
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPmiasWCF/AS_Execute", ReplyAction="http://kactus/IKEdPmiasWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
		
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPmiasWCF/ProgramLogin", ReplyAction="http://kactus/IKEdPmiasWCF/ProgramLoginResponse")]
		int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
		
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPmiasWCF/Generic", ReplyAction="http://kactus/IKEdPmiasWCF/GenericResponse")]
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
		int Generic(object[] pDataIN, out object[] pDataOUT);
		
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPmiasWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKEdPmiasWCF/BuscarFechaServidorResponse")]
		System.DateTime BuscarFechaServidor();
		
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPmiasWCF/ActualizarSalidas", ReplyAction="http://kactus/IKEdPmiasWCF/ActualizarSalidasResponse")]
		void ActualizarSalidas(string pStCodProg);
		
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPmiasWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKEdPmiasWCF/BuscarPathProgramaArregloResponse")]
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
		void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
		
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPmiasWCF/GenerarRMT", ReplyAction="http://kactus/IKEdPmiasWCF/GenerarRMTResponse")]
		int GenerarRMT(object[] pDataIN);
		
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPmiasWCF/AsignaEmpresa", ReplyAction="http://kactus/IKEdPmiasWCF/AsignaEmpresaResponse")]
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
		void AsignaEmpresa(object[] pDataIN);
		
		[System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKEdPmiasWCF/EjecutarSQL", ReplyAction="http://kactus/IKEdPmiasWCF/EjecutarSQLResponse")]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
