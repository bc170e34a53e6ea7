/*
 * Declares the COM contract that KNmParin implements, with a fixed interface GUID so COM clients
 * bind to it. Set_Appserver has to run first, because every other member of the implementation
 * forwards its call to the channel that Set_Appserver creates.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmParinBD
{
    [ComVisible(true)]
    [Guid("9220EDA5-DDAF-42D9-B110-7562474FF4F8")]
    public interface IKNmParin
    {
        void Set_Appserver(String valueA, String valueB);
        int ProgramLogin(object p_data_in,out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
            out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
