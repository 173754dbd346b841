using System;
using System.Security.Cryptography;

namespace Zendanex.Framework.Security.Encryption{

    /// <summary>
    /// Static helpers only. Every method builds a new provider and imports the key on each call, so
    /// no key state is kept between calls.
    /// </summary>
    public sealed class RSAEncryption{
        #region private Constructor

        private RSAEncryption() { RSACryptoServiceProvider.UseMachineKeyStore = true; }

        #endregion
        #region Methods

        #region Functions_encrypt
        /// <summary>
        /// Encripta un mensaje usando RSA string base 64
        /// </summary>
        /// <param name="ContainerName">Nombre del contenedor de llaves.</param>
        /// <param name="Message">Mensaje en texto plano para ser encriptado.</param>
        /// <returns> Mensaje encriptado en base 64.</returns>
        public static string RSAEncrypt(string ContainerName, string Message)
        {
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
            RSA.ImportParameters(KeyStore.GetKeyFromContainer(ContainerName, false));
            // Unicode here is UTF-16, two bytes per character. Only the container-name string
            // RSADecrypt reads this back as the same text, because the XML string overloads use
            // UTF-8. With padding flag false, a 2048-bit key holds at most 256 - 11 = 245 bytes,
            // which is 122 characters.
            byte[] Message_Bytes = RSA.Encrypt(System.Text.Encoding.Unicode.GetBytes(Message), false);
            return Convert.ToBase64String(Message_Bytes);
        }
        /// <summary>
        /// Encripta un mensaje usando RSA en bytes.
        /// </summary>
        /// <param name="ContainerName">Nombre del contenedor de llaves.</param>
        /// <param name="data">Data to encrypt.</param>
        /// <returns>Mensaje encriptado en byte []</returns>
        public static byte[] RSAEncrypt(string ContainerName, byte[] data)
        {
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
            RSA.ImportParameters(KeyStore.GetKeyFromContainer(ContainerName, false));
            // The false flag selects PKCS#1 v1.5 padding, so the matching decrypt must also pass
            // false. Data longer than the modulus size minus 11 bytes makes Encrypt throw
            // CryptographicException.
            return RSA.Encrypt(data, false);
        }
        /// <summary>
        /// Encripta un mensaje usando RSA en bytes.
        /// </summary>
        /// <param name="Parameter">Llave a  usar.</param>
        /// <param name="data">Data para encriptar.</param>
        /// <returns> Mansaje encriptado en bytes.</returns>
        public static byte[] RSAEncrypt(RSAParameters Parameter, byte[] data)
        {
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
            RSA.ImportParameters(Parameter);
            return RSA.Encrypt(data, false);
        }
        /// <summary>
        /// Encripta un mensaje usando es archivo XML configurado con la llave.
        /// </summary>
        /// <param name="KeyXmlPath">Path del archivo xml que contiene la llave.</param>
        /// <param name="data">Data para encriptar ex: info bancaria.</param>
        /// <returns>Returns the RSA Xml encrypt.</returns>
        public static byte[] RSAXmlEncrypt(string KeyXmlPath, byte[] data)
        {
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
            RSA.ImportParameters(KeyStore.GetKeyFromXMLPath(KeyXmlPath, false));
            return RSA.Encrypt(data, false);
        }
        /// <summary>
        /// Encripta un mensaje usando el arhcivo xml configurado con la llave .
        /// </summary>
        /// <param name="KeyXmlPath">Path para buscar la llave.</param>
        /// <param name="Message">Mensahe en texto plano.</param>
        /// <returns>Returns the RSA Xml encrypt.</returns>
        public static string RSAXmlEncrypt(string KeyXmlPath, string Message)
        {
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
            RSA.ImportParameters(KeyStore.GetKeyFromXMLPath(KeyXmlPath, false));
            // UTF-8 takes one byte per ASCII character, so a 2048-bit key fits up to 245 ASCII
            // characters and fewer when the text has multibyte characters.
            byte[] Message_Bytes = System.Text.Encoding.UTF8.GetBytes(Message);
            byte[] Message_Encrypt = RSA.Encrypt(Message_Bytes, false);
            return Convert.ToBase64String(Message_Encrypt);
        }

        #endregion

        #region Functions_Decrypt
        /// <summary>
        /// Desencripta un mansaje RSA en string base64.
        /// </summary>
        /// <param name="ContainerName">Nombre del contenedor.</param>
        /// <param name="Message">String encriptado en base64.</param>
        /// <returns>Returns the RSA decrypt.</returns>
        public static string RSADecrypt(string ContainerName, string Message)
        {
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
            // Decrypt needs the private parts of the key in the imported parameters. A key with
            // only the public parts makes Decrypt throw.
            RSA.ImportParameters(KeyStore.GetKeyFromContainer(ContainerName, true));
            // Message must be valid Base64, or FromBase64String throws FormatException before any
            // decryption happens.
            byte[] Message_Bytes = RSA.Decrypt(Convert.FromBase64String(Message), false);
            return System.Text.Encoding.Unicode.GetString(Message_Bytes);
        }
        /// <summary>
        /// Desencripta un mensaje RSA en bytes.
        /// </summary>
        /// <param name="ContainerName">Nombre del contenedor.</param>
        /// <param name="data">data a desencriptar.</param>
        /// <returns> Mensaje desencriptado.</returns>
        public static byte[] RSADecrypt(string ContainerName, byte[] data)
        {
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
            RSA.ImportParameters(KeyStore.GetKeyFromContainer(ContainerName, true));
            return RSA.Decrypt(data, false);
        }
        /// <summary>
        /// Desencripta un mensaje en string usando un xml donde se encuentra la llave
        /// </summary>
        /// <param name="KeyXmlPath">Path donde se encuenta el archivo xml con la llave.</param>
        /// <param name="Message">Mensaje a disncriptar.</param>
        /// <returns>Returns the RSA Xml decrypt.</returns>
        public static string RSAXmlDecrypt(string KeyXmlPath, string Message)
        {
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
            RSA.ImportParameters(KeyStore.GetKeyFromXMLPath(KeyXmlPath, true));
            byte[] Message_Bytes = Convert.FromBase64String(Message);
            // Ciphertext made with the same key but other padding, or with another key, makes
            // Decrypt throw instead of returning wrong bytes.
            byte[] Message_Decrypt = RSA.Decrypt(Message_Bytes, false);
            return System.Text.Encoding.UTF8.GetString(Message_Decrypt);
        }
        /// <summary>
        /// Desencripta una data usando un xml con la llave.
        /// </summary>
        /// <param name="KeyXmlPath">Path of the key XML.</param>
        /// <param name="data">The data.</param>
        /// <returns>Returns the RSA Xml decrypt.</returns>
        public static byte[] RSAXmlDecrypt(string KeyXmlPath, byte[] data)
        {
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
            RSA.ImportParameters(KeyStore.GetKeyFromXMLPath(KeyXmlPath, true));
            return RSA.Decrypt(data, false);
        }
        /// <summary>
        /// Desencripta una data usando llave RSA.
        /// </summary>
        /// <param name="Parameter">Llave de desencripción.</param>
        /// <param name="data">The data.</param>
        /// <returns>Returns the RSA decrypt.</returns>
        public static byte[] RSADecrypt(RSAParameters Parameter, byte[] data)
        {
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
            // Parameter must include the private key values, not just the modulus and exponent
            // used for encryption.
            RSA.ImportParameters(Parameter);
            return RSA.Decrypt(data, false);
        }
        #endregion

        #endregion

    }

}
