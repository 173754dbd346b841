using System;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;

namespace Zendanex.Framework.Security.Encryption
{
    public class TripleDESEncryption
    {
        private byte[] desKey = new byte[24] { 1, 2, 3, 4, 5, 6, 7, 8,
            9, 10, 11, 12, 13, 14, 15, 16,
            17, 18, 19, 20, 21, 22, 23, 24 };
        private byte[] desIV = new byte[24] { 24, 23, 22, 21, 20, 19, 18, 17,
            16, 15, 14, 13, 12, 11, 10, 9,
            8, 7, 6, 5, 4, 3, 2, 1 };

        #region Encrypt //Desencriptar

        //Metodo que encripta un mensaje string
        public string Encrypt(string strInfo)
        {
            TripleDES tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = desKey;
            tdes.Mode = CipherMode.ECB;

            ICryptoTransform encrypt = tdes.CreateEncryptor();

            byte[] bufferInfo = System.Text.Encoding.Unicode.GetBytes(strInfo);
            byte[] arregloEncriptado = encrypt.TransformFinalBlock(bufferInfo, 0, bufferInfo.Length);
            return Convert.ToBase64String(arregloEncriptado);
        }

        //Metodo que desencritpa un mensaje string encriptado
        public string Decrypt(string strInfo)
        {
            TripleDES tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = desKey;
            tdes.Mode = CipherMode.ECB;

            ICryptoTransform decrypt = tdes.CreateDecryptor();
            byte[] buffer = Convert.FromBase64String(strInfo);
            byte[] DecryptBuffer = decrypt.TransformFinalBlock(buffer, 0, buffer.Length);
            return System.Text.Encoding.Unicode.GetString(DecryptBuffer);
        }

        //Metodo para encriptar un archivo a otro
        public void EncryptFile(string fileIn, string fileOut)
        {
            FileStream fsIn = null, fsOut = null;
            CryptoStream cryptStreamEncr = null;

            try
            {
                fsIn = new FileStream(fileIn, FileMode.Open,
                   FileAccess.Read);
                if (File.Exists(fileOut)) File.Delete(fileOut);

                fsOut = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
                fsOut.SetLength(0);
                byte[] bin = new byte[1000000];

                int len;
                // Create variables to help with read and write.
                TripleDES algEncr = new TripleDESCryptoServiceProvider();
                //Encriptor usado en la encripción
                ICryptoTransform encrypt = algEncr.CreateEncryptor(desKey, desIV);

                //Stream que carga el Cryptstream con Crypto TransformMethod te el cryptstream
                //de la cabida de llamar el metodo write que es el que realiza la escritura
                //en el output fileStream. Este método encripta.
                cryptStreamEncr = new CryptoStream(fsOut, encrypt, CryptoStreamMode.Write);

                while (true)
                {
                    if (fsIn.Length < 100)
                        len = fsIn.Read(bin, 0, int.Parse(fsIn.Length.ToString()));
                    else len = fsIn.Read(bin, 0, 100);

                    if (len >= 0)
                    {
                        cryptStreamEncr.Write(bin, 0, len);

                        if (len == 0)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error: Al realizar encripción del archivo... \n" + ex.Message);
            }
            finally
            {
                if (cryptStreamEncr != null)
                {
                    try { cryptStreamEncr.Close(); }
                    catch { }
                }
                if (fsIn != null) fsIn.Close();
                if (fsOut != null) fsOut.Close();
            }


        }
        //Desencripta un archivo
        public void DecryptFile(string fileIn, string fileOut)
        {
            FileStream fsIn = null, fsOut = null;
            //Arreglo donde se guardará el archivo desencriptado temporalmente
            CryptoStream cryptStreamDecr = null;
            try
            {
                fsIn = new FileStream(fileIn, FileMode.Open,
                   FileAccess.Read);
                if (File.Exists(fileOut)) File.Delete(fileOut);

                fsOut = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
                fsOut.SetLength(0);
                byte[] bin = new byte[100];

                int len;

                TripleDES algDecr = new TripleDESCryptoServiceProvider();
                //Desencriptador usado en la encripción
                ICryptoTransform decrypt = algDecr.CreateDecryptor(desKey, desIV);
                //Stream que carga el Cryptstream con Crypto TransformMethod te el cryptstream
                //de la cabida de llamar el metodo write que es el que realiza la escritura
                //en el output fileStream. Este método desencripta.
                cryptStreamDecr = new
                  CryptoStream(fsOut, decrypt, CryptoStreamMode.Write);

                while (true)
                {
                    if (fsIn.Length < 100)
                        len = fsIn.Read(bin, 0, int.Parse(fsIn.Length.ToString()));
                    else len = fsIn.Read(bin, 0, 100);

                    if (len >= 0)
                    {
                        cryptStreamDecr.Write(bin, 0, len);
                        if (len == 0)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                // El ultimo bloque se descifra aqui, para que un relleno invalido llegue al llamador.
                cryptStreamDecr.FlushFinalBlock();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (cryptStreamDecr != null)
                {
                    try { cryptStreamDecr.Close(); }
                    catch { }
                }
                if (fsIn != null) fsIn.Close();
                if (fsOut != null) fsOut.Close();
            }

        }
        #endregion

        #region Para objetos
        //Encripta un objeto completo ya sea clase, structura, matriz, arreglo, etc.
        public byte[] EncryptObject(object ObjData)
        {
            MemoryStream msObjBuffer = new MemoryStream();
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(msObjBuffer, ObjData);
                byte[] buffer = msObjBuffer.ToArray();
                TripleDES tdes = new TripleDESCryptoServiceProvider();
                tdes.Key = desKey;
                tdes.Mode = CipherMode.ECB; //Modo de bloqueo

                ICryptoTransform encrypt = tdes.CreateEncryptor();
                byte[] buffercrip = encrypt.TransformFinalBlock(buffer, 0, buffer.Length);
                return buffercrip;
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

        //Desencripta un objeto completo ya sea clase, structura, matriz, arreglo, etc.
        public object DecryptObject(byte[] ObjData)
        {
            // Instanciamos el proveedor TridesCryptoServiceProvider
            TripleDES tdes = new TripleDESCryptoServiceProvider();
            // Inicializamos la llave y el modo de bloqueo
            tdes.Key = desKey;
            tdes.Mode = CipherMode.ECB;
            ICryptoTransform decrypt = tdes.CreateDecryptor();
            byte[] memObj = decrypt.TransformFinalBlock(ObjData, 0, ObjData.Length);
            MemoryStream ms = new MemoryStream(memObj);

            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                object Objeto = bf.Deserialize(ms);
                return Objeto;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                ms.Close();
            }

        }
        #endregion
    }

}
