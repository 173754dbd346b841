/*
 * Integration tests for the user-state check on the SIEWEB database and for the Windows service
 * started through mono-service. The check is tested both by a direct call and as a separate
 * process. Helpers create users with a deactivation window, start the service with its event log
 * redirected to a temp folder, and poll that log and the database until the expected state shows
 * up. The lock file written by mono-service holds the process id, which is used to stop the
 * service and to check that it is still alive.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using Zendanex.GUWCF.Seguridad.GU.BusinessL;
using WSVerificarEstadoUsuario;

namespace Security.Tests
{
    /// <summary>
    /// El servicio 004: la verificacion de EstadoUsuario sobre SIEWEB, y el servicio arrancado desde
    /// su ejecutable con mono-service, leyendo sus entradas del registro de sucesos local de Mono.
    /// </summary>
    public class ServicioTests
    {
        #region Ayudas

        /// <summary>Crea en SIEWEB un usuario con su ventana de desactivacion (activar 1) o sin ella.</summary>
        private static string UsuarioConVentana(int activar, int bloqueado, DateTime inicio, DateTime fin)
        {
            // Creation and Commit are asserted, so a setup failure fails the test here rather than
            // in a later assert.
            string codigo = DirectorioTests.NuevoCodigo();
            DatosUsuario datos = BaseDatosTests.Datos(codigo);
            datos.Activar = activar;
            datos.Bloqueado = bloqueado;
            datos.FechaInicio = inicio;
            datos.FechaFinal = fin;
            IUsuario sieweb = new GestionBDSieweb().User;
            Assert.True(sieweb.CreacionUsuario(datos));
            Assert.True(sieweb.Commit());
            return codigo;
        }

        private static bool Esperar(Func<bool> condicion)
        {
            // Polls up to 150 times with 200 ms pauses, about 30 seconds, then checks once more so
            // a condition that turns true on the last sleep still counts.
            for (int i = 0; i < 150 && !condicion(); i++)
                Thread.Sleep(200);
            return condicion();
        }

        /// <summary>El texto de todas las entradas del registro "Gestion de Usuarios" bajo la carpeta.</summary>
        private static string Sucesos(string carpeta)
        {
            string registro = Path.Combine(carpeta, "Gestion de Usuarios");
            // Files are read in name order and joined with newlines; a missing folder gives "" so
            // polling before the first entry does not throw.
            return Directory.Exists(registro)
                ? string.Join("\n", Directory.GetFiles(registro, "*.log").OrderBy(f => f).Select(File.ReadAllText))
                : string.Empty;
        }

        /// <summary>
        /// Arranca el servicio con mono-service desde la carpeta dada, con su registro de sucesos en
        /// carpeta; devuelve el archivo con el pid del proceso.
        /// </summary>
        private static string Arrancar(string binarios, string carpeta)
        {
            string bloqueo = Path.Combine(carpeta, "servicio.lock");
            ProcessStartInfo inicio = new ProcessStartInfo("mono-service",
                "-l:" + bloqueo + " -d:" + binarios + " -n:VerificarEstadoUsuario WSVerificarEstadoUsuario.exe") { UseShellExecute = false };
            // With this variable Mono's event log writes entries as files under carpeta, which is
            // where Sucesos reads them.
            inicio.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + carpeta;
            // Waits for the mono-service command to exit, then polls the lock file until it holds
            // the pid that Detener and Vivo read.
            using (Process proceso = Process.Start(inicio))
                proceso.WaitForExit();
            Assert.True(Esperar(() => File.Exists(bloqueo) && File.ReadAllText(bloqueo).Trim().Length > 0));
            return bloqueo;
        }

        private static void Detener(string bloqueo)
        {
            // Sends SIGTERM to the pid in the lock file; callers then wait for the "Servicio
            // Detenido" entry.
            using (Process kill = Process.Start("kill", "-TERM " + File.ReadAllText(bloqueo).Trim()))
                kill.WaitForExit();
        }

        private static bool Vivo(string bloqueo)
        {
            // Linux-specific: a process is taken as running while /proc/<pid> exists.
            return Directory.Exists("/proc/" + File.ReadAllText(bloqueo).Trim());
        }

        private static string Binarios()
        {
            // Four levels up from the test assembly, for example from tests/bin/Debug/net48, to
            // the folder that holds both projects.
            string raiz = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ServicioTests).Assembly.Location), "..", "..", "..", ".."));
            return Path.Combine(raiz, "WSVerificarEstadoUsuario", "bin", "Debug", "net48");
        }

        #endregion

        [Fact]
        public void EstadoUsuario_BloqueaDentroDeLaVentanaYLiberaAlTerminar()
        {
            DateTime ahora = DateTime.Now;
            // Four cases: a window not yet started, one open now, one already ended on a blocked
            // user, and dates around now with activar 0.
            string antes = UsuarioConVentana(1, 0, ahora.AddDays(1), ahora.AddDays(2));
            string dentro = UsuarioConVentana(1, 0, ahora.AddHours(-1), ahora.AddHours(1));
            string despues = UsuarioConVentana(1, 1, ahora.AddDays(-2), ahora.AddDays(-1));
            string sinVentana = UsuarioConVentana(0, 0, ahora.AddHours(-1), ahora.AddHours(1));

            new EstadoUsuario().estado();

            Assert.Equal(false, BaseDatosTests.UsuarioSieweb(antes)["USUBloqueado"]);
            // Before its window starts the user stays unblocked but keeps the deactivation flag
            // for later.
            Assert.Equal(true, BaseDatosTests.UsuarioSieweb(antes)["USUdesactivar"]);
            Assert.Equal(true, BaseDatosTests.UsuarioSieweb(dentro)["USUBloqueado"]);
            DataRow terminada = BaseDatosTests.UsuarioSieweb(despues);
            Assert.Equal(false, terminada["USUBloqueado"]);
            Assert.Equal(false, terminada["USUdesactivar"]);
            // An ended window unblocks the user, clears the flag and nulls the end date.
            Assert.Equal(DBNull.Value, terminada["USUfechaFinalDesactivar"]);
            // With activar 0 the dates are ignored even though they span the current time.
            Assert.Equal(false, BaseDatosTests.UsuarioSieweb(sinVentana)["USUBloqueado"]);
        }

        [Fact]
        public void Servicio_VerificaAlIniciarYRegistraInicioYFin()
        {
            DateTime ahora = DateTime.Now;
            string dentro = UsuarioConVentana(1, 0, ahora.AddHours(-1), ahora.AddHours(1));
            string carpeta = LibreriasTests.CarpetaTemporal();

            string bloqueo = Arrancar(Binarios(), carpeta);
            // The user-inside-window check passes without calling EstadoUsuario, so the service is
            // expected to run the check when it starts.
            Assert.True(Esperar(() => Sucesos(carpeta).Contains("Servicio Iniciado")));
            Assert.True(Esperar(() => true.Equals(BaseDatosTests.UsuarioSieweb(dentro)["USUBloqueado"])));
            Assert.Contains("Source: Servicio Bloqueo Usuario", Sucesos(carpeta));

            Detener(bloqueo);
            Assert.True(Esperar(() => Sucesos(carpeta).Contains("Servicio Detenido")));
            // "Error en" marks error entries; a normal start and stop must log none.
            Assert.DoesNotContain("Error en", Sucesos(carpeta));
        }

        [Fact]
        public void Servicio_RegistraElErrorDeBaseYSigueCorriendo()
        {
            // Una copia del servicio cuya base no responde.
            string binarios = LibreriasTests.CarpetaTemporal(), carpeta = LibreriasTests.CarpetaTemporal();
            foreach (string archivo in Directory.GetFiles(Binarios()))
                File.Copy(archivo, Path.Combine(binarios, Path.GetFileName(archivo)));
            string configuracion = Path.Combine(binarios, "WSVerificarEstadoUsuario.exe.config");
            File.WriteAllText(configuracion, File.ReadAllText(configuracion).Replace("Data Source=127.0.0.1;", "Data Source=127.0.0.1,1;Connect Timeout=5;"));

            string bloqueo = Arrancar(binarios, carpeta);
            Assert.True(Esperar(() => Sucesos(carpeta).Contains("Error en")));
            // The entry-type line must carry the value 1.
            Assert.Contains("EntryType: 1", Sucesos(carpeta));
            // After logging the database error, the process must still be alive.
            Assert.True(Vivo(bloqueo));

            Detener(bloqueo);
            Assert.True(Esperar(() => Sucesos(carpeta).Contains("Servicio Detenido")));
        }
    }
}
