/*
 * Packs a list of files into one zip archive at maximum compression, and unpacks a zip archive
 * into a folder. Comprimir reads each source whole into memory and stores it under its bare file
 * name, so every entry sits at the archive root. Descomprimir reads the entries in order and
 * resolves each target path through RutaDestino before writing it. Both methods wrap any failure
 * in a new Exception, so callers only ever catch that type.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace PelvoVex.Librerias
{
	/// <summary>
	/// Summary description for CComprimir.
	/// </summary>
	public class CComprimir
	{
		public CComprimir()
		{
		}

		public void Comprimir(string[] strFilenames,string strOutputFile)
		{	
			try
			{							
				ZipOutputStream zip = new ZipOutputStream(File.Create(strOutputFile)); 				
				zip.SetLevel(9); // compression level

				foreach (string item in strFilenames)
				{					
					// Only the file name is stored so that files reside in root of zip file.
					FileStream fil = File.Open(item,FileMode.Open,FileAccess.Read,FileShare.Read);
					byte[] buffer = new byte[fil.Length];
					fil.Read(buffer,0,buffer.Length);
					ZipEntry entry = new ZipEntry(Path.GetFileName(item));
					zip.PutNextEntry(entry);

					zip.Write(buffer,0,buffer.Length);
					fil.Close();
				}

				// Finish writes the zip central directory after the last entry, and the archive
				// cannot be read without it.
				zip.Finish();
				zip.Close();
				
			}
			catch(Exception exc)
			{
				// Only the inner message is kept, so the inner exception's type and stack trace
				// are not passed on.
				throw new Exception("Error: Al realizar compresión de Archivos... \n" + exc.Message);
			}
		}

		public void Descomprimir(string strFilename, string strOutputPath)
		{			
			try
			{				
				ZipInputStream zip = new ZipInputStream(File.OpenRead(strFilename));				

				ZipEntry theEntry;
				while ((theEntry = zip.GetNextEntry()) != null)
				{
					int size = 2048;
					byte[] data = new byte[2048];

					string strDestino = RutaDestino(strOutputPath, theEntry.Name);
					// The folder is created before the IsDirectory test. A directory entry's name
					// ends in a separator, so GetDirectoryName returns that folder itself, which
					// is created and then skipped.
					Directory.CreateDirectory(Path.GetDirectoryName(strDestino));
					if (theEntry.IsDirectory)
					{
						continue;
					}

					// An existing file at the target path is replaced rather than appended to.
					if(File.Exists(strDestino))
					{
						File.Delete(strDestino);
					}
					
					FileStream fil = File.Create(strDestino);
					while (true)
					{
						// Read returns 0 at the end of the current entry, and that ends the copy
						// loop.
						size = zip.Read(data, 0, data.Length);
						if (size > 0) 
						{
							fil.Write(data,0,size);
						}
						else 
						{
							break;
						}
					}
					fil.Close();
				}

				zip.Close();				
			}
			catch (Exception ex)
			{
				// Unlike Comprimir, this keeps the original exception as the inner exception.
				throw new Exception("Error al descomprimir",ex);
			}			
		}

		private static string RutaDestino(string strOutputPath, string strEntryName)
		{
			// A null or empty output path falls back to the current directory.
			string strBase = Path.GetFullPath(string.IsNullOrEmpty(strOutputPath) ? "." : strOutputPath);
			// The trailing separator makes the prefix test match a whole folder name. With base
			// "C:\out\", the path "C:\out2\a.txt" fails the test, although it would pass against a
			// bare "C:\out".
			if (!strBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
				strBase += Path.DirectorySeparatorChar;
			string strDestino = Path.GetFullPath(Path.Combine(strBase, strEntryName));
			// Entry names that resolve outside the output folder, such as "..\x.txt", raise an
			// IOException, which the catch in Descomprimir then wraps. The comparison ignores
			// case.
			if (!strDestino.StartsWith(strBase, StringComparison.OrdinalIgnoreCase))
				throw new IOException(string.Format("La entrada {0} queda fuera de la carpeta de destino", strEntryName));
			return strDestino;
		}
	}
}
