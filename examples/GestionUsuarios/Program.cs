using System;
using Zendanex.Framework.Security.Encryption;
using Zendanex.GUWCF.Seguridad.GU.BusinessL;

namespace GestionUsuarios
{
    /// <summary>
    /// Ejemplo de 002: crea un usuario en los tres almacenes por GestorTransaccion y lo consulta.
    /// Necesita los reemplazos corriendo (scripts/servicios.sh iniciar).
    /// </summary>
    class Program
    {
        static int Main()
        {
            string codigo = "EJ" + DateTime.Now.ToString("HHmmssff");
            DatosUsuario datos = new DatosUsuario();
            datos.CodigoUsuario = codigo;
            datos.IdUsuario = "ID" + codigo;
            datos.Nombres = "Ana";
            datos.PrimerApellido = "Ejemplo";
            // El directorio no admite dos veces el mismo nombre: cada corrida lleva su codigo.
            datos.SegundoApellido = codigo;
            datos.Email = codigo.ToLower() + "@localhost";
            datos.Grupos = new GruposSistema();
            datos.Grupos.AddGrupoSistema("VENTAS", "Ventas", GrupoSistema.AGREGAR, "SIEWEB");
            datos.Grupos.AddGrupoSistema("Ventas", "Ventas", GrupoSistema.AGREGAR, "DIRECTORIO ACTIVO");

            GestorTransaccion gestor = new GestorTransaccion();
            string clave = gestor.Creacion(datos);
            Console.WriteLine("Creacion de " + codigo + ": " + clave);
            if (clave != "Error")
                Console.WriteLine("Clave generada (desencriptada): " + new TripleDESEncryption().Decrypt(clave));
            Console.WriteLine("Resultados:\n" + gestor.GetXMLResultados());
            Console.WriteLine("Usuario:\n" + gestor.ListarUsuarios("UsrCodigo", codigo, "USUcodigo"));
            Console.WriteLine("Horario:\n" + gestor.ListarHorarios(codigo));
            Console.WriteLine("Grupos:\n" + gestor.ListarGrupos(codigo, null, null));
            return clave == "Error" ? 1 : 0;
        }
    }
}
