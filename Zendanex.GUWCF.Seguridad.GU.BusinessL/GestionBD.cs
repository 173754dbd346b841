/*
 * Binds the base manager to a UsuarioBD backend, both labelled with one system name.
 */
using System.Transactions;


namespace Zendanex.GUWCF.Seguridad.GU.BusinessL
{
    public class GestionBD : GestorPadre
    {


        const string NombreSistemaT = "BD X";
        public GestionBD()
            : base(new UsuarioBD(NombreSistemaT), NombreSistemaT)
        {

        }
    }


}
