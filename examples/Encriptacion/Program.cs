/*
 * Runs each part of the encryption library once and prints what it gives: DES with a generated
 * key, RSA through a named key container and through a key file exported from it, SHA1, SHA256 and
 * SHA512 hashes of "abc", and TripleDES on a string and on a file. Each cipher is followed
 * straight away by its inverse, so the output shows whether the input comes back.
 */
using System;
using System.IO;
using Zendanex.Framework.Security.Encryption;

namespace Encriptacion
{
    /// <summary>
    /// Ejemplo de la libreria de encripcion (001).
    /// </summary>
    class Program
    {
        static void Main()
        {
            string llave = DESEncryption.GenerateStringDESKey();
            string cifrado = DESEncryption.DESEncrypt(llave, "Hola mundo");
            Console.WriteLine("DES llave:       " + llave);
            Console.WriteLine("DES cifrado:     " + cifrado);
            Console.WriteLine("DES descifrado:  " + DESEncryption.DESDecrypt(llave, cifrado));

            string contenedor = "EjemploSecurity";
            string rsa = RSAEncryption.RSAEncrypt(contenedor, "Hola RSA");
            Console.WriteLine("RSA descifrado:  " + RSAEncryption.RSADecrypt(contenedor, rsa));
            string xml = Path.GetTempFileName();
            // The container's key is written to the temporary file before the XML calls on the
            // next line, which take that file path instead of the container name; the container
            // and the file are removed only after those calls.
            KeyStore.SaveRSAToXml(contenedor, xml, true);
            Console.WriteLine("RSA por XML:     " + RSAEncryption.RSAXmlDecrypt(xml, RSAEncryption.RSAXmlEncrypt(xml, "Hola XML")));
            KeyStore.DeleteKeyFromContainer(contenedor);
            File.Delete(xml);

            Console.WriteLine("SHA1:            " + SHAEncryption.SHA1Encrypt("abc"));
            Console.WriteLine("SHA256:          " + SHAEncryption.SHA256Encrypt("abc"));
            Console.WriteLine("SHA512:          " + SHAEncryption.SHA512Encrypt("abc"));

            TripleDESEncryption tdes = new TripleDESEncryption();
            // GetConnectionString decrypts with a new parameterless TripleDESEncryption in the
            // same way, so this is the form of value it reads.
            string texto = tdes.Encrypt("Data Source=127.0.0.1");
            Console.WriteLine("TripleDES:       " + texto + " -> " + tdes.Decrypt(texto));
            string original = Path.GetTempFileName(), archivoCifrado = original + ".enc", archivoDescifrado = original + ".dec";
            File.WriteAllText(original, "Contenido del archivo de ejemplo para TripleDES.\n");
            tdes.EncryptFile(original, archivoCifrado);
            tdes.DecryptFile(archivoCifrado, archivoDescifrado);
            // The last value compares the text of the original and the decrypted file, not the
            // byte counts printed before it.
            Console.WriteLine("TripleDES archivo: {0} bytes -> {1} cifrados -> {2} descifrados, iguales: {3}",
                new FileInfo(original).Length, new FileInfo(archivoCifrado).Length, new FileInfo(archivoDescifrado).Length,
                File.ReadAllText(original) == File.ReadAllText(archivoDescifrado));
        }
    }
}
