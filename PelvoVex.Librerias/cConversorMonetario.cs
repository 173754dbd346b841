/*
 * Spells a money amount given as text in Spanish words for whole pesos, ending in "PESOS M/Cte.".
 * The constructor builds a culture from the app setting, or en-US when it is absent. It then
 * forces "." for decimals, "," for grouping and "$" as the symbol, so parsing uses these
 * separators whatever language is configured. ConvertirDineroaTexto pads the amount to twelve
 * digits and splits it into four three-digit groups. It spells each group from shared hundreds,
 * tens and units tables and adds a scale word per group.
 */
namespace PelvoVex.Librerias
{
	using System;
	using System.Globalization;
    using System.Configuration;
 
	/// <summary>
	/// Descripción breve de cConversorMonetario.
	/// </summary>
	public class cConversorMonetario
	{
		/// <summary>
		/// Public and writable; ConvertirDineroaTexto parses with whatever culture it holds at call
		/// time.
		/// </summary>
		public CultureInfo cultura;
		public cConversorMonetario()
		{
            string idioma = ConfigurationSettings.AppSettings["PelvoVex.Configuracion.Lenguaje"];
            if (idioma == null || idioma == String.Empty)
                idioma = "en-US";

            this.cultura = new CultureInfo(idioma);
			this.cultura.NumberFormat.CurrencyDecimalSeparator = ".";
			this.cultura.NumberFormat.CurrencyGroupSeparator = ",";
			this.cultura.NumberFormat.NumberDecimalSeparator = ".";
			this.cultura.NumberFormat.NumberGroupSeparator = ",";
			this.cultura.NumberFormat.PercentDecimalSeparator = ".";
			this.cultura.NumberFormat.PercentGroupSeparator = ",";
			this.cultura.NumberFormat.CurrencySymbol = "$";
			this.cultura.DateTimeFormat.DateSeparator = "/";
			this.cultura.DateTimeFormat.ShortDatePattern = "dd/MM/yyyy";


		}
		public string ConvertirDineroaTexto(string strNumero)
		{
			// With this culture, "$1,500.00" parses to 1500.
			decimal dcNumFormat = decimal.Parse(strNumero,NumberStyles.Currency,this.cultura);
			// The format has no decimal places, so cents never reach the text. The groups are cut
			// at fixed offsets, which match the amount only below 10^12.
			strNumero = dcNumFormat.ToString("000000000000");

			
			
			string[] uni = {"UN","DOS","TRES","CUATRO","CINCO","SEIS","SIETE","OCHO","NUEVE"}; 
			string[] dis = {"DIEZ","VEINTI","TREINTA","CUARENTA","CINCUENTA","SESENTA","SETENTA","OCHENTA","NOVENTA"}; 
			string[] cie = {"CIENTO","DOSCIENTOS","TRESCIENTOS","CUATROCIENTOS","QUINIENTOS","SEISCIENTOS","SETECIENTOS","OCHOCIENTOS","NOVECIENTOS"};

			string Moneda = string.Empty;
			string strMilesMillones="",number="",Numero="";

			strMilesMillones = strNumero.Substring(0,3);
			string strMillones = strNumero.Substring(3,3);
			string strMiles = strNumero.Substring(6,3);
			string strUnidades = strNumero.Substring(9,3);


			// Substrings are always three characters, so the number != "" test always passes and
			// every group is spelled, followed by its Moneda suffix.
			for (int grupo=1; grupo <= 4; grupo ++)
			{
				switch (grupo) 
				{
					// "MIL " is added only above one. Exactly one resets Numero to "MIL " further
					// down, so 1,000,000,000 yields "MIL MILLONES PESOS M/Cte.".
					case 1: number = strMilesMillones; if (strMilesMillones.CompareTo("001") > 0) { Moneda = "MIL ";} break;
					// "MILLONES " is used when the millions group is above one or any thousands of
					// millions exist. Otherwise a lone "001" reads "UN MILLON ".
					case 2: number = strMillones; if (strMillones.CompareTo("001") > 0 || strMilesMillones.CompareTo("000") > 0) { Moneda = "MILLONES ";} else { Moneda = ""; } break;
					case 3: number = strMiles; 
						if (decimal.Parse(strMiles) > 1) 
						{
							Moneda = "MIL ";
						}
						else 
						{ 
							Moneda = "";
						} break;
					// This suffix is always appended, so an amount of 0 yields just "PESOS
					// M/Cte.".
					case 4: number = strUnidades; Moneda = "PESOS M/Cte."; break;
				}

				if (number != "") 
				{										
					switch (grupo) 
					{
						case 3:							
							// For 1500, the groups are "000", "000", "001", "500". This branch
							// adds "UN MIL ", and group 4 adds "QUINIENTOS PESOS M/Cte.".
							if (number.CompareTo("001") == 0) 
							{
								Numero += "UN MIL ";								
							}							 
							break;
						case 2:
							if (number.CompareTo("001") == 0) 
							{
								// "UN " goes before the "MILLONES " suffix when thousands of
								// millions are present. Otherwise the words "UN MILLON " stand
								// alone.
								Numero += (Moneda == "" ? "UN MILLON " : "UN "); 
							}
							break;
						case 1: 
							if (number.CompareTo("001") == 0) 
							{
								Numero = "MIL "; 
							}
							break;
					}					
					
					string unidad = number.Substring(2,1);
					string decena = number.Substring(1,1);
					string centena = number.Substring(0,1);
					int intDecena = int.Parse(decena);
					int intUnidad = int.Parse(unidad);
					int intCentena = 0;
					// Exactly 100 is "CIEN", while 101–199 take "CIENTO" from the table.
					if (centena == "1" && decena == "0" && unidad == "0")
					{
						centena = "CIEN ";
					}
					else
					{
						intCentena = int.Parse(centena);
						if(intCentena>0)
							centena = cie[int.Parse(centena)-1] + " ";
						else
							centena = "";
					}					

					if (intDecena > 0) 
					{
						if (intDecena == 2 && intUnidad == 0) 
						{
							decena = "VEINTE ";
						}
						if (intDecena == 1)
						{
							// Ten to fifteen have their own words and the unit is cleared so it is
							// not spelled again. Sixteen to nineteen use DIEZ, "Y" and the unit,
							// so 17 gives "DIEZ Y SIETE".
							if (intUnidad < 6) 
							{
								switch (intUnidad) 
								{
									case 0: decena = "DIEZ "; break;
									case 1: decena = "ONCE "; break;
									case 2: decena = "DOCE "; break;
									case 3: decena = "TRECE "; break;
									case 4: decena = "CATORCE "; break;
									case 5: decena = "QUINCE "; break;
								} 
								
								intUnidad = 0;
								unidad = intUnidad.ToString();
							}
							else
								decena = dis[intDecena-1] + " ";
						}
						if (intDecena > 1) 
						{
							decena = dis[intDecena-1] + " ";
						}
						// No "Y" follows the VEINTI prefix, so 23 gives "VEINTI TRES", while 45
						// gives "CUARENTA Y CINCO".
						if (!(decena.Substring(0,3).CompareTo("VEI")==0)) 
						{
							if (intUnidad > 0)
							{
								decena = decena + "Y ";
							}
						}
					}
					else 
					{
						decena = ""; 
					}
					// The unit word is skipped for a "001" group other than the last, because the
					// "UN …" or "MIL " prefix already covers it.
					if (intUnidad > 0 && (grupo == 4 || number.CompareTo("001") != 0))
						unidad = uni[intUnidad - 1] + " "; 
					else 
						unidad = "";					
					
					// For 2,000,000, group 2 contributes "DOS MILLONES ", groups 1 and 3 add
					// nothing, and group 4 adds "PESOS M/Cte.".
					Numero = Numero + centena + decena + unidad + Moneda; 
				}
			}
			
			

			return Numero;		
		}
	}
}
