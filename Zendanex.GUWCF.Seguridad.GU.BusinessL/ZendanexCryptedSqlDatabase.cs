using Zendanex.Framework.Security.Encryption;

namespace Zendanex.Servicio.Framework.Data
{
    /// <summary>
    /// Lee cadenas de conexion y valores de configuracion guardados encriptados.
    /// </summary>
    public static class ZendanexCryptedSqlDatabase
    {
        #region Metodos publicos

        /// <summary>
        /// Devuelve el valor de configuracion desencriptado; los valores se guardan con
        /// TripleDESEncryption.Encrypt.
        /// </summary>
        /// <param name="valorEncriptado">Valor tal como esta en la configuracion.</param>
        /// <returns>El valor en texto plano.</returns>
        public static string GetConnectionString(string valorEncriptado)
        {
            return new TripleDESEncryption().Decrypt(valorEncriptado);
        }

        #endregion
    }
}
