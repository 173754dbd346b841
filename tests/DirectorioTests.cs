using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using Xunit;
using Zendanex.GUWCF.Seguridad.GU.BusinessL;

namespace Security.Tests
{
    /// <summary>
    /// El lado del directorio de 002 (UsuarioAD y GrupoAD tal como los arma GestionAD), contra el
    /// slapd de stubs/ldap; cada resultado se lee de vuelta del directorio.
    /// </summary>
    public class DirectorioTests
    {
        private const string Sistema = "DIRECTORIO ACTIVO";
        private const string Admin = "CN=admin,DC=localhost", ClaveAdmin = "Admin.2026";

        #region Ayudas

        internal static string NuevoCodigo()
        {
            return "T" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
        }

        internal static DatosUsuario Datos(string codigo, params string[] grupos)
        {
            DatosUsuario datos = new DatosUsuario();
            datos.CodigoUsuario = codigo;
            datos.Nombres = "Ana";
            datos.PrimerApellido = "Prueba";
            datos.SegundoApellido = codigo;
            datos.Email = codigo.ToLower() + "@localhost";
            datos.Password = "Clave.123";
            datos.Bloqueado = 0;
            datos.Grupos = new GruposSistema();
            foreach (string grupo in grupos)
                datos.Grupos.AddGrupoSistema(grupo, grupo, GrupoSistema.AGREGAR, Sistema);
            return datos;
        }

        /// <summary>La entrada del usuario leida del directorio, o null.</summary>
        internal static SearchResult Cuenta(string codigo)
        {
            DirectorySearcher buscador = new DirectorySearcher(new DirectoryEntry("LDAP://localhost/DC=localhost", Admin, ClaveAdmin),
                "(&(objectClass=user)(sAMAccountName=" + codigo + "))");
            return buscador.FindOne();
        }

        internal static string Atributo(SearchResult entrada, string nombre)
        {
            return entrada.Properties[nombre].Count == 0 ? null : entrada.Properties[nombre][0].ToString();
        }

        internal static string DN(SearchResult entrada)
        {
            return entrada.Path.Substring(entrada.Path.IndexOf('/', 7) + 1);
        }

        /// <summary>Los grupos cuyo atributo member tiene al usuario.</summary>
        internal static List<string> GruposDe(string codigo)
        {
            DirectorySearcher buscador = new DirectorySearcher(new DirectoryEntry("LDAP://localhost/DC=localhost", Admin, ClaveAdmin),
                "(&(objectClass=group)(member=" + DN(Cuenta(codigo)) + "))");
            List<string> grupos = new List<string>();
            foreach (SearchResult grupo in buscador.FindAll())
                grupos.Add(Atributo(grupo, "cn"));
            grupos.Sort();
            return grupos;
        }

        /// <summary>Abre una conexion como el usuario con la clave dada; falla si la clave no es la suya.</summary>
        internal static void EntrarComo(string codigo, string clave)
        {
            string dn = DN(Cuenta(codigo));
            new DirectoryEntry("LDAP://localhost/" + dn, dn, clave).RefreshCache();
        }

        private static IUsuario Creado(string codigo, params string[] grupos)
        {
            IUsuario usuario = new GestionAD().User;
            Assert.True(usuario.CreacionUsuario(Datos(codigo, grupos)));
            Assert.True(usuario.Commit());
            return usuario;
        }

        #endregion

        [Fact]
        public void Creacion_CreaLaCuentaConSusGrupos()
        {
            string codigo = NuevoCodigo();
            Creado(codigo, "Ventas", "Sistemas");

            SearchResult cuenta = Cuenta(codigo);
            Assert.Equal("Ana Prueba " + codigo, Atributo(cuenta, "cn"));
            Assert.Equal("Ana", Atributo(cuenta, "givenName"));
            Assert.Equal("Prueba " + codigo, Atributo(cuenta, "sn"));
            Assert.Equal(codigo.ToLower() + "@localhost", Atributo(cuenta, "mail"));
            Assert.Equal(codigo + "@localhost", Atributo(cuenta, "userPrincipalName"));
            Assert.Equal(new List<string> { "Sistemas", "Ventas" }, GruposDe(codigo));
            EntrarComo(codigo, "Clave.123");

            IUsuario otro = new GestionAD().User;
            Assert.True(otro.ExisteUsuario(codigo));
            Assert.False(otro.ExisteUsuario(NuevoCodigo()));
            Assert.Throws<PrincipalExistsException>(() => otro.CreacionUsuario(Datos(codigo)));
            Assert.Equal(new List<string> { "Sistemas", "Ventas" }, GruposDe(codigo));
        }

        [Fact]
        public void RollBack_DeUnaCreacionBorraLaCuenta()
        {
            string codigo = NuevoCodigo();
            IUsuario usuario = new GestionAD().User;
            Assert.True(usuario.CreacionUsuario(Datos(codigo, "Ventas")));
            Assert.NotNull(Cuenta(codigo));
            Assert.True(usuario.RollBack());
            Assert.Null(Cuenta(codigo));
        }

