using System;
using System.Collections.Generic;
using System.IO;

namespace Obretor.Net.Tools.SDK.Core
{
	/// <summary>
	/// Classe che fornisce delle utilità per la gestione dei file system
	/// </summary>
	public static class DirectoriesUtils
	{
		/// <summary>
		/// Copia ricorsionmenete una directory all'interno del path specificato 
		/// </summary>
		/// <param name="DirectoryPath"></param>
		/// <param name="DestinationPath"></param>
		/// <param name="Overwrite"></param>
		/// <param name="Recoursive"></param>
        public static void CopyAsSubDirectory(string DirectoryPath, string DestinationPath, bool Overwrite, bool Recoursive)
        {
			// Path.GetFileName of "C:\\a\\b" gives "b", so the copy lands in DestinationPath\\b. A
			// trailing separator on the source is dropped first, so "C:\\a\\b\\" gives "b" too.
			string CopyDirectoryPath = PathsUtils.CombineWinPath(DestinationPath, Path.GetFileName(DirectoryPath.TrimEnd('\\', '/')));
			Copy(DirectoryPath, CopyDirectoryPath, Overwrite, Recoursive);
        }

		/// <summary>
		/// Copia ricorsionmenete una directory all'interno del path specificato 
		/// </summary>
		/// <param name="DirectoryPath"></param>
		/// <param name="DestinationPath"></param>
		/// <param name="Overwrite"></param>
		/// <param name="Recoursive"></param>
		public static void Copy(string DirectoryPath, string DestinationPath, bool Overwrite, bool Recoursive)
		{
			DirectoryInfo dir = new DirectoryInfo(DirectoryPath);
			DirectoryInfo destinationDir = new DirectoryInfo(DestinationPath);

			// check if the source directory exists
			if (!dir.Exists)
			{
				throw new DirectoryNotFoundException("Source directory does not exist or could not be found: "
					+ DirectoryPath);
			}

			// get all recoursive directories inside the directory, before the destination is made,
			// so a destination inside the source is not copied into itself
			DirectoryInfo[] subDirs = dir.GetDirectories();

			// Check if the path exists
			if (!destinationDir.Exists)
			{
				// Create also builds any missing parent folders.
				destinationDir.Create();
			}

			destinationDir.Refresh();

			// get all the files inside the directory
			FileInfo[] Files = dir.GetFiles();

			// copy each file into a new directory
			foreach (FileInfo file in Files)
			{
				// With Overwrite false, an existing target file throws IOException and stops the
				// copy partway through.
				file.CopyTo(PathsUtils.CombineWinPath(destinationDir.FullName, file.Name), Overwrite);
			}

			if (Recoursive)
			{
				// copy each directory into a new directory
				foreach (DirectoryInfo subdir in subDirs)
				{
					// Each subfolder maps to the same name under the destination.
					Copy(subdir.FullName, PathsUtils.CombineWinPath(DestinationPath, subdir.Name), Overwrite, Recoursive);
				}
			}
		}

