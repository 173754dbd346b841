/*
 * Round-trip tests for the utility library: zip packing and unpacking, verification digits,
 * amounts spelled out in Spanish words, text and file encryption, and interface activation over
 * .NET Remoting. Each test creates its own folders under the temp path through CarpetaTemporal.
 * The static constructor opens a single loopback TCP channel and registers the remoting types
 * before the first use of LibreriasTests. It stores the chosen port in Puerto, which the activator
 * tests then use to build their URLs.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using ICSharpCode.SharpZipLib.Zip;
using PelvoVex.Librerias;
using Xunit;

namespace Security.Tests
{
    public interface IServicioCliente { string Nombre(); }
    public interface IServicioConocido { string Nombre(); }
    public interface IServicioActivado { string Nombre(); }
    public interface IServicioNoRegistrado { }

    public class ServicioCliente : MarshalByRefObject, IServicioCliente { public string Nombre() { return "cliente"; } }
    public class ServicioConocido : MarshalByRefObject, IServicioConocido { public string Nombre() { return "conocido"; } }
    public class ServicioActivado : MarshalByRefObject, IServicioActivado { public string Nombre() { return "activado"; } }

    /// <summary>
    /// Pruebas de la libreria de utilidades (003): P1 a P5.
    /// </summary>
    public class LibreriasTests
    {
        /// <summary>
        /// The GUID in "N" format (32 hex digits, no hyphens) gives each call a fresh empty folder,
        /// so tests never see each other's files; ServicioTests also uses this method.
        /// </summary>
        internal static string CarpetaTemporal()
        {
            string carpeta = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(carpeta);
            return carpeta;
        }

        #region P1 CComprimir

        [Fact]
        public void Comprimir_YDescomprimirDevuelveLosArchivos()
        {
            // Source and target are separate folders, so the asserts below can only pass on files
            // the extraction wrote.
            string origen = CarpetaTemporal(), destino = CarpetaTemporal();
            string uno = Path.Combine(origen, "uno.txt"), dos = Path.Combine(origen, "dos.bin");
            File.WriteAllText(uno, "primer archivo");
            File.WriteAllBytes(dos, new byte[] { 0, 1, 2, 255 });
            // The zip sits next to the sources but is not in the input list, so it is not packed
            // into itself.
            string zip = Path.Combine(origen, "paquete.zip");

            CComprimir comprimir = new CComprimir();
            // The asserts read destino/uno.txt and destino/dos.bin directly, so the test expects
            // entries stored under the bare file name rather than the full source path.
            comprimir.Comprimir(new[] { uno, dos }, zip);
            comprimir.Descomprimir(zip, destino);

            Assert.Equal("primer archivo", File.ReadAllText(Path.Combine(destino, "uno.txt")));
            Assert.Equal(new byte[] { 0, 1, 2, 255 }, File.ReadAllBytes(Path.Combine(destino, "dos.bin")));

            // Las carpetas del paquete se crean al descomprimir.
            string conCarpeta = Path.Combine(origen, "carpetas.zip");
            // Built by hand with SharpZipLib: "sub/" ends in a slash, which ZIP treats as a folder
            // entry, and the next PutNextEntry closes it before "sub/tres.txt" is opened.
            // Disposing the stream finishes the archive.
            using (ZipOutputStream salida = new ZipOutputStream(File.Create(conCarpeta)))
            {
                salida.PutNextEntry(new ZipEntry("sub/"));
                salida.PutNextEntry(new ZipEntry("sub/tres.txt"));
                salida.Write(new byte[] { 65 }, 0, 1);
            }
            // Extracts into the same destino that already holds uno.txt and dos.bin, so existing
            // content there must not stop the extraction.
            comprimir.Descomprimir(conCarpeta, destino);
            Assert.Equal("A", File.ReadAllText(Path.Combine(destino, "sub", "tres.txt")));
        }

        [Fact]
        public void Descomprimir_RechazaEntradaFueraDeLaCarpeta()
        {
            string origen = CarpetaTemporal(), destino = Path.Combine(CarpetaTemporal(), "destino");
            Directory.CreateDirectory(destino);
            string zip = Path.Combine(origen, "malo.zip");
            using (ZipOutputStream salida = new ZipOutputStream(File.Create(zip)))
            {
                salida.PutNextEntry(new ZipEntry("../fuera.txt"));
                salida.Write(new byte[] { 65 }, 0, 1);
            }

            // Assert.Throws matches the exact type, so a subclass of Exception would fail the
            // test; the fixed message is checked as well.
            Exception ex = Assert.Throws<Exception>(() => new CComprimir().Descomprimir(zip, destino));
            Assert.Equal("Error al descomprimir", ex.Message);
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(destino), "fuera.txt")));
        }

        [Fact]
        public void Comprimir_ArchivoInexistenteDaError()
        {
            string zip = Path.Combine(CarpetaTemporal(), "vacio.zip");
            // Only the start of the message is compared, so any text after this prefix is allowed.
            Exception ex = Assert.Throws<Exception>(() => new CComprimir().Comprimir(new[] { "/no/existe.txt" }, zip));
            Assert.StartsWith("Error: Al realizar compresión de Archivos", ex.Message);
        }

        #endregion

        #region P2 CVerificacion

        [Fact]
        public void DigitoVerificacion_AmbasFormas()
        {
            CVerificacion verificacion = new CVerificacion();
            // One-argument form: an all-digit string compared with a fixed expected result.
            Assert.Equal("26823186", verificacion.DigitoVerificacion("12345678"));
            // Three-argument form: the prefix "1" and the prefix "FCT" with spaces around the
            // number must give the same result.
            Assert.Equal(verificacion.DigitoVerificacion("1", "12345", "0"), verificacion.DigitoVerificacion("FCT", " 12345 ", "0"));
            Assert.Equal("665936", verificacion.DigitoVerificacion("FCT", "12345", "0"));
            Assert.Equal("440965", verificacion.DigitoVerificacion("OS", "987", "1500"));
        }

        [Fact]
        public void DigitoVerificacion_NumeroInvalido()
        {
            // A non-digit input returns this message as the result instead of throwing.
            Assert.Equal("El número no es valido", new CVerificacion().DigitoVerificacion("12ab5678"));
        }

        #endregion

        #region P3 cConversorMonetario

        [Fact]
        public void ConvertirDineroaTexto_MontosEnLetras()
        {
            cConversorMonetario conversor = new cConversorMonetario();
            // The conversor exposes its culture as a field, expected to be Colombian Spanish.
            Assert.Equal("es-CO", conversor.cultura.Name);
            Assert.Equal("UN MIL PESOS M/Cte.", conversor.ConvertirDineroaTexto("1000"));
            Assert.Equal("UN MIL QUINIENTOS PESOS M/Cte.", conversor.ConvertirDineroaTexto("1500"));
            Assert.Equal("UN MILLON PESOS M/Cte.", conversor.ConvertirDineroaTexto("1000000"));
            // The input carries a currency sign and a thousands comma, so the method is expected
            // to strip the formatting before reading 245100.
            Assert.Equal("DOSCIENTOS CUARENTA Y CINCO MIL CIEN PESOS M/Cte.", conversor.ConvertirDineroaTexto("$245,100"));
            // The expected text keeps the plural "PESOS" even for 1.
            Assert.Equal("UN PESOS M/Cte.", conversor.ConvertirDineroaTexto("1"));
            // 2,000,000,000 is expected in long-scale form, "DOS MIL MILLONES", not a separate
            // billion word.
            Assert.Equal("DOS MIL MILLONES PESOS M/Cte.", conversor.ConvertirDineroaTexto("2000000000"));
        }

        #endregion

        #region P4 cEncriptar

        [Fact]
        public void Encriptar_TextoYArchivos()
        {
            cEncriptar encriptar = new cEncriptar();
            // The cipher text must differ from the input, and decrypting it on the same instance
            // must give the input back.
            string cifrado = encriptar.Encriptar("texto plano");
            Assert.NotEqual("texto plano", cifrado);
            Assert.Equal("texto plano", encriptar.DesEncriptar(cifrado));
            // A second round trip with a non-ASCII "ñ" checks that the text encoding keeps it.
            Assert.Equal("contraseña", encriptar.DesEncriptar(encriptar.Encriptar("contraseña")));

            string carpeta = CarpetaTemporal();
            string original = Path.Combine(carpeta, "a.txt"), cifradoArchivo = Path.Combine(carpeta, "a.enc"), descifrado = Path.Combine(carpeta, "a.dec");
            // 333 copies of the ASCII 'z', so WriteAllText's default UTF-8 gives exactly 333
            // bytes.
            File.WriteAllText(original, new string('z', 333));
            encriptar.Encriptar(original, cifradoArchivo);
            // Files are compared byte for byte: the encrypted file must differ, and decrypting it
            // into a third file must give the original bytes back.
            Assert.NotEqual(File.ReadAllBytes(original), File.ReadAllBytes(cifradoArchivo));
            encriptar.DesEncriptar(cifradoArchivo, descifrado);
            Assert.Equal(File.ReadAllBytes(original), File.ReadAllBytes(descifrado));
        }

        #endregion

        #region P5 cServiceActivator

        /// <summary>
        /// Subclase que expone los metodos protegidos del activador.
        /// </summary>
        private class Activador : cServiceActivator
        {
            /// <summary>
            /// Public wrappers for the protected static methods of cServiceActivator, which this
            /// test class cannot call otherwise.
            /// </summary>
            public static object Activar(Type t) { return ActivateInterface(t); }
            public static object ActivarRemoto(Type t, string direccion) { return ActivateRemoteInterface(t, direccion); }
        }

        private static readonly int Puerto;

        /// <summary>
        /// A static constructor runs once per AppDomain before the first use of the class,
        /// including ServicioTests' calls to CarpetaTemporal, so the channel and types are
        /// registered only once.
        /// </summary>
        static LibreriasTests()
        {
            // Port 0 lets the operating system pick a free port, and bindTo keeps the listener on
            // loopback.
            TcpChannel canal = new TcpChannel(new Hashtable { { "port", 0 }, { "bindTo", "127.0.0.1" } }, null, null);
            ChannelServices.RegisterChannel(canal, false);
            Puerto = new Uri(canal.GetUrlsForUri("x")[0]).Port;
            // SingleCall creates a new ServicioConocido for each remote call made to
            // "conocido.rem".
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(ServicioConocido), "conocido.rem", WellKnownObjectMode.SingleCall);
            RemotingConfiguration.RegisterActivatedServiceType(typeof(ServicioActivado));
            // Makes ServicioCliente a client type that points at the same "conocido.rem" endpoint,
            // so creating it yields a proxy rather than a local object.
            RemotingConfiguration.RegisterWellKnownClientType(typeof(ServicioCliente), "tcp://127.0.0.1:" + Puerto + "/conocido.rem");
        }

        [Fact]
        public void ServiceActivator_ActivaCadaTipoDeEntrada()
        {
            // The test expects each interface to resolve to the registered type that implements
            // it: the well-known server type and the client-activated type.
            Assert.Equal("conocido", ((IServicioConocido)Activador.Activar(typeof(IServicioConocido))).Nombre());
            Assert.Equal("activado", ((IServicioActivado)Activador.Activar(typeof(IServicioActivado))).Nombre());
            object cliente = Activador.Activar(typeof(IServicioCliente));
            // Only the proxy is checked here; Nombre is not called on it.
            Assert.True(RemotingServices.IsTransparentProxy(cliente));

            // Only the base address is passed, so the activator is expected to add the registered
            // URI and return a proxy whose call crosses the TCP channel.
            IServicioConocido remoto = (IServicioConocido)Activador.ActivarRemoto(typeof(IServicioConocido), "tcp://127.0.0.1:" + Puerto);
            Assert.True(RemotingServices.IsTransparentProxy(remoto));
            Assert.Equal("conocido", remoto.Nombre());
        }

        [Fact]
        public void ServiceActivator_InterfaceNoRegistradaDaRemotingException()
        {
            // An interface with no registered implementation must raise RemotingException on both
            // paths; port 1 only serves as an address in the remote case.
            Assert.Throws<RemotingException>(() => Activador.Activar(typeof(IServicioNoRegistrado)));
            Assert.Throws<RemotingException>(() => Activador.ActivarRemoto(typeof(IServicioNoRegistrado), "tcp://127.0.0.1:1"));
        }

        #endregion
    }
}
