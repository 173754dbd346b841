/*
 * Tests the database side of user management through GestionBD for the employee store and
 * GestionBDSieweb for the SIEWEB store. Each test makes a user under a fresh code from
 * DirectorioTests.NuevoCodigo, so runs don't collide over shared tables. It then runs each
 * operation on a new IUsuario, ends it with Commit or RollBack, and checks the stored rows with
 * separate parameterised SELECTs. Those queries go through Consultar, which opens its own
 * SqlConnection per call, so only what the code under test has made visible shows up there. Datos
 * and Creado put together the input and the committed starting user that most tests build on.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Xunit;
using Zendanex.GUWCF.Seguridad.GU.BusinessL;
using Zendanex.Servicio.Framework.Data;

namespace Security.Tests
{
    /// <summary>
    /// El lado de base de datos de 002 (UsuarioBD, UsuarioBDSieweb y GrupoBDSieweb tal como los
    /// arman GestionBD y GestionBDSieweb), por el reemplazo de SQL Server sobre PostgreSQL; cada
    /// resultado se lee de vuelta de la base.
    /// </summary>
    public class BaseDatosTests
    {
        /// <summary>
        /// The system type given to SIEWEB groups. The group test shows that a group with another
        /// type, such as "DIRECTORIO ACTIVO", is left out of the SIEWEB tables.
        /// </summary>
        private const string Sieweb = "SIEWEB";

        #region Ayudas

        /// <summary>Una consulta con parametros sobre la misma base que usa 002.</summary>
        internal static DataTable Consultar(string sql, params object[] valores)
        {
            // The configured DBConnectionString goes through GetConnectionString before use, and a
            // new connection is made for every query.
            string conexion = ZendanexCryptedSqlDatabase.GetConnectionString(ConfigurationManager.ConnectionStrings["DBConnectionString"].ConnectionString);
            using (SqlConnection con = new SqlConnection(conexion))
            {
                SqlCommand comando = new SqlCommand(sql, con);
                // Values bind by position: the i-th argument becomes @p{i}. So Consultar(sql, "X")
                // binds @p0 to "X", and each SQL text here names its values @p0, @p1 and so on.
                for (int i = 0; i < valores.Length; i++)
                    comando.Parameters.AddWithValue("@p" + i, valores[i]);
                DataTable tabla = new DataTable();
                // Fill opens and closes the connection itself when it is closed; the using block
                // then disposes it.
                new SqlDataAdapter(comando).Fill(tabla);
                return tabla;
            }
        }

        internal static DataRow Empleado(string codigo)
        {
            // Column names are quoted so their mixed case matches the stored names.
            DataTable t = Consultar("SELECT * FROM usuarioempleado WHERE \"USUEMPCodigoEmpleado\" = @p0", codigo);
            // Gives null rather than throwing when no row matches, so rollback checks can use
            // Assert.Null.
            return t.Rows.Count == 0 ? null : t.Rows[0];
        }

        internal static DataRow UsuarioSieweb(string codigo)
        {
            DataTable t = Consultar("SELECT * FROM usuarios WHERE \"USUcodigo\" = @p0", codigo);
            return t.Rows.Count == 0 ? null : t.Rows[0];
        }

        internal static string[] GruposSieweb(string codigo)
        {
            // ORDER BY 1 sorts on the group column, so the array compares with a fixed order:
            // groups added as VENTAS, CONSULTA come back as CONSULTA, VENTAS.
            return Consultar("SELECT \"USUGRUgrupo\" FROM usuariosgrupos WHERE \"USUGRUusuario\" = @p0 ORDER BY 1", codigo)
                .Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray();
        }

        internal static DatosUsuario Datos(string codigo, params string[] gruposSieweb)
        {
            DatosUsuario datos = DirectorioTests.Datos(codigo);
            // This "ID" prefix is what the tests later expect in USUEMPIdEmpleado,
            // USUidentificacion and GetIdUsuario.
            datos.IdUsuario = "ID" + codigo;
            foreach (string grupo in gruposSieweb)
                datos.Grupos.AddGrupoSistema(grupo, grupo, GrupoSistema.AGREGAR, Sieweb);
            return datos;
        }

        private static IUsuario Creado(GestorPadre gestor, DatosUsuario datos)
        {
            // A false from creation or commit fails the test here, before any stored row is
            // checked.
            Assert.True(gestor.User.CreacionUsuario(datos));
            Assert.True(gestor.User.Commit());
            return gestor.User;
        }

        #endregion

        #region Almacen de empleados

        [Fact]
        public void Empleados_CreacionConsultasYRollBack()
        {
            string codigo = DirectorioTests.NuevoCodigo();
            IUsuario usuario = Creado(new GestionBD(), Datos(codigo));

            DataRow fila = Empleado(codigo);
            Assert.Equal("ID" + codigo, fila["USUEMPIdEmpleado"]);
            Assert.Equal("Ana", fila["USUEMPNombre"]);
            // The employee state reads back as the string "1", while TipoRegistro on the next line
            // reads back as the integer 1.
            Assert.Equal("1", fila["USUEMPIdEstadoEmpleado"]);
            Assert.Equal("Bogota", fila["USUEMPIdCiudad"]);
            Assert.Equal(1, fila["USUEMPTipoRegistro"]);

            // A new GestionBD instance checks that the committed user is visible outside the
            // object that created it.
            IUsuario otro = new GestionBD().User;
            Assert.True(otro.ExisteUsuario(codigo));
            Assert.False(otro.ExisteUsuario(DirectorioTests.NuevoCodigo()));
            Assert.Equal("ID" + codigo, otro.GetIdUsuario(codigo));
            Assert.Equal(codigo, otro.GetCodigoUsuario("ID" + codigo));
            // An unknown id gives an empty string, not null and not an exception.
            Assert.Equal(string.Empty, otro.GetCodigoUsuario("NOEXISTE"));
            Assert.Contains("<USUEMPIdEmpleado>ID" + codigo + "</USUEMPIdEmpleado>", otro.GetDatosBasicosU(codigo));
            // Creating a code that already exists throws, and the message prefix names the
            // employee store.
            Exception ex = Assert.ThrowsAny<Exception>(() => otro.CreacionUsuario(Datos(codigo)));
            Assert.StartsWith("El usuario ya existe en la base de datos de Empleados", ex.Message);

            string otroCodigo = DirectorioTests.NuevoCodigo();
            IUsuario revertido = new GestionBD().User;
            Assert.True(revertido.CreacionUsuario(Datos(otroCodigo)));
            // RollBack on an uncommitted creation returns true and leaves no row behind.
            Assert.True(revertido.RollBack());
            Assert.Null(Empleado(otroCodigo));
        }

        [Fact]
        public void Empleados_ModificacionTransferenciaEstadoYRetiro()
        {
            string codigo = DirectorioTests.NuevoCodigo();
            Creado(new GestionBD(), Datos(codigo));

            DatosUsuario cambios = new DatosUsuario();
            cambios.CodigoUsuario = codigo;
            cambios.Nombres = "Beatriz";
            cambios.IdCiudad = "Cali";
            IUsuario usuario = new GestionBD().User;
            Assert.True(usuario.ModificacionUsuario(cambios));
            Assert.True(usuario.Commit());
            DataRow fila = Empleado(codigo);
            Assert.Equal("Beatriz", fila["USUEMPNombre"]);
            // Only the code, name and city are set here, yet the first surname keeps its stored
            // value: fields left unset are not overwritten.
            Assert.Equal("Prueba", fila["USUEMPPrimerApellido"]);
            Assert.Equal("Cali", fila["USUEMPIdCiudad"]);

            DatosUsuario traslado = new DatosUsuario();
            traslado.CodigoUsuario = codigo;
            traslado.Proceso = "P99";
            traslado.Establecimiento = "EST99";
            usuario = new GestionBD().User;
            Assert.True(usuario.Transferencia(traslado));
            Assert.True(usuario.Commit());
            Assert.Equal("EST99", Empleado(codigo)["USUEMPEstablecimiento"]);

            // Bloqueado 1 guarda el estado "0"; otro valor, "1".
            DatosUsuario estado = new DatosUsuario();
            estado.CodigoUsuario = codigo;
            estado.Bloqueado = 1;
            usuario = new GestionBD().User;
            Assert.True(usuario.CambiarEstado(estado));
            Assert.True(usuario.Commit());
            Assert.Equal("0", Empleado(codigo)["USUEMPIdEstadoEmpleado"]);
            // Sin Bloqueado ni estado, la modificacion conserva el estado guardado.
            DatosUsuario sinEstado = new DatosUsuario();
            sinEstado.CodigoUsuario = codigo;
            usuario = new GestionBD().User;
            Assert.True(usuario.ModificacionUsuario(sinEstado));
            Assert.True(usuario.Commit());
            Assert.Equal("0", Empleado(codigo)["USUEMPIdEstadoEmpleado"]);

            DatosUsuario retiro = new DatosUsuario();
            retiro.CodigoUsuario = codigo;
            // TipoRegistro 3 is stored as given, and Bloqueado 0 gives state "1" on the lines
            // below.
            retiro.TipoRegistro = 3;
            retiro.Bloqueado = 0;
            usuario = new GestionBD().User;
            Assert.True(usuario.Retiro(retiro));
            Assert.True(usuario.Commit());
            Assert.Equal(3, Empleado(codigo)["USUEMPTipoRegistro"]);
            Assert.Equal("1", Empleado(codigo)["USUEMPIdEstadoEmpleado"]);

            DatosUsuario desconocido = Datos(DirectorioTests.NuevoCodigo());
            // A code that was never created makes the modification throw, with a message naming
            // the employees store.
            Exception ex = Assert.ThrowsAny<Exception>(() => new GestionBD().User.ModificacionUsuario(desconocido));
            Assert.StartsWith("El usuario no existe en la base de datos de empleados", ex.Message);
        }

        #endregion

        #region SIEWEB

        [Fact]
        public void Sieweb_CreacionConHorarioYGruposConsultasYRollBack()
        {
            string codigo = DirectorioTests.NuevoCodigo();
            Creado(new GestionBDSieweb(), Datos(codigo, "VENTAS", "CONSULTA"));

            DataRow fila = UsuarioSieweb(codigo);
            Assert.Equal("Ana", fila["USUnombre"]);
            Assert.Equal("Prueba " + codigo, fila["USUapellidos"]);
            Assert.Equal("ID" + codigo, fila["USUidentificacion"]);
            // USUBloqueado reads back as a bool, so it is compared with false rather than 0.
            Assert.Equal(false, fila["USUBloqueado"]);
            Assert.Equal("ACT", fila["USUestado"]);
            // La contrasena se guarda encriptada con cEncriptar.
            Assert.Equal("Clave.123", new PelvoVex.Librerias.cEncriptar().DesEncriptar((string)fila["USUcontrasena"]));
            Assert.Equal(new[] { "CONSULTA", "VENTAS" }, GruposSieweb(codigo));
            // Sin horario dado, la semana por defecto de la configuracion.
            Assert.Equal(7, Consultar("SELECT * FROM horariousuario WHERE \"HORUSUusuario\" = @p0", codigo).Rows.Count);

            IUsuario otro = new GestionBDSieweb().User;
            Assert.True(otro.ExisteUsuario(codigo));
            Assert.False(otro.ExisteUsuario(DirectorioTests.NuevoCodigo()));
            Assert.Equal("ID" + codigo, otro.GetIdUsuario(codigo));
            Assert.Equal(codigo, otro.GetCodigoUsuario("ID" + codigo));
            string basicos = otro.GetDatosBasicosU(codigo);
            Assert.Contains("<USUcodigo>" + codigo + "</USUcodigo>", basicos);
            // Neither the password column nor its value shows in the basic-data XML.
            Assert.DoesNotContain("contrasena", basicos);

            string otroCodigo = DirectorioTests.NuevoCodigo();
            IUsuario revertido = new GestionBDSieweb().User;
            Assert.True(revertido.CreacionUsuario(Datos(otroCodigo, "VENTAS")));
            Assert.True(revertido.RollBack());
            Assert.Null(UsuarioSieweb(otroCodigo));
            // The group rows are rolled back together with the user row.
            Assert.Empty(GruposSieweb(otroCodigo));

            // Un grupo que SIEWEB no tiene hace fallar la creacion.
            string sinGrupo = DirectorioTests.NuevoCodigo();
            IUsuario fallido = new GestionBDSieweb().User;
            // After the failed creation, RollBack still returns true and leaves no user row, so
            // the user insert made before the bad group is undone too.
            Assert.ThrowsAny<Exception>(() => fallido.CreacionUsuario(Datos(sinGrupo, "NOEXISTE")));
            Assert.True(fallido.RollBack());
            Assert.Null(UsuarioSieweb(sinGrupo));
        }

        [Fact]
        public void Sieweb_ModificacionEstadoRetiroYClaves()
        {
            string codigo = DirectorioTests.NuevoCodigo();
            Creado(new GestionBDSieweb(), Datos(codigo));

            DatosUsuario cambios = new DatosUsuario();
            cambios.CodigoUsuario = codigo;
            cambios.Nombres = "Beatriz";
            // USUapellidos holds both surnames joined by a space. Creation stored "Prueba " +
            // code, and setting SegundoApellido to "Otra" gives "Prueba Otra".
            cambios.SegundoApellido = "Otra";
            IUsuario usuario = new GestionBDSieweb().User;
            Assert.True(usuario.ModificacionUsuario(cambios));
            Assert.True(usuario.Commit());
            Assert.Equal("Beatriz", UsuarioSieweb(codigo)["USUnombre"]);
            Assert.Equal("Prueba Otra", UsuarioSieweb(codigo)["USUapellidos"]);

            usuario = new GestionBDSieweb().User;
            // The same cambios object is reused for a transfer; only its success is checked.
            Assert.True(usuario.Transferencia(cambios));
            Assert.True(usuario.Commit());

            DatosUsuario estado = new DatosUsuario();
            estado.CodigoUsuario = codigo;
            estado.Bloqueado = 1;
            // With Bloqueado 1 and Activar 1, both USUBloqueado and USUdesactivar read back true.
            estado.Activar = 1;
            usuario = new GestionBDSieweb().User;
            Assert.True(usuario.CambiarEstado(estado));
            Assert.True(usuario.Commit());
            Assert.Equal(true, UsuarioSieweb(codigo)["USUBloqueado"]);
            Assert.Equal(true, UsuarioSieweb(codigo)["USUdesactivar"]);

            // Sin Bloqueado ni estado, se conservan el bloqueo y los apellidos guardados.
            DatosUsuario sinEstado = new DatosUsuario();
            sinEstado.CodigoUsuario = codigo;
            sinEstado.Activar = 1;
            usuario = new GestionBDSieweb().User;
            Assert.True(usuario.CambiarEstado(sinEstado));
            Assert.True(usuario.Commit());
            sinEstado = new DatosUsuario();
            sinEstado.CodigoUsuario = codigo;
            usuario = new GestionBDSieweb().User;
            Assert.True(usuario.ModificacionUsuario(sinEstado));
            Assert.True(usuario.Commit());
            Assert.Equal(true, UsuarioSieweb(codigo)["USUBloqueado"]);
            Assert.Equal("Prueba Otra", UsuarioSieweb(codigo)["USUapellidos"]);

            DatosUsuario retiro = new DatosUsuario();
            retiro.CodigoUsuario = codigo;
            retiro.Bloqueado = 1;
            // Retiro writes Estado as given, here "RET", into USUestado.
            retiro.Estado = "RET";
            usuario = new GestionBDSieweb().User;
            Assert.True(usuario.Retiro(retiro));
            Assert.True(usuario.Commit());
            Assert.Equal("RET", UsuarioSieweb(codigo)["USUestado"]);

            usuario = new GestionBDSieweb().User;
            Assert.True(usuario.SetPassworGenericoAutomatico(codigo, "Generica.1"));
            Assert.True(usuario.Commit());
            // The generic password reads back exactly as passed, unlike the password from
            // creation, which is stored encrypted.
            Assert.Equal("Generica.1", UsuarioSieweb(codigo)["USUcontrasena"]);
            usuario = new GestionBDSieweb().User;
            Assert.True(usuario.SetPassWord(codigo, "Generica.1", "Nueva.2"));
            Assert.True(usuario.Commit());
            Assert.Equal("Nueva.2", UsuarioSieweb(codigo)["USUcontrasena"]);
            usuario = new GestionBDSieweb().User;
            // A wrong current password surfaces as a SqlException whose first error carries the
            // message. RollBack then succeeds and the stored password is still "Nueva.2".
            SqlException error = Assert.Throws<SqlException>(() => usuario.SetPassWord(codigo, "Equivocada", "Otra.3"));
            Assert.Equal("combinacion de usuario y contrasena incorrectos", error.Errors[0].Message);
            Assert.True(usuario.RollBack());
            Assert.Equal("Nueva.2", UsuarioSieweb(codigo)["USUcontrasena"]);

            DatosUsuario desconocido = Datos(DirectorioTests.NuevoCodigo());
            Exception ex = Assert.ThrowsAny<Exception>(() => new GestionBDSieweb().User.CambiarEstado(desconocido));
            Assert.StartsWith("El usuario no existe en la base de datos de SieWeb", ex.Message);
            // An unknown user gets the same message as a wrong password.
            ex = Assert.ThrowsAny<Exception>(() => new GestionBDSieweb().User.SetPassWord(desconocido.CodigoUsuario, "a", "b"));
            Assert.Equal("combinacion de usuario y contrasena incorrectos", ex.Message);
        }

        [Fact]
        public void Sieweb_HorariosGruposYListados()
        {
            string codigo = DirectorioTests.NuevoCodigo();
            IUsuario usuario = Creado(new GestionBDSieweb(), Datos(codigo, "VENTAS"));

            HorarioUsuario horario = new HorarioUsuario();
            horario.horario.Add(new DiaLaboral { dia = 1, horaInicio = 7, horaFinal = 15 });
            horario.horario.Add(new DiaLaboral { dia = 3, horaInicio = 9, horaFinal = 18 });
            // ModificarHorario gives null on success. The user's two rows then replace the seven
            // default days, as the count below checks.
            Assert.Null(usuario.ModificarHorario(codigo, horario));
            string horarios = new GestionBDSieweb().User.ListarHorarios(codigo);
            Assert.Contains("<HORUSUdia>3</HORUSUdia>", horarios);
            Assert.Contains("<HORUSUhorafinal>18</HORUSUhorafinal>", horarios);
            Assert.Equal(2, Consultar("SELECT * FROM horariousuario WHERE \"HORUSUusuario\" = @p0", codigo).Rows.Count);

            GruposSistema cambios = new GruposSistema();
            cambios.AddGrupoSistema("CARTERA", "Cartera", GrupoSistema.AGREGAR, Sieweb);
            cambios.AddGrupoSistema("VENTAS", "Ventas", GrupoSistema.ELIMINAR, Sieweb);
            cambios.AddGrupoSistema("ADMIN", "Administradores", GrupoSistema.AGREGAR, "DIRECTORIO ACTIVO");
            // An empty string means success: CARTERA is added, VENTAS is removed and ADMIN, whose
            // system is not SIEWEB, is ignored.
            Assert.Equal(string.Empty, usuario.ModificarGrupos(codigo, cambios));
            Assert.Equal(new[] { "CARTERA" }, GruposSieweb(codigo));

            // Un grupo que no existe hace fallar el lote de altas entero.
            GruposSistema conError = new GruposSistema();
            conError.AddGrupoSistema("ADMIN", "Administradores", GrupoSistema.AGREGAR, Sieweb);
            conError.AddGrupoSistema("NOEXISTE", "No existe", GrupoSistema.AGREGAR, Sieweb);
            // The failure is reported in the returned string, not thrown, and ADMIN is not added
            // either, so nothing from the batch is kept.
            Assert.Contains("No se pudo 1 el usuario: " + codigo, usuario.ModificarGrupos(codigo, conError));
            Assert.Equal(new[] { "CARTERA" }, GruposSieweb(codigo));

            // With a code, only that user's groups are listed, each with its description and
            // system type; with nulls, every SIEWEB group is listed, which in this data gives the
            // order checked below.
            GruposSistema propios = new GestionBDSieweb().ListarGrupos(codigo, null);
            Assert.Equal(new[] { "CARTERA" }, propios.grupos.Select(g => g.codigo).ToArray());
            Assert.Equal("Cartera", propios.grupos[0].descripcion);
            Assert.Equal(Sieweb, propios.grupos[0].tipoSistema);
            Assert.Equal(new[] { "ADMIN", "CARTERA", "CONSULTA", "VENTAS" },
                new GestionBDSieweb().ListarGrupos(null, null).grupos.Select(g => g.codigo).ToArray());

            Exception ex = Assert.ThrowsAny<Exception>(() => new GestionBDSieweb().User.ModificarGrupos(DirectorioTests.NuevoCodigo(), cambios));
            // The expected message starts with a lowercase "el", unlike the "El usuario no existe"
            // messages checked by the other operations.
            Assert.Equal("el usuario no existe en la base de datos de SieWeb", ex.Message);
        }

        [Fact]
        public void Sieweb_ListarUsuariosPorCodigoYPorNombre()
        {
            string codigo = DirectorioTests.NuevoCodigo();
            DatosUsuario datos = Datos(codigo);
            // A name unique to this code, so the name search below can only match this user.
            datos.Nombres = "Zoe" + codigo;
            Creado(new GestionBDSieweb(), datos);

            IUsuario usuario = new GestionBDSieweb().User;
            string porCodigo = usuario.ListarUsuarios("UsrCodigo", codigo, "USUcodigo");
            Assert.Contains("<USUnombre>Zoe" + codigo + "</USUnombre>", porCodigo);
            // The pattern is lowercase "zoe" plus the first five characters of the code and "%".
            // It still finds "Zoe..." names, so the match ignores case and "%" works as a
            // wildcard. This needs a code of at least five characters, or Substring throws.
            string porNombre = usuario.ListarUsuarios("TODOS", "zoe" + codigo.Substring(0, 5) + "%", "USUnombre");
            Assert.Contains("<USUcodigo>" + codigo + "</USUcodigo>", porNombre);
            Assert.DoesNotContain("<USUcodigo>" + codigo + "</USUcodigo>", usuario.ListarUsuarios("TODOS", "nadie%", "USUnombre"));
            // With every argument null, all users are listed, this one included.
            Assert.Contains("<USUcodigo>" + codigo + "</USUcodigo>", usuario.ListarUsuarios(null, null, null));
        }

        #endregion
    }
}
