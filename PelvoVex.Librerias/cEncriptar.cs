using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PelvoVex.Librerias
{
	/// <summary>
	/// Summary description for cEncriptar.
	/// </summary>
	public class cEncriptar
	{
		private byte[] desKey;
		private byte[] desIV;
		public cEncriptar()
		{
			string strSeed = "KEYPLHDR";
			desKey = Encoding.ASCII.GetBytes(strSeed.Substring(0,8));
			strSeed = "IVPLHDR0";
			desIV = Encoding.ASCII.GetBytes(strSeed.Substring(0,8));
		}

		public string Encriptar(string strInfo)
		{
			MemoryStream msExport = null;
			CryptoStream crsExport = null;
			try
			{
				byte[] bytVal = Encoding.UTF8.GetBytes(strInfo);
			
				msExport = new MemoryStream();
				DES des = new DESCryptoServiceProvider();
				ICryptoTransform desencrypt = des.CreateEncryptor(desKey, desIV);
				crsExport = new CryptoStream(msExport, desencrypt, CryptoStreamMode.Write);

				crsExport.Write(bytVal,0,bytVal.Length);			
				crsExport.FlushFinalBlock();

				byte[] bytExport = msExport.GetBuffer();

				strInfo = Convert.ToBase64String(bytExport,0,(int)msExport.Length);

				return strInfo;
			}
			catch(Exception exc)
			{
				throw new Exception("Error: Al realizar encripción de Archivos... \n" + exc.Message);
			}
			finally{
				if(msExport!=null)
					msExport.Close();
				if(crsExport!=null)
					crsExport.Close();
			}
		}

		public string DesEncriptar(string strInfo)
		{
			MemoryStream msExport = null;
			CryptoStream crsExport = null;
			try
			{
				byte[] bytVal = Convert.FromBase64String(strInfo);
			
				msExport = new MemoryStream(bytVal,0,bytVal.Length);
				DES des = new DESCryptoServiceProvider();
				ICryptoTransform desencrypt = des.CreateDecryptor(desKey, desIV);
				crsExport = new CryptoStream(msExport, desencrypt, CryptoStreamMode.Read);


				StreamReader srdExport = new StreamReader(crsExport);

				return srdExport.ReadToEnd();
			}
			catch (Exception nex)
			{
				throw nex;
			}
			finally 
			{
				if (msExport!=null)
					msExport.Close();
				if (crsExport!=null)
					crsExport.Close();
			}


		}

		public void Encriptar(string inName, string outName ) 
		{
			FileStream fin = null;
			FileStream fout = null;
			CryptoStream encStream = null;

			try 
			{ 

				// Create a new stream to read from an existing  file.
				fin = new 
					FileStream(inName, FileMode.Open, FileAccess.Read);

				// Create a new stream to write to the file  
				fout = new FileStream( outName, 
					FileMode.OpenOrCreate, FileAccess.Write); 		    
				fout.SetLength(0);

				//Declare a byte array to hold our bytes 
				byte[] bin; 
				bin = new byte[100];  

				//Record the bytes read by the
				//FileStream.Read method.
				long rdlen = 0;        

				//Record the number of bytes read
				//in each iteration of our while loop.
				int len;                   

				//Get the total length of the file that we want to read. 
				long totlen = fin.Length; 

				//CreateEncryptor is a method of the symmetric DES 
				// class.  The first parameter being the byte array that contains 
				//the key and the second being an initialization vector. 

				ICryptoTransform desencrypt = 
					new DESCryptoServiceProvider().CreateEncryptor(desKey, desIV);

				encStream = 
					new CryptoStream(fout, desencrypt, 
					CryptoStreamMode.Write);
   
				while ( rdlen < totlen ) {
					//Read file with the specified buffer size						                       

					len = fin.Read(bin, 0, 100);

					//Write the specified number of bytes from the current file 

					encStream.Write(bin, 0, len);

					rdlen = rdlen + len;

				}  
				} 
				catch ( Exception ex ) 
				{   
					throw ex;
				}
				finally
				{
					if ( encStream != null )
						encStream.Close();                                
					if ( fin != null ) 
						fin.Close(); 
					if ( fout != null ) 
						fout.Close();  
				}

		}

		public void DesEncriptar(string inName, string outName) 
		{
			FileStream fin = null;
			FileStream fout = null;
			CryptoStream encStream = null;
			try 
			{ 
				//Create a new stream to read from an existing file. 
				fin=new FileStream(inName, FileMode.Open, FileAccess.Read);

				if (System.IO.File.Exists(outName) == true)
				{
					System.IO.File.Delete(outName);
				}

				//Create a new stream to write to the file  
				fout=new FileStream( outName, 
					FileMode.Create, FileAccess.Write); 		    
				fout.SetLength(0);

				//Declare a byte array to hold our bytes 
				byte[] bin ;

				bin = new byte[100]; //This is our buffer size                
   
				//Record the bytes read by the
				//FileStream.Read method.
				long rdlen = 0;       

				//Record the number of bytes read
				//in each iteration of our while loop.
				int len;                  

				//Get the total length of the file that we want to read. 
				long totlen = fin.Length; 



				//CreateDecryptor is a method of the symmetric DES 
				// class.  The first parameter being the byte array that contains 
				//the key and the second being an initialization vector. 

				ICryptoTransform desdecrypt = 
					new DESCryptoServiceProvider().CreateDecryptor(desKey, desIV);

				encStream = 
					new CryptoStream(fout, desdecrypt, 
					CryptoStreamMode.Write);

				while ( rdlen < totlen ){ 

					//Read file with the specified buffer size						                       
					len = fin.Read(bin, 0, 100);                       

					//Write the specified number of bytes from the current file 

					encStream.Write(bin, 0, len);

					//Increment the total bytes we read.
					rdlen = rdlen + len; 

				}
			}        
			catch ( Exception ex ) 
			{   
				throw ex;
			} 
			finally
			{
				if ( encStream != null ) 
				{
					encStream.FlushFinalBlock();
					encStream.Close();
				}
				if ( fin != null ) 
					fin.Close(); 
				if ( fout != null ) 
					fout.Close();
			}
		}
		}
}
