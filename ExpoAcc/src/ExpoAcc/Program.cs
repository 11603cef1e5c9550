/*
 * Entry point: registers an assembly-resolve hook, initializes MyApp and runs a hidden main form
 * on an STA thread. On the way out it reports any exception and releases MyApp resources. Dispose
 * runs in the finally block, whether Start returned normally, stopped after an initialization
 * failure, or threw.
 */
using ADODB;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Obretor.Net.Tools.SDK.Core;
using System.Reflection;

namespace ExpoAcc
{
	public class Program
	{
		[STAThread]
		public static void Main()
		{
			// Registered before anything else so that assemblies the runtime cannot load normally
			// during Start can be supplied by EmbeddedAssembly.GetAssembly.
			AppDomain.CurrentDomain.AssemblyResolve += new System.ResolveEventHandler(CurrentDomain_AssemblyResolve);

			try
			{
				Start();
			}

			catch (Exception ex)
			{
				ErrorManagement(ex);
			}
			finally
			{
				Dispose();
			}
		}

		public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			Assembly ret;
			try
			{
				ret = EmbeddedAssembly.GetAssembly(args.Name);
			}
			catch (Exception ex)
			{
				// On a lookup failure the error is shown and null is returned, so the runtime's
				// own load failure then surfaces.
				MessageBox.Show("Assembly resolution failed: " + args.Name + "\r\n\r\n" + ex.ToString());
				ret = null;
			}
			return ret;
		}

		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public static void Start()
		{
			MyApp.Initialize();
			if (!MyApp.Initialized)
			{
				MessageBox.Show("Errore imprevisto durante l'inizializzazione del programma. Consultare i file di log per maggiori informazioni", My.MyProject.Application.Info.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				MyApp.Logs.AppendInfo(string.Format("{0} avviato con la seguente linea di comando: {1}", MyApp.FullAppTitle, Environment.CommandLine));
				Application.EnableVisualStyles();
				// Blocks until the hidden form's message loop ends.
				Application.Run(new MainHiddenForm());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public static void ErrorManagement(Exception ex)
		{
			// Logs only after a successful initialization; the message box is shown either way.
			if (MyApp.Initialized)
				MyApp.Logs.AppendError(ex);
			MessageBox.Show("Si è verificato un errore imprevisto e l'applicazione verrà terminata.\r\n" + ex.Message, My.MyProject.Application.Info.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static void Dispose()
		{
			if (MyApp.Initialized)
				MyApp.Logs.AppendInfo("Applicazione terminata");
			MyApp.Dispose();
		}
	}
}
