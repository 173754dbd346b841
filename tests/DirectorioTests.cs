/*
 * Exercises the directory side of user management end to end. Each test drives an IUsuario
 * obtained from GestionAD to create, modify, change state, set passwords, change groups or roll
 * back. It then checks the effect by reading the LDAP server back through the ldapsearch and
 * ldapwhoami command-line tools, not through the code under test. NuevoCodigo gives each test a
 * fresh account code so tests share no directory entries. Buscar and Cuenta turn LDIF output into
 * case-insensitive attribute maps, from which GruposDe and EntraComo derive membership and bind
 * success. The helpers are internal so GestorTransaccionTests reuses them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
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
        /// <summary>
        /// Groups built by Datos carry this system name. The group test shows that an entry tagged
        /// with any other system is not applied to the directory.
        /// </summary>
        private const string Sistema = "DIRECTORIO ACTIVO";
        /// <summary>
        /// Bind identity used only by Buscar, so every read-back is done as this administrator and
        /// not as the account being tested.
        /// </summary>
        private const string Admin = "CN=admin,DC=localhost", ClaveAdmin = "Admin.2026";

        #region Ayudas

        internal static string NuevoCodigo()
        {
            // Returns "T" plus the first 8 hex digits of a new GUID in upper case, for example
            // T3F9A0C21, so codes are nine characters long and always start with T.
            return "T" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
        }

        internal static DatosUsuario Datos(string codigo, params string[] grupos)
        {
            // The second surname is the code itself, so cn comes out as "Ana Prueba " plus the
            // code and is unique per account. The mail is the lower-cased code at localhost, and
            // Bloqueado 0 asks for an enabled account. Each named group is added with AGREGAR
            // under Sistema, so the directory applies it.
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

        /// <summary>Las entradas que ldapsearch encuentra bajo DC=localhost, atributo por atributo.</summary>
        internal static List<Dictionary<string, List<string>>> Buscar(string filtro)
        {
            // Runs a simple bind (-x) with LDIF output stripped of comments and version (-LLL) and
            // with no line wrapping, so each attribute sits on exactly one line for the parser
            // below. The trailing "*" requests all user attributes.
            string salida = Ejecutar("ldapsearch", "-x -LLL -o ldif-wrap=no -H ldap://127.0.0.1:389 -D \"" + Admin + "\" -w " + ClaveAdmin
                + " -b DC=localhost \"" + filtro + "\" \"*\"", out int codigo);
            // A non-zero exit from ldapsearch fails the test here instead of being read as an
            // empty result.
            Assert.Equal(0, codigo);
            List<Dictionary<string, List<string>>> entradas = new List<Dictionary<string, List<string>>>();
            // LDIF separates entries with a blank line. Carriage returns were already removed in
            // Ejecutar, so splitting on two newlines is enough.
            foreach (string bloque in salida.Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                Dictionary<string, List<string>> entrada = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                foreach (string linea in bloque.Split('\n'))
                {
                    int dosPuntos = linea.IndexOf(':');
                    // Lines with no colon, or starting with one, are skipped. A line such as "cn:
                    // Ana" splits at its first colon into name cn and value Ana.
                    if (dosPuntos <= 0) continue;
                    // A double colon marks a Base64 value, which is decoded as UTF-8 before it is
                    // stored.
                    bool base64 = linea.Length > dosPuntos + 1 && linea[dosPuntos + 1] == ':';
                    string valor = linea.Substring(dosPuntos + (base64 ? 2 : 1)).Trim();
                    if (base64) valor = Encoding.UTF8.GetString(Convert.FromBase64String(valor));
                    string nombre = linea.Substring(0, dosPuntos);
                    // Repeated attributes such as member or objectClass collect into one list in
                    // printed order. The "dn:" line is stored under the key dn, which Cuenta's
                    // callers read as the account's full DN.
                    if (!entrada.ContainsKey(nombre)) entrada[nombre] = new List<string>();
                    entrada[nombre].Add(valor);
                }
                // Blocks that held no attribute lines are dropped, so a search with no match
                // returns an empty list.
                if (entrada.Count > 0) entradas.Add(entrada);
            }
            return entradas;
        }

        private static string Ejecutar(string programa, string argumentos, out int codigo)
        {
            ProcessStartInfo inicio = new ProcessStartInfo(programa, argumentos) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            using (Process proceso = Process.Start(inicio))
            {
                // Standard output is read to the end before WaitForExit so the child cannot block
                // on a full pipe. Carriage returns are stripped so the parser only has to handle
                // \n.
                string salida = proceso.StandardOutput.ReadToEnd();
                proceso.WaitForExit();
                codigo = proceso.ExitCode;
                return salida.Replace("\r", "");
            }
        }

        /// <summary>La cuenta del usuario leida del directorio, o null.</summary>
        internal static Dictionary<string, List<string>> Cuenta(string codigo)
        {
            // Yields null when no user has that sAMAccountName, which the rollback and failure
            // tests assert on.
            return Buscar("(&(objectClass=user)(sAMAccountName=" + codigo + "))").FirstOrDefault();
        }

        internal static string Atributo(Dictionary<string, List<string>> entrada, string nombre)
        {
            // Returns only the first value, or null when the attribute is absent. A null entry
            // throws, so callers must already know the account exists.
            return entrada.ContainsKey(nombre) ? entrada[nombre][0] : null;
        }

        /// <summary>Los grupos cuyo atributo member tiene al usuario.</summary>
        internal static List<string> GruposDe(string codigo)
        {
            // Matches groups whose member holds the user's full DN and sorts their cn values, so
            // comparisons with expected lists do not depend on server order.
            return Buscar("(&(objectClass=group)(member=" + Atributo(Cuenta(codigo), "dn") + "))")
                .Select(g => Atributo(g, "cn")).OrderBy(g => g).ToList();
        }

        /// <summary>Si el usuario entra al directorio con esa clave.</summary>
        internal static bool EntraComo(string codigo, string clave)
        {
            // ldapwhoami exits 0 only when the simple bind as that DN with that password succeeds,
            // so its output is ignored.
            Ejecutar("ldapwhoami", "-x -H ldap://127.0.0.1:389 -D \"" + Atributo(Cuenta(codigo), "dn") + "\" -w " + clave, out int resultado);
            return resultado == 0;
        }

        private static IUsuario Creado(string codigo, params string[] grupos)
        {
            // Creates the account and commits it, asserting that both steps succeed. The same
            // instance is returned so that later calls, including RollBack, work on its own
            // history.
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

            Dictionary<string, List<string>> cuenta = Cuenta(codigo);
            // cn joins the given name and both surnames, and sn holds the two surnames.
            // userPrincipalName keeps the code's case, while mail is lower-cased.
            Assert.Equal("Ana Prueba " + codigo, Atributo(cuenta, "cn"));
            Assert.Equal("Ana", Atributo(cuenta, "givenName"));
            Assert.Equal("Prueba " + codigo, Atributo(cuenta, "sn"));
            Assert.Equal(codigo.ToLower() + "@localhost", Atributo(cuenta, "mail"));
            Assert.Equal(codigo + "@localhost", Atributo(cuenta, "userPrincipalName"));
            // Bloqueado 0 deja la cuenta habilitada.
            Assert.Equal("512", Atributo(cuenta, "userAccountControl"));
            Assert.Equal(new List<string> { "Sistemas", "Ventas" }, GruposDe(codigo));
            Assert.True(EntraComo(codigo, "Clave.123"));

            // A second GestionAD instance sees the committed account. Creating it again throws
            // PrincipalExistsException and leaves its groups as they were.
            IUsuario otro = new GestionAD().User;
            Assert.True(otro.ExisteUsuario(codigo));
            Assert.False(otro.ExisteUsuario(NuevoCodigo()));
            Assert.Throws<PrincipalExistsException>(() => otro.CreacionUsuario(Datos(codigo)));
            Assert.Equal(new List<string> { "Sistemas", "Ventas" }, GruposDe(codigo));

            // Dos creaciones en una unidad con la misma instancia quedan en esa unidad.
            foreach (string enUnidad in new[] { NuevoCodigo(), NuevoCodigo() })
            {
                DatosUsuario datos = Datos(enUnidad);
                // UnidadOrganizacional "Usuarios" places the account under ou=Usuarios. The DN is
                // lower-cased so the suffix check ignores the case of its components.
                datos.UnidadOrganizacional = "Usuarios";
                Assert.True(otro.CreacionUsuario(datos));
                Assert.EndsWith(",ou=usuarios,dc=localhost", Atributo(Cuenta(enUnidad), "dn").ToLower());
            }
        }

        [Fact]
        public void RollBack_DeUnaCreacionBorraLaCuenta()
        {
            string codigo = NuevoCodigo();
            IUsuario usuario = new GestionAD().User;
            // No Commit is made, so RollBack on the same instance removes the account created
            // here, and the entry exists only between the two calls.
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
            // Email "N.A" leaves mail unchanged, as the assertion below shows, while the name
            // fields are replaced.
            cambios.Email = "N.A";
            IUsuario usuario = new GestionAD().User;
            Assert.True(usuario.ModificacionUsuario(cambios));
            Dictionary<string, List<string>> cuenta = Cuenta(codigo);
            Assert.Equal("Beatriz", Atributo(cuenta, "givenName"));
            Assert.Equal("Cambiada Otra", Atributo(cuenta, "sn"));
            // displayName is rebuilt from the new given name and surnames.
            Assert.Equal("Beatriz Cambiada Otra", Atributo(cuenta, "displayName"));
            Assert.Equal(codigo.ToLower() + "@localhost", Atributo(cuenta, "mail"));

            // Bloqueado 1 deshabilita la cuenta; otro valor la habilita.
            DatosUsuario estado = new DatosUsuario();
            estado.CodigoUsuario = codigo;
            estado.Bloqueado = 0;
            Assert.True(usuario.CambiarEstado(estado));
            // 512 is the standard userAccountControl value for an enabled normal account, and 514
            // adds the account-disabled bit (2).
            Assert.Equal("512", Atributo(Cuenta(codigo), "userAccountControl"));
            estado.Bloqueado = 1;
            Assert.True(usuario.CambiarEstado(estado));
            Assert.Equal("514", Atributo(Cuenta(codigo), "userAccountControl"));
            // El RollBack de un cambio de estado devuelve el estado anterior.
            Assert.True(usuario.RollBack());
            Assert.Equal("512", Atributo(Cuenta(codigo), "userAccountControl"));

            DatosUsuario desconocido = Datos(NuevoCodigo());
            // Both calls report an unknown account with PrincipalExistsException, the same type
            // that is thrown for a duplicate creation.
            Assert.Throws<PrincipalExistsException>(() => usuario.ModificacionUsuario(desconocido));
            Assert.Throws<PrincipalExistsException>(() => usuario.CambiarEstado(desconocido));
        }

        [Fact]
        public void Claves_GenericaYCambioConLaAnterior()
        {
            string codigo = NuevoCodigo();
            IUsuario usuario = Creado(codigo);

            // The generic password is set without the old one. SetPassWord below instead needs the
            // current password to be right.
            Assert.True(usuario.SetPassworGenericoAutomatico(codigo, "Generica.1"));
            Assert.True(EntraComo(codigo, "Generica.1"));

            Assert.True(usuario.SetPassWord(codigo, "Generica.1", "Nueva.2"));
            Assert.True(EntraComo(codigo, "Nueva.2"));
            // El RollBack de un cambio de clave no deshace la creacion anterior.
            Assert.False(usuario.RollBack());
            Assert.NotNull(Cuenta(codigo));

            // A wrong old password throws, and the previous password stays valid while the
            // requested one was never set.
            Assert.ThrowsAny<Exception>(() => usuario.SetPassWord(codigo, "Equivocada", "Otra.3"));
            Assert.True(EntraComo(codigo, "Nueva.2"));
            Assert.False(EntraComo(codigo, "Otra.3"));

            // For an unknown account the exception message is checked word for word.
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
            // An empty or null return means every change was applied. The Sistemas entry tagged
            // with another system is skipped, so only Contabilidad remains.
            Assert.True(string.IsNullOrEmpty(usuario.ModificarGrupos(codigo, cambios)));
            Assert.Equal(new List<string> { "Contabilidad" }, GruposDe(codigo));

            // Un grupo que no existe se informa en el mensaje; los demas se cambian.
            GruposSistema conError = new GruposSistema();
            conError.AddGrupoSistema("NoExiste", "NoExiste", GrupoSistema.AGREGAR, Sistema);
            conError.AddGrupoSistema("Sistemas", "Sistemas", GrupoSistema.AGREGAR, Sistema);
            conError.AddGrupoSistema("Administradores del dominio", "Administradores del dominio", GrupoSistema.AGREGAR, Sistema);
            // Only the failing group is reported. Sistemas and the critical group are still added,
            // as the next assertion shows.
            Assert.Contains("No se pudo 1 el usuario: " + codigo + " del grupo: NoExiste", usuario.ModificarGrupos(codigo, conError));
            Assert.Equal(new List<string> { "Administradores del dominio", "Contabilidad", "Sistemas" }, GruposDe(codigo));

            GestorPadre gestor = new GestionAD();
            List<string> propios = new List<string>();
            // With a user code, ListarGrupos lists that user's groups, each tagged with the
            // directory system name. The critical group added above is left out.
            foreach (GrupoSistema grupo in gestor.ListarGrupos(codigo, null).grupos)
            {
                Assert.Equal(Sistema, grupo.tipoSistema);
                propios.Add(grupo.codigo);
            }
            propios.Sort();
            // El grupo critico no aparece en la lista del usuario.
            Assert.Equal(new List<string> { "Contabilidad", "Sistemas" }, propios);

            List<string> todos = new List<string>();
            // A null code lists all groups, without the critical group or the Usuarios unit.
            foreach (GrupoSistema grupo in gestor.ListarGrupos(null, null).grupos)
                todos.Add(grupo.codigo);
            Assert.Contains("Ventas", todos);
            Assert.Contains("Contabilidad", todos);
            Assert.DoesNotContain("Administradores del dominio", todos);
            Assert.DoesNotContain("Usuarios", todos);

            List<string> unidades = new List<string>();
            // An empty code with "unidades" lists organizational units instead of groups, here
            // only Usuarios.
            foreach (GrupoSistema grupo in gestor.ListarGrupos("", "unidades").grupos)
                unidades.Add(grupo.codigo);
            Assert.Equal(new List<string> { "Usuarios" }, unidades);

            // Changing groups for an unknown code also throws PrincipalExistsException.
            Assert.Throws<PrincipalExistsException>(() => usuario.ModificarGrupos(NuevoCodigo(), cambios));
            // Los grupos de un usuario que no esta en el directorio son un error, no una lista vacia.
            Assert.ThrowsAny<Exception>(() => gestor.ListarGrupos(NuevoCodigo(), null));
        }
    }
}
