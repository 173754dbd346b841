using System;
using System.Security.Cryptography;
using System.IO;

namespace Zendanex.Framework.Security.Encryption
{

    /// <summary>
    /// Administra las llaves de encripción.
    /// </summary>
    public sealed class KeyStore
    {
        #region private Constructor

        private KeyStore(){}

        #endregion
        #region Methods

        /// <summary>
        /// Obtiene una llave almacenada en un contenedor.
        /// </summary>
        /// <param name="ContainerName">Nombre del contenedor.</param>
        /// <param name="includePrivateKey">Se determina si se incluye la llave privada.</param>
        /// <returns>Retor the RSAParameters.</returns>
        public static RSAParameters GetKeyFromContainer(string ContainerName, bool includePrivateKey)
        {
            CspParameters csp = new CspParameters();
            csp.KeyContainerName = ContainerName;
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider(csp);
            return RSA.ExportParameters(includePrivateKey);
        }
        /// <summary>
        /// Obtiene en formato XML una llave almacenada en un contenedor.
        /// </summary>
        /// <param name="ContainerName">Nombre del contenedor.</param>
        /// <param name="includePrivateKey">Se determina si se incluye la llave privada.</param>
        /// <returns>Returns the xml key from container.</returns>
        public static String GetXMLKeyFromContainer(string ContainerName, bool includePrivateKey)
        {
            CspParameters csp = new CspParameters();
            csp.KeyContainerName = ContainerName;
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider(csp);
            return RSA.ToXmlString(includePrivateKey);
        }
        /// <summary>
        /// Obtiene una llave almacenada en un XML.
        /// </summary>
        /// <param name="xmlPath">Path del archivo donde se encuentra el XML.</param>
        /// <param name="includePrivateKey">Se determina  si se incluye la llave privada.</param>
        /// <returns>Returns the Key from XML paht.</returns>
        public static RSAParameters GetKeyFromXMLPath(String xmlPath, bool includePrivateKey)
        {
            CspParameters csp = new CspParameters();
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider(csp);
            StreamReader sr = new StreamReader(xmlPath);
            String XMLKey = sr.ReadToEnd();
            sr.Close();
            RSA.FromXmlString(XMLKey);
            return RSA.ExportParameters(includePrivateKey);
        }

        
        /// <summary>
        /// Salva un llave de un container en un path en el HD.
        /// </summary>
        /// <param name="containerName">Nombre del container.</param>
        /// <param name="fileNamePath">Path del archivo.</param>
        /// <param name="includePrivateKey">if set to <c>true</c> [include private key].</param>
        public static void SaveRSAToXml(String containerName, String fileNamePath, bool includePrivateKey)
        {
            CspParameters csp = new CspParameters();
            csp.KeyContainerName = containerName;
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider(csp);
            String XMLKey = RSA.ToXmlString(includePrivateKey);
            if (File.Exists(fileNamePath))
                File.Delete(fileNamePath);

            StreamWriter KeyXmlWriter = File.CreateText(fileNamePath);
            KeyXmlWriter.WriteLine(XMLKey);
            KeyXmlWriter.Close();
        }
        /// <summary>
        /// Elimina una llave de un contenedor.
        /// </summary>
        /// <param name="ContainerName">Nombre del container.</param>
        public static void DeleteKeyFromContainer(string ContainerName)
        {
            CspParameters csp = new CspParameters();
            csp.KeyContainerName = ContainerName;
            RSACryptoServiceProvider RSA = new RSACryptoServiceProvider(csp);
            RSA.PersistKeyInCsp = false;
            RSA.Clear();
        }

        #endregion

    }
}
