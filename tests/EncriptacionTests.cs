/*
 * Round-trip tests for the encryption library: each one encrypts with one call, decrypts with its
 * counterpart and expects the original back. The covered cases are DES with string and byte keys,
 * RSA with keys in a named container, an XML file and RSAParameters, fixed SHA digests in Base64,
 * and TripleDES for text, objects and files. Wrong keys and unencrypted input are expected to
 * throw rather than return altered data. The RSA test removes its container and XML file in a
 * finally block.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using Zendanex.Framework.Security.Encryption;

namespace Security.Tests
{
    /// <summary>
    /// Pruebas de la libreria de encripcion (001): E1 a E4.
    /// </summary>
    public class EncriptacionTests
    {
        private static string ArchivoTemporal(string contenido)
        {
            // Writes the text into a new empty temporary file and returns its path. The file is
            // not deleted afterwards.
            string ruta = Path.GetTempFileName();
            File.WriteAllText(ruta, contenido);
            return ruta;
        }

        #region E1 DESEncryption

        [Fact]
        public void DES_CifraYDescifraTextoBytesObjetosYStreams()
        {
            string llave = DESEncryption.GenerateStringDESKey();
            byte[] llaveBytes = Convert.FromBase64String(llave);
            // A generated string key decodes from Base64 to 24 bytes, the same length as the
            // byte-key generator gives.
            Assert.Equal(24, llaveBytes.Length);
            Assert.Equal(24, DESEncryption.GenerateByteDESKey().Length);

            string cifrado = DESEncryption.DESEncrypt(llave, "Mensaje secreto");
            Assert.NotEqual("Mensaje secreto", cifrado);
            Assert.Equal("Mensaje secreto", DESEncryption.DESDecrypt(llave, cifrado));
            // String and byte keys are interchangeable as long as the bytes are the Base64
            // decoding of the string.
            Assert.Equal("Mensaje secreto", DESEncryption.DESDecrypt(llaveBytes, DESEncryption.DESEncrypt(llaveBytes, "Mensaje secreto")));

            byte[] datos = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
            // DESEncrypt on a byte array returns Base64 text, so it is decoded before the byte
            // overload of DESDecrypt. Both key forms must give the same nine bytes back.
            Assert.Equal(datos, DESEncryption.DESDecrypt(llaveBytes, Convert.FromBase64String(DESEncryption.DESEncrypt(llave, datos))));
            Assert.Equal(datos, DESEncryption.DESDecrypt(llaveBytes, Convert.FromBase64String(DESEncryption.DESEncrypt(llaveBytes, datos))));

            // The object round-trips as an object and has to be cast back to string[].
            object objeto = DESEncryption.DesDecrypMemoyObject(llaveBytes, DESEncryption.DesEncrypMemoyObject(llaveBytes, new[] { "uno", "dos" }));
            Assert.Equal(new[] { "uno", "dos" }, (string[])objeto);

            // StreamEncrypt y StreamDecrypt dejan en el stream solo el resultado.
            MemoryStream stream = new MemoryStream();
            stream.Write(datos, 0, datos.Length);
            stream.Position = 0;
            // StreamEncrypt replaces the stream's contents with the ciphertext. Matching
            // DESEncryptToByte for the same data also shows the output is the same on every call
            // with a given key.
            DESEncryption.StreamEncrypt(llaveBytes, stream);
            Assert.Equal(DESEncryption.DESEncryptToByte(llaveBytes, datos), stream.ToArray());
            // Rewound so that StreamDecrypt reads the whole ciphertext from the start.
            stream.Position = 0;
            DESEncryption.StreamDecrypt(llaveBytes, stream);
            Assert.Equal(datos, stream.ToArray());
        }

        [Fact]
        public void DES_OtraLlaveNoDevuelveElMensaje()
        {
            // Two fixed 24-byte ASCII keys, the second being the first reversed. Decrypting with
            // the other key must throw CryptographicException instead of returning wrong text.
            string llave = Convert.ToBase64String(Encoding.ASCII.GetBytes("0123456789abcdefghijklmn"));
            string otra = Convert.ToBase64String(Encoding.ASCII.GetBytes("nmlkjihgfedcba9876543210"));
            string cifrado = DESEncryption.DESEncrypt(llave, "Mensaje secreto");
            Assert.Throws<CryptographicException>(() => DESEncryption.DESDecrypt(otra, cifrado));
        }

        #endregion

        #region E2 KeyStore y RSAEncryption

        [Fact]
        public void RSA_CifraPorContenedorArchivoXmlYParametros()
        {
            // A unique container name keeps this test from reusing or deleting a key left by
            // another run.
            string contenedor = "SecurityTests" + Guid.NewGuid().ToString("N");
            string xml = Path.GetTempFileName();
            try
            {
                string cifrado = RSAEncryption.RSAEncrypt(contenedor, "Hola RSA");
                Assert.Equal("Hola RSA", RSAEncryption.RSADecrypt(contenedor, cifrado));
                byte[] datos = { 10, 20, 30 };
                Assert.Equal(datos, RSAEncryption.RSADecrypt(contenedor, RSAEncryption.RSAEncrypt(contenedor, datos)));

                // Exports the container's key pair, private part included, to the file. The file
                // must equal GetXMLKeyFromContainer's text apart from surrounding whitespace.
                KeyStore.SaveRSAToXml(contenedor, xml, true);
                Assert.Equal(KeyStore.GetXMLKeyFromContainer(contenedor, true).Trim(), File.ReadAllText(xml).Trim());
                Assert.Equal("Hola XML", RSAEncryption.RSAXmlDecrypt(xml, RSAEncryption.RSAXmlEncrypt(xml, "Hola XML")));
                Assert.Equal(datos, RSAEncryption.RSAXmlDecrypt(xml, RSAEncryption.RSAXmlEncrypt(xml, datos)));
                // Lo cifrado con la llave del archivo se descifra con la del contenedor.
                Assert.Equal(datos, RSAEncryption.RSADecrypt(contenedor, RSAEncryption.RSAXmlEncrypt(xml, datos)));

                RSAParameters publica = KeyStore.GetKeyFromContainer(contenedor, false);
                RSAParameters privada = KeyStore.GetKeyFromXMLPath(xml, true);
                // Public-only parameters carry no private exponent D. Decrypting with the private
                // set read from the file proves both describe the same key pair.
                Assert.Null(publica.D);
                Assert.Equal(datos, RSAEncryption.RSADecrypt(privada, RSAEncryption.RSAEncrypt(publica, datos)));

                // Borrada la llave, el contenedor genera otra.
                KeyStore.DeleteKeyFromContainer(contenedor);
                Assert.NotEqual(publica.Modulus, KeyStore.GetKeyFromContainer(contenedor, false).Modulus);
            }
            finally
            {
                // Removes the key and the temporary file even when an assertion above has failed.
                KeyStore.DeleteKeyFromContainer(contenedor);
                File.Delete(xml);
            }
        }

        #endregion

        #region E3 SHAEncryption

        [Fact]
        public void SHA_HashesEnBase64()
        {
            // Expected digests of "abc", returned as Base64 rather than hex.
            Assert.Equal("qZk+NkcGgWq6PiVxeFDCbJzQ2J0=", SHAEncryption.SHA1Encrypt("abc"));
            Assert.Equal("ungWv48Bz+pBQUDeXa4iI7ADYaOWF3qctBD/YfIAFa0=", SHAEncryption.SHA256Encrypt("abc"));
            Assert.Equal("3a81oZNherrMQXNJriBBMRLm+k6JqX6iCp7u5ktV05ohkpkqJ0/BqDa6PCOj/uu9RU1EI2Q86A4qmslPpUyknw==", SHAEncryption.SHA512Encrypt("abc"));
        }

        #endregion

        #region E4 TripleDESEncryption

        [Fact]
        public void TripleDES_CifraTextoYObjetos()
        {
            TripleDESEncryption tdes = new TripleDESEncryption();
            // The parameterless constructor supplies the key, and the same instance undoes Encrypt
            // and EncryptObject.
            string cifrado = tdes.Encrypt("cadena de conexion");
            Assert.NotEqual("cadena de conexion", cifrado);
            Assert.Equal("cadena de conexion", tdes.Decrypt(cifrado));
            Assert.Equal(new[] { 1, 2, 3 }, (int[])tdes.DecryptObject(tdes.EncryptObject(new[] { 1, 2, 3 })));
        }

        /// <summary>
        /// Sizes 51 and 250 are not multiples of the 8-byte TripleDES block (51 mod 8 is 3, 250 mod
        /// 8 is 2), so the last block needs padding.
        /// </summary>
        [Theory]
        [InlineData(51)]
        [InlineData(250)]
        public void TripleDES_ArchivoDescifradoEsIgualAlOriginal(int tamano)
        {
            // tamano minus 1 'x' characters plus a newline give a file of exactly tamano bytes.
            string original = ArchivoTemporal(new string('x', tamano - 1) + "\n");
            string cifrado = Path.GetTempFileName(), descifrado = Path.GetTempFileName();
            TripleDESEncryption tdes = new TripleDESEncryption();
            tdes.EncryptFile(original, cifrado);
            Assert.NotEqual(File.ReadAllBytes(original), File.ReadAllBytes(cifrado));
            tdes.DecryptFile(cifrado, descifrado);
            // A byte-for-byte comparison catches lost or extra trailing bytes after padding is
            // removed.
            Assert.Equal(File.ReadAllBytes(original), File.ReadAllBytes(descifrado));
            // Un archivo que no esta cifrado da error en vez de una salida cortada.
            Assert.ThrowsAny<Exception>(() => tdes.DecryptFile(original, descifrado));
        }

        #endregion
    }
}
