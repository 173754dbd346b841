/*
 * Exercises the utility library once per feature and prints each result: a temporary file is
 * zipped and unzipped into a subfolder, check digits are computed for numeric and non-numeric
 * input, amounts are spelled out as text, cEncriptar round-trips a string, and ISaludo is obtained
 * through Activador both in process and over a TCP remoting channel. The channel and the
 * well-known Saludo service are registered before the remote call needs them.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using PelvoVex.Librerias;

namespace Librerias
{
    public interface ISaludo { string Saludar(string nombre); }

    /// <summary>
    /// Deriving from MarshalByRefObject makes remoting hand out a proxy, so Saludar runs on the
    /// serving side of the channel instead of being copied to the caller.
    /// </summary>
    public class Saludo : MarshalByRefObject, ISaludo
    {
        public string Saludar(string nombre) { return "Hola " + nombre; }
    }

    /// <summary>
    /// Activador del ejemplo: expone los metodos protegidos de cServiceActivator.
    /// </summary>
    class Activador : cServiceActivator
    {
        public static ISaludo Local() { return (ISaludo)ActivateInterface(typeof(ISaludo)); }
        public static ISaludo Remoto(string direccion) { return (ISaludo)ActivateRemoteInterface(typeof(ISaludo), direccion); }
    }

    /// <summary>
    /// Ejemplo de la libreria de utilidades (003).
    /// </summary>
    class Program
    {
        static void Main()
        {
            string carpeta = Path.Combine(Path.GetTempPath(), "ejemplo-librerias");
            Directory.CreateDirectory(carpeta);
            string archivo = Path.Combine(carpeta, "nota.txt");
            File.WriteAllText(archivo, "Archivo para comprimir");
            CComprimir comprimir = new CComprimir();
            comprimir.Comprimir(new[] { archivo }, Path.Combine(carpeta, "nota.zip"));
            Directory.CreateDirectory(Path.Combine(carpeta, "salida"));
            comprimir.Descomprimir(Path.Combine(carpeta, "nota.zip"), Path.Combine(carpeta, "salida"));
            // The file is read back under its bare name in salida, so this expects Descomprimir to
            // write each entry by the name it was zipped with.
            Console.WriteLine("Descomprimido:   " + File.ReadAllText(Path.Combine(carpeta, "salida", "nota.txt")));

            CVerificacion verificacion = new CVerificacion();
            Console.WriteLine("Verificacion:    " + verificacion.DigitoVerificacion("12345678"));
            Console.WriteLine("Verificacion FCT: " + verificacion.DigitoVerificacion("FCT", "12345", "0"));
            Console.WriteLine("Verificacion mal: " + verificacion.DigitoVerificacion("12ab"));

            cConversorMonetario conversor = new cConversorMonetario();
            foreach (string monto in new[] { "1000", "1500", "1000000", "245100" })
                Console.WriteLine("{0,-16} {1}", monto + ":", conversor.ConvertirDineroaTexto(monto));

            cEncriptar encriptar = new cEncriptar();
            string cifrado = encriptar.Encriptar("texto plano");
            Console.WriteLine("cEncriptar:      " + cifrado + " -> " + encriptar.DesEncriptar(cifrado));

            // Port 0 lets the system pick a free port and bindTo keeps the listener on loopback;
            // the null sink providers take the channel's defaults.
            TcpChannel canal = new TcpChannel(new Hashtable { { "port", 0 }, { "bindTo", "127.0.0.1" } }, null, null);
            ChannelServices.RegisterChannel(canal, false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(Saludo), "saludo.rem", WellKnownObjectMode.SingleCall);
            Console.WriteLine("Activado:        " + Activador.Local().Saludar("local"));
            // The chosen port is known only once the channel exists, so it is read from the URL
            // the channel builds for any object name.
            int puerto = new Uri(canal.GetUrlsForUri("x")[0]).Port;
            Console.WriteLine("Remoto:          " + Activador.Remoto("tcp://127.0.0.1:" + puerto).Saludar("remoto"));
        }
    }
}
