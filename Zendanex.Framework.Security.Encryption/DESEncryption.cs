using System;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;

namespace Zendanex.Framework.Security.Encryption{


    public sealed class DESEncryption{
        #region private Constructor

        private DESEncryption() { }

        #endregion
        #region Methods

        #region Key

        //Genera una nueva llave en string Base64 para ser consumida por el algoritmo TripleDES
        public static string GenerateStringDESKey()
        {
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            DES.KeySize = 192;
            DES.GenerateKey();
            return Convert.ToBase64String(DES.Key);
        }
        //Genera una nueva llave en texto plano para ser consumida por el algoritmo TripleDES
        public static byte[] GenerateByteDESKey()
        {
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            DES.KeySize = 192;
            DES.GenerateKey();
            return DES.Key;
        }
        #endregion

        #region Cryptography

        /// <summary>
        /// Encripta el Mensaje usando la llave el algoritmo    Triple Des , el modo ECB según
        /// el Padding
        /// </summary>
        /// <param name="Key">Llave enviada en string base 64 que es usada en la el proceso de encripción</param>
        /// <param name="Message">Mensaje en texto plano para ser encriptado</param>
        /// <returns>Retorna el mensaje encriptado en base64</returns>

        public static string DESEncrypt(string Key, string Message)
        {
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            DES.Key = Convert.FromBase64String(Key);
            DES.Mode = CipherMode.ECB;
            ICryptoTransform DESEncrypt = DES.CreateEncryptor();
            byte[] Buffer = System.Text.Encoding.Unicode.GetBytes(Message);
            byte[] EncryptData = DESEncrypt.TransformFinalBlock(Buffer, 0, Buffer.Length);
            return Convert.ToBase64String(EncryptData);
        }
        /// <summary>
        /// Encripta el Mensaje usando la llave el algoritmo    Triple Des , el modo ECB según
        /// el Padding
        /// </summary>
        /// <param name="Key">Llave enviada en texto plano que es usada en la el proceso de encripción</param>
        /// <param name="Message">Mensaje en texto plano para ser encriptado</param>
        /// <returns>Returns the string Encrypt.</returns>
        public static string DESEncrypt(byte[] Key, string Message)
        {
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            DES.Key = Key;
            DES.Mode = CipherMode.ECB;
            ICryptoTransform DESEncrypt = DES.CreateEncryptor();
            byte[] Buffer = System.Text.Encoding.Unicode.GetBytes(Message);
            byte[] EncryptData = DESEncrypt.TransformFinalBlock(Buffer, 0, Buffer.Length);
            return Convert.ToBase64String(EncryptData);
        }
        /// <summary>
        /// Encrypts the specified data.
        /// </summary>
        /// <param name="Key">The key.</param>
        /// <param name="data">The data.</param>
        /// <returns>Returns the string.</returns>
        public static string DESEncrypt(byte[] Key, byte[] data)
        {
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            DES.Key = Key;
            DES.Mode = CipherMode.ECB;
            ICryptoTransform DESEncrypt = DES.CreateEncryptor();
            byte[] EncryptData = DESEncrypt.TransformFinalBlock(data, 0, data.Length);
            return Convert.ToBase64String(EncryptData);
        }
        /// <summary>
        /// Encrypta los datos usando la llave el algoritmo    Triple Des , el modo ECB según
        /// el Padding
        /// </summary>
        /// <param name="Key">Llave enviada en base 64 que es usada en la el proceso de encripción</param>
        /// <param name="data">Data a  ser encryptada</param>
        /// <returns>Returns the string.</returns>
        public static string DESEncrypt(string Key, byte[] data)
        {
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            DES.Key = Convert.FromBase64String(Key);
            DES.Mode = CipherMode.ECB;
            ICryptoTransform DESEncrypt = DES.CreateEncryptor();
            byte[] EncryptData = DESEncrypt.TransformFinalBlock(data, 0, data.Length);
            return Convert.ToBase64String(EncryptData);
        }
        /// <summary>
        /// Encrypts the object byte array.
        /// </summary>
        /// <param name="Key">The key.</param>
        /// <param name="data">The data.</param>
        /// <returns>Returns the byte array.</returns>
        public static byte[] DESEncryptToByte(byte[] Key, byte[] data)
        {
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            DES.Key = Key;
            DES.Mode = CipherMode.ECB;
            ICryptoTransform DESEncrypt = DES.CreateEncryptor();
            byte[] EncryptData = DESEncrypt.TransformFinalBlock(data, 0, data.Length);
            return EncryptData;
        }
         /// <summary>
        /// Desencripta el Mensaje usando la llave el algoritmo    Triple Des , el modo ECB según
        /// el Padding.
        /// </summary>
        /// <param name="Key">Llave enviada en string base 64 que es usada en la el proceso de desencripción</param>
        /// <param name="Message">Mensaje encriptado para ser desencriptado</param>
        /// <returns>Retorna el mensaje en texto plano</returns>
        public static string DESDecrypt(string Key, string Message)
        {
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            DES.Key = Convert.FromBase64String(Key);
            DES.Mode = CipherMode.ECB; ICryptoTransform DESDecrypt = DES.CreateDecryptor();
            byte[] Buffer = Convert.FromBase64String(Message);
            byte[] DecryptBuffer = DESDecrypt.TransformFinalBlock(Buffer, 0, Buffer.Length);
            return System.Text.Encoding.Unicode.GetString(DecryptBuffer);
        }
        /// <summary>
        /// Desencripta el Mensaje usando la llave el algoritmo    Triple Des , el modo ECB según
        /// el Padding.
        /// </summary>
        /// <param name="Key">Llave enviada en texto Plano que es usada en la el proceso de desencripción</param>
        /// <param name="Message">Mensaje encriptado para ser desencriptado</param>
        /// <returns> Retorna el mensaje en texto plano</returns>
        public static string DESDecrypt(byte[] Key, string Message)
        {
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            DES.Key = Key;
            DES.Mode = CipherMode.ECB; ICryptoTransform DESDecrypt = DES.CreateDecryptor();
            byte[] Buffer = Convert.FromBase64String(Message);
            byte[] DecryptBuffer = DESDecrypt.TransformFinalBlock(Buffer, 0, Buffer.Length);
            return System.Text.Encoding.Unicode.GetString(DecryptBuffer);
        }
        /// <summary>
        /// Decrypts the specified data.
        /// </summary>
        /// <param name="Key">The key.</param>
        /// <param name="data">The data.</param>
        /// <returns>Returns the decrypted byte array.</returns>
        public static byte[] DESDecrypt(byte[] Key, byte[] data)
        {
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            DES.Key = Key;
            DES.Mode = CipherMode.ECB; ICryptoTransform DESDecrypt = DES.CreateDecryptor();
            byte[] DecryptBufferData = DESDecrypt.TransformFinalBlock(data, 0, data.Length);
            return DecryptBufferData;
        }