        [Fact]
        public void Modificacion_YCambiarEstado()
        {
            string codigo = NuevoCodigo();
            Creado(codigo);

            DatosUsuario cambios = new DatosUsuario();
            cambios.CodigoUsuario = codigo;
            cambios.Nombres = "Beatriz";
            cambios.PrimerApellido = "Cambiada";
            cambios.SegundoApellido = "Otra";
            cambios.Email = "N.A";
            IUsuario usuario = new GestionAD().User;
            Assert.True(usuario.ModificacionUsuario(cambios));
            SearchResult cuenta = Cuenta(codigo);
            Assert.Equal("Beatriz", Atributo(cuenta, "givenName"));
            Assert.Equal("Cambiada Otra", Atributo(cuenta, "sn"));
            Assert.Equal("Beatriz Cambiada Otra", Atributo(cuenta, "displayName"));
            Assert.Equal(codigo.ToLower() + "@localhost", Atributo(cuenta, "mail"));

            // Bloqueado 1 deshabilita la cuenta; otro valor la habilita.
            DatosUsuario estado = new DatosUsuario();
            estado.CodigoUsuario = codigo;
            estado.Bloqueado = 0;
            Assert.True(usuario.CambiarEstado(estado));
            Assert.Equal("512", Atributo(Cuenta(codigo), "userAccountControl"));
            estado.Bloqueado = 1;
            Assert.True(usuario.CambiarEstado(estado));
            Assert.Equal("514", Atributo(Cuenta(codigo), "userAccountControl"));
            // El RollBack de un cambio de estado devuelve el estado anterior.
            Assert.True(usuario.RollBack());
            Assert.Equal("512", Atributo(Cuenta(codigo), "userAccountControl"));

            DatosUsuario desconocido = Datos(NuevoCodigo());
            Assert.Throws<PrincipalExistsException>(() => usuario.ModificacionUsuario(desconocido));
            Assert.Throws<PrincipalExistsException>(() => usuario.CambiarEstado(desconocido));
        }

        [Fact]
        public void Claves_GenericaYCambioConLaAnterior()
        {
            string codigo = NuevoCodigo();
            IUsuario usuario = Creado(codigo);

            Assert.True(usuario.SetPassworGenericoAutomatico(codigo, "Generica.1"));
            EntrarComo(codigo, "Generica.1");

            Assert.True(usuario.SetPassWord(codigo, "Generica.1", "Nueva.2"));
            EntrarComo(codigo, "Nueva.2");

            Assert.ThrowsAny<Exception>(() => usuario.SetPassWord(codigo, "Equivocada", "Otra.3"));
            EntrarComo(codigo, "Nueva.2");
            Assert.ThrowsAny<Exception>(() => EntrarComo(codigo, "Otra.3"));

            Exception ex = Assert.Throws<PrincipalExistsException>(() => usuario.SetPassWord(NuevoCodigo(), "a", "b"));
            Assert.Equal("combinacion de usuario y contrasena incorrectos", ex.Message);
        }

        [Fact]
        public void ModificarGrupos_AgregaYQuitaYListarGrupos()
        {
            string codigo = NuevoCodigo();
            IUsuario usuario = Creado(codigo, "Ventas");

            GruposSistema cambios = new GruposSistema();
            cambios.AddGrupoSistema("Contabilidad", "Contabilidad", GrupoSistema.AGREGAR, Sistema);
            cambios.AddGrupoSistema("Ventas", "Ventas", GrupoSistema.ELIMINAR, Sistema);
            cambios.AddGrupoSistema("Sistemas", "Sistemas", GrupoSistema.AGREGAR, "OTRO SISTEMA");
            Assert.True(string.IsNullOrEmpty(usuario.ModificarGrupos(codigo, cambios)));
            Assert.Equal(new List<string> { "Contabilidad" }, GruposDe(codigo));

            // Un grupo que no existe se informa en el mensaje; los demas se cambian.
            GruposSistema conError = new GruposSistema();
            conError.AddGrupoSistema("NoExiste", "NoExiste", GrupoSistema.AGREGAR, Sistema);
            conError.AddGrupoSistema("Sistemas", "Sistemas", GrupoSistema.AGREGAR, Sistema);
            Assert.Contains("No se pudo 1 el usuario: " + codigo + " del grupo: NoExiste", usuario.ModificarGrupos(codigo, conError));
            Assert.Equal(new List<string> { "Contabilidad", "Sistemas" }, GruposDe(codigo));

            GestorPadre gestor = new GestionAD();
            List<string> propios = new List<string>();
            foreach (GrupoSistema grupo in gestor.ListarGrupos(codigo, null).grupos)
            {
                Assert.Equal(Sistema, grupo.tipoSistema);
                propios.Add(grupo.codigo);
            }
            propios.Sort();
            Assert.Equal(new List<string> { "Contabilidad", "Sistemas" }, propios);

            List<string> todos = new List<string>();
            foreach (GrupoSistema grupo in gestor.ListarGrupos(null, null).grupos)
                todos.Add(grupo.codigo);
            Assert.Contains("Ventas", todos);
            Assert.Contains("Contabilidad", todos);
            Assert.DoesNotContain("Administradores del dominio", todos);
            Assert.DoesNotContain("Usuarios", todos);

            List<string> unidades = new List<string>();
            foreach (GrupoSistema grupo in gestor.ListarGrupos("", "unidades").grupos)
                unidades.Add(grupo.codigo);
            Assert.Equal(new List<string> { "Usuarios" }, unidades);

            Assert.Throws<PrincipalExistsException>(() => usuario.ModificarGrupos(NuevoCodigo(), cambios));
        }
    }
}
