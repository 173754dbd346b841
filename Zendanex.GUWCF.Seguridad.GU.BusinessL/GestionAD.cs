/*
 * Binds the base manager to a UsuarioAD backend, both labelled with one system name.
 */
namespace Zendanex.GUWCF.Seguridad.GU.BusinessL
{
    public class GestionAD : GestorPadre
    {



        const string NombreSistemaT = "DIRECTORIO ACTIVO";

        public GestionAD()
            : base(new UsuarioAD(NombreSistemaT), NombreSistemaT)
        {

        }
    }


}