        #endregion
        #region Object functions
                 
        /// <summary>
        /// Encrypts the specified object.
        /// </summary>
        /// <param name="Key">The key.</param>
        /// <param name="ObjData">The object data.</param>
        /// <returns>Returns the byte array.</returns>
        public static byte[] DesEncrypMemoyObject(byte[] Key, object ObjData)
        {
            MemoryStream msObjBuffer = new MemoryStream();
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(msObjBuffer, ObjData);
                byte[] buffer = msObjBuffer.ToArray();
                return DESEncryptToByte(Key, buffer);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                msObjBuffer.Close();
            }
        }
        /// <summary>
        /// Desencripta un objeto pasado a bytes a traves de una Memory Stream.
        /// </summary>
        /// <param name="Key">The key.</param>
        /// <param name="ObjData">The object data.</param>
        /// <returns> Retorna el objeto.</returns>
        public static object DesDecrypMemoyObject(byte[] Key, byte[] ObjData)
        {
            byte[] DecryptBufferData = DESDecrypt(Key, ObjData);

            MemoryStream msObjBuffer = new MemoryStream(DecryptBufferData);
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                object Objeto = bf.Deserialize(msObjBuffer);
                return Objeto;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                msObjBuffer.Close();
            }
        }
        /// <summary>
        /// Encriptar un streams.
        /// </summary>
        /// <param name="key">Key que se utilza para encriptar.</param>
        /// <param name="source">Stream a  contener el encriptado</param>
        /// <returns>Retorna un stream encriptado</returns>
        public static System.IO.Stream StreamEncrypt(byte[] key, System.IO.Stream source)
        {
            byte[] data = new byte[source.Length];

            source.Read(data, 0, int.Parse(source.Length.ToString()));

            byte[] EncryptStream = DESEncryptToByte(key, data);

            source.SetLength(0);
            source.Write(EncryptStream, 0, EncryptStream.Length);
            source.Flush();

            return source;
        }

        public static System.IO.Stream StreamDecrypt(byte[] key, System.IO.Stream source)
        {
            byte[] data = new byte[source.Length];

            source.Read(data, 0, int.Parse(source.Length.ToString()));
            byte[] DecryptBufferData = DESDecrypt(key, data);

            source.SetLength(0);
            source.Write(DecryptBufferData, 0, DecryptBufferData.Length);
            source.Flush();

            return source;
        }

        #endregion
        #endregion
    }
}
