/*
 * Defines the COM-callable interface, fixed by its GUID, whose members KNmSuspg implements.
 * Set_Appserver must run first because it creates the service channel. Every other member passes
 * its call on to the matching operation of that channel.
 */
using System.Runtime.InteropServices;

namespace KNmSuspgBD
{
     [ComVisible(true)]
    [Guid("6B980DD9-341D-4931-8A6B-FE02E35E381E")]
    public interface IKNmSuspg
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
