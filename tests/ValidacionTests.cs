/*
 * Unit tests for the static input checks in Validador and for GeneradorPassword, with character
 * counts from App.config or from given sets.
 */
using System;
using System.Linq;
using Xunit;
using Zendanex.GUWCF.Seguridad.GU.BusinessL;

namespace Security.Tests
{
    /// <summary>
    /// B15 Validador y B16 GeneradorPassword (002).
    /// </summary>
    public class ValidacionTests
    {
        #region B15 Validador

        [Fact]
        public void Validador_NumerosCaracteresFechasCorreosYPaginas()
        {
            Assert.True(Validador.validaNumeros("123"));
            Assert.False(Validador.validaNumeros("12a"));
            // Eleven digits are rejected even though every character is a digit.
            Assert.False(Validador.validaNumeros("99999999999"));

            Assert.True(Validador.validarCaracteres("Ana María", false));
            Assert.False(Validador.validarCaracteres("Ana1", false));
            Assert.False(Validador.validarCaracteres("Ana1", true));
            // An empty string fails with the flag false, while null passes with it true.
            Assert.False(Validador.validarCaracteres("", false));
            Assert.True(Validador.validarCaracteres(null, true));
            Assert.False(Validador.validarCaracteres("#&", false));
            Assert.False(Validador.validarCaracteres("Ana#", false));
            // The third argument adds characters that are allowed as well; "#" without it is
            // rejected.
            Assert.True(Validador.validarCaracteres("Ana&", false, "&"));

            DateTime hoy = new DateTime(2026, 12, 13);
            // A date equal to the third argument passes, so that bound is inclusive.
            Assert.True(Validador.validarFecha(hoy, hoy.AddDays(-1), hoy));
            Assert.False(Validador.validarFecha(hoy, hoy.AddDays(1), null));
            Assert.False(Validador.validarFecha(hoy, null, hoy.AddDays(-1)));

            Assert.True(Validador.ValidarCorreo("ana.prueba@empresa.com"));
            // "N.A" is accepted as a correo value, while text with no "@" such as "ana.prueba" is
            // not.
            Assert.True(Validador.ValidarCorreo("N.A"));
            Assert.False(Validador.ValidarCorreo("ana.prueba"));

            Assert.True(Validador.ValidarPaginaWeb("http://www.empresa.com/inicio?x=1"));
            // Only the http scheme is shown passing; ftp is rejected.
            Assert.False(Validador.ValidarPaginaWeb("ftp://empresa.com"));
        }

        #endregion

        #region B16 GeneradorPassword

        [Fact]
        public void GeneradorPassword_DesdeLaConfiguracion()
        {
            // App.config: 2 mayusculas, 4 minusculas, 2 numeros y 1 especial.
            string clave = new GeneradorPassword().Generador();
            // 2 + 4 + 2 + 1 = 9 characters, and each character set below is counted on its own.
            Assert.Equal(9, clave.Length);
            Assert.Equal(2, clave.Count(c => "ABCDEFGHJKLMNPQRSTUVWXYZ".IndexOf(c) >= 0));
            Assert.Equal(4, clave.Count(c => "abcdefghijkmnopqrstuvwxyz".IndexOf(c) >= 0));
            Assert.Equal(2, clave.Count(c => "23456789".IndexOf(c) >= 0));
            Assert.Equal(1, clave.Count(c => "#$%*".IndexOf(c) >= 0));
        }

        [Fact]
        public void GeneradorPassword_ConConjuntosDados()
        {
            string clave = new GeneradorPassword("AB".ToCharArray(), "c".ToCharArray(), "9".ToCharArray(), "!".ToCharArray(), 3, 0, 2, 1).Generador();
            // Counts 3, 0, 2 and 1 sum to 6, so lowercase count 0 means 'c' never appears.
            Assert.Equal(6, clave.Length);
            Assert.Equal(3, clave.Count(c => c == 'A' || c == 'B'));
            Assert.Equal(2, clave.Count(c => c == '9'));
            Assert.Equal(1, clave.Count(c => c == '!'));
        }

        #endregion
    }
}