		/// <summary>
		/// Check the directoy name for chars validity following the operative system rules 
		/// </summary>
		/// <param name="DirectoryName"></param>
		/// <returns></returns>
		public static bool CheckNameValidity(string DirectoryName)
		{
			// IsEmpty is checked first so a null name returns false instead of throwing below.
			if (DirectoryName.IsEmpty())
			{
				return false;
			}

			// A folder name follows the file name rules, so separators, ':' or '*' are refused.
			char[] invalidChars = Path.GetInvalidFileNameChars();
			foreach (char c in DirectoryName.ToCharArray())
			{
				foreach (char i in invalidChars)
				{
					if (c == i)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Prova a creare la directory del file specificato se essa non esiste già
		/// </summary>
		/// <param name="filePath">Esprime il percorso relativo o assoluto del file, in formato semplice o URI, per il quale si vuole tentare di creare la directory di appartenenza </param>
		/// <returns></returns>
		public static bool TryToCreateFromFileName(string filePath)
		{
			if (filePath.IsEmpty())
			{
				return false;
			}

			// A relative path resolves against the current directory. A root path has a null
			// DirectoryName, and TryToCreate then returns false.
			FileInfo fileInfos = new FileInfo(filePath);
			return TryToCreate(fileInfos.DirectoryName);
		}

		/// <summary>
		/// Prova a creare la directory specificata se essa non esiste già
		/// </summary>
		/// <param name="directoryPath"></param>
		/// <returns></returns>
		public static bool TryToCreate(string directoryPath)
		{
			try
			{
				if (directoryPath.IsEmpty())
				{
					return false;
				}

				DirectoryInfo dirInfos = new DirectoryInfo(directoryPath);
				if (!dirInfos.Exists)
				{
					dirInfos.Create();
				}

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Prova a cancellare la directory specificata
		/// </summary>
		/// <param name="directoryPath"></param>
		/// <returns></returns>
		public static bool TryToDelete(string directoryPath)
		{
			if (directoryPath.IsEmpty())
			{
				// An empty path or a missing folder counts as already deleted and returns true.
				return true;
			}

			if (!Directory.Exists(directoryPath))
			{
				return true;
			}

			try
			{
				// The delete is recursive. A locked or read-only file makes it throw, which
				// returns false, and part of the tree may already be gone.
				Directory.Delete(directoryPath, true);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Restituisce il path di una directory partendo da un base path ed un prefisso che non esiste 
		/// </summary>
		/// <param name="basePath"></param>
		/// <param name="prefix"></param>
		/// <param name="identifierType">Esprime la modalità di selezione del suffisso od identificatoree univoco dell'elemento di cui verificare l'esistenza</param>
		/// <returns></returns>
		public static string GetNotExistentDirectoryName(string basePath, string prefix, NotExistentDirectoryNameIdentifiers identifierType)
		{
			return GetNotExistentDirectoryName(basePath, prefix, string.Empty, identifierType);
		}

		/// <summary>
		/// Restituisce il path di una directory partendo da un base path ed un prefisso che non esiste 
		/// </summary>
		/// <param name="basePath"></param>
		/// <param name="prefix"></param>
		/// <param name="suffix"></param>
		/// <param name="identifierType">Esprime la modalità di selezione del suffisso od identificatoree univoco dell'elemento di cui verificare l'esistenza</param>
		/// <returns></returns>
		public static string GetNotExistentDirectoryName(string basePath, string prefix, string suffix, NotExistentDirectoryNameIdentifiers identifierType)
		{
			if (prefix.IsEmpty())
			{
				prefix = string.Empty;
			}
			if (suffix.IsEmpty())
			{
				suffix = string.Empty;
			}

			// Passing null starts the sequence: a new GUID, or 1, 000001 or 0000001 for the index
			// styles.
			string identifier = GetNotExistentDirectoryNameIdentifier(null, identifierType);
			string directoryName = string.Format("{0}{1}{2}", prefix, identifier, suffix);
			// The check runs until a free name is found. There is no retry limit, and another
			// process can still create the folder before the caller does.
			while (Directory.Exists(PathsUtils.CombineWinPath(basePath, directoryName)))
			{
				identifier = GetNotExistentDirectoryNameIdentifier(identifier, identifierType);
				// The identifier is recomputed from the previous one, so index styles count up:
				// 000001, 000002, and so on.
				directoryName = string.Format("{0}{1}{2}", prefix, identifier, suffix);
			}

			return directoryName;
		}

		/// <summary>
		/// Restituisce l'identificatore successivo da usare per il nome di una directory non esistente
		/// </summary>
		/// <param name="previousValue"></param>
		/// <param name="identifierType">Esprime la modalità di selezione del suffisso od identificatoree univoco dell'elemento di cui verificare l'esistenza</param>
		/// <returns></returns>
		private static string GetNotExistentDirectoryNameIdentifier(string previousValue, NotExistentDirectoryNameIdentifiers identifierType)
		{
			int index = 1;
			string notExistentValue = string.Empty;

			switch(identifierType)
			{
				case NotExistentDirectoryNameIdentifiers.ByGuid:
					{
						notExistentValue = Guid.NewGuid().ToString().ToUpper();
						break;
					}
				case NotExistentDirectoryNameIdentifiers.ByIndex:
					{
						// For ByIndex, a previous value that is not a number restarts the sequence
						// at 1.
						index = 0;
						if (previousValue.IsEmpty() || !int.TryParse(previousValue, out index))
						{
							index = 0;
						}

						notExistentValue = (index + 1).ToString();
						break;
					}
				case NotExistentDirectoryNameIdentifiers.BySixDigitIndex:
					
					index = 0;
					// TrimStart turns "000000" into "", the parse fails and index resets to 0,
					// giving 000001 again.
					if (!previousValue.IsEmpty() && int.TryParse(previousValue.TrimStart('0'), out index))
					{
						// DO NOTHING
					}
					else
					{
						index = 0;
					}

					// The padding is 6 minus the digit count. From 999999 on, the count reaches 7
					// and new string throws ArgumentOutOfRangeException.
					string SixDigitFormat = new string('0', 6 - ((index + 1).ToString()).Length);
					notExistentValue = SixDigitFormat + (index + 1).ToString();
					break;

				case NotExistentDirectoryNameIdentifiers.BySevenDigitIndex:

					index = 0;
					if (!previousValue.IsEmpty() && int.TryParse(previousValue.TrimStart('0'), out index))
					{
						// DO NOTHING
					}
					else
					{
						index = 0;
					}
					
					// Same padding scheme with seven digits. It throws once index+1 exceeds
					// 9999999.
					string SevenDigitFormat = new string('0', 7 - ((index + 1).ToString()).Length);
					notExistentValue = SevenDigitFormat + (index + 1).ToString();
					break;
			}

			// An identifier type outside the enum yields an empty identifier. The caller's loop
			// then keeps asking while prefix+suffix exists.
			return notExistentValue;
		}

		
		/// <summary>
		/// Esprime la modalità di selezione del suffisso od identificatoree univoco dell'elemento di cui verificare l'esistenza
		/// </summary>
		public enum NotExistentDirectoryNameIdentifiers
		{
			ByGuid = 1,

			ByIndex = 2,

			BySixDigitIndex = 9,

			BySevenDigitIndex = 10,
		}
    }
}
