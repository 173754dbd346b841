/*
 * End-to-end tests of GestorTransaccion, which applies each user operation to the employee
 * database, SIEWEB and the directory together. Each test creates its own account, runs one
 * coordinated call, and then checks every store on its own through the BaseDatosTests and
 * DirectorioTests helpers, so a partial write in any store shows up. Calls return "OK", "Error",
 * an encrypted password, XML or a boolean, and the failure cases check that nothing was left
 * behind in any store. An instance is reused only where its GetXMLResultados or several related
 * calls are checked.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Xunit;
using Zendanex.Framework.Security.Encryption;
using Zendanex.GUWCF.Seguridad.GU.BusinessL;

namespace Security.Tests
{
    /// <summary>
    /// Los trabajos de 002 por GestorTransaccion, como lo usa quien lo llama: cada escritura va a los
    /// tres almacenes a la vez (empleados y SIEWEB en PostgreSQL por el reemplazo de SQL Server, el
    /// directorio en slapd), confirmada o revertida por el reemplazo del coordinador de transacciones.
    /// </summary>
    public class GestorTransaccionTests
    {
        /// <summary>
        /// System names that route a GrupoSistema entry to the directory or to SIEWEB. The employee
        /// store appears as "BD X" in result messages.
        /// </summary>
        private const string Directorio = "DIRECTORIO ACTIVO", Sieweb = "SIEWEB";

        #region Ayudas

        /// <summary>Crea un usuario nuevo por GestorTransaccion y devuelve su codigo.</summary>
        private static string Creado()
        {
            // Besides the VENTAS group passed to BaseDatosTests.Datos, which the group test later
            // removes as a SIEWEB group, the account gets the directory group Ventas. A returned
            // "Error" fails the calling test.
            string codigo = DirectorioTests.NuevoCodigo();
            DatosUsuario datos = BaseDatosTests.Datos(codigo, "VENTAS");
            datos.Grupos.AddGrupoSistema("Ventas", "Ventas", GrupoSistema.AGREGAR, Directorio);
            Assert.NotEqual("Error", new GestorTransaccion().Creacion(datos));
            return codigo;
        }

        private static string Descifrar(string clave)
        {
            // A new TripleDESEncryption decrypts the passwords that GestorTransaccion returns, so
            // the key does not depend on which instance encrypted them.
            return new TripleDESEncryption().Decrypt(clave);
        }

        #endregion

        [Fact]
        public void Creacion_EscribeEnLosTresAlmacenesConCodigoGenerado()
        {
            // A random surname starting with Q keeps the generated code unique for each run.
            string apellido = "Q" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpper();
            DatosUsuario datos = BaseDatosTests.Datos(apellido);
            // With no CodigoUsuario, Creacion builds one and writes it back into datos.
            datos.CodigoUsuario = null;
            datos.PrimerApellido = apellido;
            datos.Grupos.AddGrupoSistema("CONSULTA", "Consulta", GrupoSistema.AGREGAR, Sieweb);
            datos.Grupos.AddGrupoSistema("Sistemas", "Sistemas", GrupoSistema.AGREGAR, Directorio);

            string clave = new GestorTransaccion().Creacion(datos);

            // El codigo sale de las dos primeras letras del nombre y el primer apellido.
            string codigo = "AN" + apellido;
            // For example, the given name Ana and the surname QAB12CD3 give the code ANQAB12CD3.
            Assert.Equal(codigo, datos.CodigoUsuario);
            // Login with the decrypted return value proves it is the password actually set in the
            // directory.
            Assert.True(DirectorioTests.EntraComo(codigo, Descifrar(clave)));
            Assert.Equal(new System.Collections.Generic.List<string> { "Sistemas" }, DirectorioTests.GruposDe(codigo));
            Assert.Equal("ID" + apellido, BaseDatosTests.Empleado(codigo)["USUEMPIdEmpleado"]);
            Assert.Equal("ID" + apellido, BaseDatosTests.UsuarioSieweb(codigo)["USUidentificacion"]);
            // Each group reaches only the store named by its system: CONSULTA is in SIEWEB and
            // Sistemas is in the directory.
            Assert.Equal(new[] { "CONSULTA" }, BaseDatosTests.GruposSieweb(codigo));

            // Un usuario que ya existe se rechaza y nada cambia.
            DatosUsuario otraVez = BaseDatosTests.Datos(codigo);
            otraVez.IdUsuario = "ID" + apellido;
            otraVez.Nombres = "Otro";
            Assert.Equal("Error", new GestorTransaccion().Creacion(otraVez));
            // Nombres is still Ana in both databases, so the rejected second creation wrote
            // nothing.
            Assert.Equal("Ana", BaseDatosTests.Empleado(codigo)["USUEMPNombre"]);
            Assert.Equal("Ana", BaseDatosTests.UsuarioSieweb(codigo)["USUnombre"]);
        }

        [Fact]
        public void Creacion_QueFallaEnSiewebNoDejaNadaEnLosOtros()
        {
            string codigo = DirectorioTests.NuevoCodigo();
            IUsuario sieweb = new GestionBDSieweb().User;
            // The account is first created and committed in SIEWEB alone, so the coordinated
            // creation below fails there.
            Assert.True(sieweb.CreacionUsuario(BaseDatosTests.Datos(codigo)));
            Assert.True(sieweb.Commit());

            GestorTransaccion gestor = new GestorTransaccion();
            Assert.Equal("Error", gestor.Creacion(BaseDatosTests.Datos(codigo)));
            // The same call wrote an employee row and a directory account, and the SIEWEB failure
            // leaves neither behind.
            Assert.Null(BaseDatosTests.Empleado(codigo));
            Assert.Null(DirectorioTests.Cuenta(codigo));
            // The double spaces belong to the expected message text.
            Assert.Contains("LA OPERACION  CREAR USUARIO  NO SE COMPLETO EN EL SISTEMA SIEWEB", gestor.GetXMLResultados());
        }

        [Fact]
        public void Modificacion_CambiaLosTresAlmacenes()
        {
            string codigo = Creado();
            DatosUsuario cambios = new DatosUsuario();
            cambios.CodigoUsuario = codigo;
            cambios.Nombres = "Beatriz";
            cambios.PrimerApellido = "Cambiada";
            cambios.SegundoApellido = "Otra";
            // One call changes every store: the given name in the employee row, and the joined
            // surnames in SIEWEB and in the directory's sn.
            Assert.Equal("OK", new GestorTransaccion().Modificacion(cambios));
            Assert.Equal("Beatriz", BaseDatosTests.Empleado(codigo)["USUEMPNombre"]);
            Assert.Equal("Cambiada Otra", BaseDatosTests.UsuarioSieweb(codigo)["USUapellidos"]);
            Assert.Equal("Cambiada Otra", DirectorioTests.Atributo(DirectorioTests.Cuenta(codigo), "sn"));

            DatosUsuario desconocido = new DatosUsuario();
            desconocido.CodigoUsuario = DirectorioTests.NuevoCodigo();
            desconocido.Nombres = "Nadie";
            // An unknown code gives "Error" rather than throwing.
            Assert.Equal("Error", new GestorTransaccion().Modificacion(desconocido));
        }

        [Fact]
        public void Transferencia_CambiaElCargoDelEmpleado()
        {
            string codigo = Creado();
            DatosUsuario traslado = new DatosUsuario();
            traslado.CodigoUsuario = codigo;
            traslado.Proceso = "P77";
            traslado.NombreCargoServ = "Supervisor";
            // The transfer is checked only in the employee row's process and position fields.
            Assert.Equal("OK", new GestorTransaccion().Transferencia(traslado));
            Assert.Equal("P77", BaseDatosTests.Empleado(codigo)["USUEMPProceso"]);
            Assert.Equal("Supervisor", BaseDatosTests.Empleado(codigo)["USUEMPNombreCargoServ"]);
        }

        [Fact]
        public void Retiro_BloqueaAlUsuario()
        {
            string codigo = Creado();
            DatosUsuario retiro = new DatosUsuario();
            retiro.CodigoUsuario = codigo;
            retiro.Bloqueado = 1;
            retiro.Estado = "RET";
            // Retirement sets employee state 0, SIEWEB state RET with the block flag, and a
            // disabled directory account (514).
            Assert.Equal("OK", new GestorTransaccion().Retiro(retiro));
            Assert.Equal("0", BaseDatosTests.Empleado(codigo)["USUEMPIdEstadoEmpleado"]);
            Assert.Equal("RET", BaseDatosTests.UsuarioSieweb(codigo)["USUestado"]);
            Assert.Equal(true, BaseDatosTests.UsuarioSieweb(codigo)["USUBloqueado"]);
            Assert.Equal("514", DirectorioTests.Atributo(DirectorioTests.Cuenta(codigo), "userAccountControl"));
        }

        [Fact]
        public void CambiarEstado_DesbloqueaYBloquea()
        {
            string codigo = Creado();
            // 0 and 0 enable the account everywhere and set employee state 1. 1 and 1 below block
            // and deactivate it in SIEWEB, disable it in the directory and set employee state 0.
            Assert.Equal("OK", new GestorTransaccion().CambiarEstado(codigo, 0, 0));
            Assert.Equal("512", DirectorioTests.Atributo(DirectorioTests.Cuenta(codigo), "userAccountControl"));
            Assert.Equal(false, BaseDatosTests.UsuarioSieweb(codigo)["USUBloqueado"]);
            Assert.Equal("1", BaseDatosTests.Empleado(codigo)["USUEMPIdEstadoEmpleado"]);

            Assert.Equal("OK", new GestorTransaccion().CambiarEstado(codigo, 1, 1));
            Assert.Equal("514", DirectorioTests.Atributo(DirectorioTests.Cuenta(codigo), "userAccountControl"));
            Assert.Equal(true, BaseDatosTests.UsuarioSieweb(codigo)["USUBloqueado"]);
            Assert.Equal(true, BaseDatosTests.UsuarioSieweb(codigo)["USUdesactivar"]);
            Assert.Equal("0", BaseDatosTests.Empleado(codigo)["USUEMPIdEstadoEmpleado"]);

            // An unknown code gives "Error".
            Assert.Equal("Error", new GestorTransaccion().CambiarEstado(DirectorioTests.NuevoCodigo(), 0, 0));
        }

        [Fact]
        public void Claves_GenericaAutomaticaYCambio()
        {
            string codigo = Creado();
            // The generic password comes back encrypted. Once decrypted it is nine characters long
            // and is stored as plain text in USUcontrasena.
            string generica = Descifrar(new GestorTransaccion().SetPassworGenericoAutomatico(codigo));
            Assert.Equal(9, generica.Length);
            Assert.True(DirectorioTests.EntraComo(codigo, generica));
            Assert.Equal(generica, BaseDatosTests.UsuarioSieweb(codigo)["USUcontrasena"]);

            // Changing the password needs the current one and updates both the directory and
            // SIEWEB.
            Assert.Equal("OK", new GestorTransaccion().SetPassWord(codigo, generica, "Nueva.2026"));
            Assert.True(DirectorioTests.EntraComo(codigo, "Nueva.2026"));
            Assert.Equal("Nueva.2026", BaseDatosTests.UsuarioSieweb(codigo)["USUcontrasena"]);

            // Con la clave anterior equivocada nada cambia en ningun almacen.
            Assert.Equal("Error", new GestorTransaccion().SetPassWord(codigo, "Equivocada", "Otra.2026"));
            Assert.True(DirectorioTests.EntraComo(codigo, "Nueva.2026"));
            Assert.Equal("Nueva.2026", BaseDatosTests.UsuarioSieweb(codigo)["USUcontrasena"]);
        }

        [Fact]
        public void HorarioYGrupos_SeModificanYSeListan()
        {
            string codigo = Creado();
            GestorTransaccion gestor = new GestorTransaccion();

            HorarioUsuario horario = new HorarioUsuario();
            // Sets one working day, day 2 from hour 6 to 14. The listing is XML with one element
            // per field, and day 1 must not appear in it.
            horario.horario.Add(new DiaLaboral { dia = 2, horaInicio = 6, horaFinal = 14 });
            Assert.True(gestor.ModificarHorario(codigo, horario));
            string horarios = gestor.ListarHorarios(codigo);
            Assert.Contains("<HORUSUdia>2</HORUSUdia>", horarios);
            Assert.Contains("<HORUSUhorainicial>6</HORUSUhorainicial>", horarios);
            Assert.DoesNotContain("<HORUSUdia>1</HORUSUdia>", horarios);

            GruposSistema grupos = new GruposSistema();
            grupos.AddGrupoSistema("CARTERA", "Cartera", GrupoSistema.AGREGAR, Sieweb);
            grupos.AddGrupoSistema("VENTAS", "Ventas", GrupoSistema.ELIMINAR, Sieweb);
            grupos.AddGrupoSistema("Contabilidad", "Contabilidad", GrupoSistema.AGREGAR, Directorio);
            // SIEWEB gets CARTERA added and VENTAS removed, while the directory gets Contabilidad
            // next to the Ventas group from Creado.
            Assert.True(gestor.ModificarGrupos(codigo, grupos));
            Assert.Equal(new[] { "CARTERA" }, BaseDatosTests.GruposSieweb(codigo));
            Assert.Equal(new System.Collections.Generic.List<string> { "Contabilidad", "Ventas" }, DirectorioTests.GruposDe(codigo));

            DataSet propios = new DataSet();
            // The listing is DataSet XML with a Grupos table of GrupoID and TipoSistema, and with
            // a code it holds the user's groups from both systems.
            propios.ReadXml(new System.IO.StringReader(gestor.ListarGrupos(codigo, null, null)));
            Assert.Equal(new[] { "CARTERA|SIEWEB", "Contabilidad|DIRECTORIO ACTIVO", "Ventas|DIRECTORIO ACTIVO" },
                propios.Tables["Grupos"].Rows.Cast<DataRow>().Select(r => r["GrupoID"] + "|" + r["TipoSistema"]).OrderBy(g => g).ToArray());
            // An empty code with SIEWEB lists every SIEWEB group and none from the directory.
            string soloSieweb = gestor.ListarGrupos("", Sieweb, null);
            Assert.Contains("<GrupoID>ADMIN</GrupoID>", soloSieweb);
            Assert.DoesNotContain(Directorio, soloSieweb);

            // Un usuario que el directorio no tiene hace fallar el cambio de grupos.
            Assert.False(gestor.ModificarGrupos(DirectorioTests.NuevoCodigo(), grupos));
        }

        [Fact]
        public void Consultas_DatosBasicosYListaDeUsuarios()
        {
            string codigo = Creado();
            GestorTransaccion gestor = new GestorTransaccion();

            // The basic data are XML mixing SIEWEB and employee fields. For an unknown code,
            // exactly Exception is thrown, not a subtype.
            string basicos = gestor.GetDatosBasicosU(codigo);
            Assert.Contains("<USUcodigo>" + codigo + "</USUcodigo>", basicos);
            Assert.Contains("<USUEMPIdEmpleado>ID" + codigo + "</USUEMPIdEmpleado>", basicos);
            Assert.Throws<Exception>(() => gestor.GetDatosBasicosU(DirectorioTests.NuevoCodigo()));

            // Takes a filter kind, a LIKE pattern using % and an order column. The first six
            // characters of the code match the new account, while Z% cannot, because every code
            // starts with T.
            Assert.Contains("<USUcodigo>" + codigo + "</USUcodigo>", gestor.ListarUsuarios("TODOS", codigo.Substring(0, 6) + "%", "USUcodigo"));
            Assert.DoesNotContain("<USUcodigo>" + codigo + "</USUcodigo>", gestor.ListarUsuarios("TODOS", "Z%", "USUnombre"));
        }

        [Fact]
        public void Resultados_MensajesPorSistemaYRegistroDeSucesos()
        {
            string codigo = DirectorioTests.NuevoCodigo();
            DatosUsuario datos = BaseDatosTests.Datos(codigo);
            GestorTransaccion gestor = new GestorTransaccion();
            // A creation with no groups still reports success in all three stores.
            Assert.NotEqual("Error", gestor.Creacion(datos));

            DataSet resultados = new DataSet();
            resultados.ReadXml(new System.IO.StringReader(gestor.GetXMLResultados()));
            // Success messages carry tipoMensaje Informacion, one per store: BD X, SIEWEB and
            // DIRECTORIO ACTIVO.
            string[] exitos = resultados.Tables["Mensajes"].Rows.Cast<DataRow>()
                .Where(r => (string)r["tipoMensaje"] == "Informacion").Select(r => (string)r["descripcion"]).ToArray();
            foreach (string sistema in new[] { "BD X", Sieweb, Directorio })
                Assert.Contains("LA OPERACION  CREAR USUARIO  FUE COMPLETADA EXITOSAMENTE EN EL SISTEMA: " + sistema, exitos);

            // Cada operacion deja su resumen en el registro de sucesos.
            EventLogEntry ultimo = new EventLog("Gestion de Usuarios").Entries.Cast<EventLogEntry>().Last();
            // The newest entry in the Gestion de Usuarios log is the summary of the call just
            // made, written as Information on success.
            Assert.Equal(EventLogEntryType.Information, ultimo.EntryType);
            Assert.Contains("CREAR USUARIO  FUE COMPLETADA EXITOSAMENTE EN EL SISTEMA: " + Directorio, ultimo.Message);
            Assert.EndsWith("RESULTADO FINAL: SE COMPLETO CORRECTAMENTE", ultimo.Message);

            // Creating the same data again fails, and its summary is logged as a Warning that ends
            // with the failure line.
            Assert.Equal("Error", new GestorTransaccion().Creacion(datos));
            ultimo = new EventLog("Gestion de Usuarios").Entries.Cast<EventLogEntry>().Last();
            Assert.Equal(EventLogEntryType.Warning, ultimo.EntryType);
            Assert.EndsWith("RESULTADO FINAL: NO SE HA PODIDO REALIZAR LA OPERACION SATISFACTORIAMENTE", ultimo.Message);
        }
    }
}
