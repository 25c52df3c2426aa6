/*
 * Exposes the remote service's operations to COM clients through a fixed interface GUID. Array and
 * record data cross the boundary as plain object values, and the implementing class casts them to
 * object[] before forwarding.
 */
using System.Runtime.InteropServices;

namespace KNmIMoicBD
{
    [ComVisible(true)]
    [Guid("212FA3DA-6EFB-42AA-BE66-63EC0DFA9A67")]
    public interface IKNmIMoic
    {
        void Set_Appserver(string valueA, string valueB);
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
