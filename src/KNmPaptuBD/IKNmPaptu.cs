/*
 * Declares the COM-visible contract, under a fixed GUID, through which a COM client sets the
 * application server address and calls its login, generic, date, program-path and SQL operations;
 * array parameters are typed object so COM variants pass through.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmPaptuBD
{
    [Guid("3D8AA816-FD13-4828-A1E4-DA189BA91FEB")]
    [ComVisible(true)]
    public interface IKNmPaptu
    {
        void Set_Appserver(string host, string port);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);
      
        System.DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);
        
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        
        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
