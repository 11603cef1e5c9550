using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Obretor.Net.Tools.SDK.Core
{
	/// <summary>
	/// Classe che fornisce delle utilità per la gestione dei processi
	/// </summary>
	public static class  ProcessesUtils
	{
		/// <summary>
		/// Prova ad arrestare i processi selezionati
		/// </summary>
		/// <param name="PIDs">Esprime la lista dei PIS da arrestare</param>
		/// <returns>Esprime la lista dei PIDs andati a buon fine</returns>
		public static int[] TryToKillProcesses(int[] PIDs)
		{
			List<int> killedPIDs = new List<int>();

			// A null array throws here, before the try block.
			foreach (int PID in PIDs)
			{
				try
				{
					// A PID with no running process throws ArgumentException, which is swallowed,
					// so that PID is simply left out of the result.
					using (Process Proc = Process.GetProcessById(PID))
					if (Proc != null)
					{
						Proc.Kill();
						// A PID is added only after Kill returns. Kill does not wait for the
						// process to exit.
						killedPIDs.Add(PID);
					}
				}
				catch { }
			}

			return killedPIDs.ToArray();
		}
	}
}
