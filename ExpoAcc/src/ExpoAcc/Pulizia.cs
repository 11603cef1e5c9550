/*
 * Holds the settings for an export run, reads an INI configuration file into IniFileManager, and
 * exposes the kernel32 console calls. IniFileManager is built only through LoadNew, which runs
 * Load once. Load opens the file with inline comments ignored and caches the [indici] strings. It
 * returns false instead of throwing, and Loaded reports whether it succeeded. A boolean option is
 * true only when its text, lowercased and trimmed, equals "si". The [mdb] and [altro] getters
 * query the live IniFile object on each access.
 */
using System;
using System.Data.OleDb;
using System.Data;
using Microsoft.VisualBasic;
using System.Windows.Forms;
using Obretor.Net.Tools.SDK.Core.ExtensionMethods;

using System.Runtime.InteropServices;
using Obretor.Net.Tools.SDK.Core.Configuration;
using Obretor.Net.Tools.SDK.Core.Logging;

namespace ExpoAcc
{
	/// <summary>
	/// Descrizione di ApplicationParameters.
	/// </summary>
	public class ApplicationParametersInfo
	{
			public string InputFilePath;
			public string TipoEsportazione;
			public string TipoCaricamentoDati;
			public string FilePathWhereSave;
			public string NomeDB;
			public bool CommandLineMode;
			public bool EsportazioneNetwork;
			public bool EsportazioneGenerica;

		/// <summary>
		/// InputFilePath is not set here, so it stays null while the other strings start empty.
		/// </summary>
		public ApplicationParametersInfo()
		{
			TipoEsportazione = string.Empty;
			TipoCaricamentoDati = string.Empty;
			FilePathWhereSave = string.Empty;
			NomeDB = string.Empty;
			CommandLineMode = false;
			EsportazioneNetwork = false;
			EsportazioneGenerica = false;
		}
	}

	internal class IniFileManager
	{
		/// <summary>
		/// Shared by Load and every option getter, and replaced on each call to Load.
		/// </summary>
		private IniFile iniEditor;
		private bool _Loaded;

		#region Sezione [MDB]
		private bool _MDB_NoCompressione;
		#endregion

		#region Sezione [Indici]
		private string _Indici_campiAggiuntiESP;
		private string _Indici_campiAggiuntiBIG;
		private string _Indici_campiAggiuntiTOP;
		private string _Indici_campiAggiuntiPRA;
		private string _Indici_campiTOP;
		#endregion

		#region Sezione [Altro]
		private bool _Altro_IgnoraRigheNonValide;
		#endregion

		/// <summary>
		/// Returns the instance even when reading failed, so callers must check Loaded before
		/// trusting the values.
		/// </summary>
		public static IniFileManager LoadNew(string iniFilePath)
		{
			return new IniFileManager(iniFilePath);
		}

		private IniFileManager(string filePath)
		{
			this._Loaded = false;
			this.Load(filePath);
		}

		public bool MDB_NoCompressione
		{
			get
			{
				bool result = false;

				// A missing key gives the empty default and so false; " SI " becomes "si" and
				// gives true; "yes" gives false.
				string _value = this.iniEditor.GetValue("mdb", "nocompressione", string.Empty);

				if (_value.ToLower().Trim().Equals("si"))
					result = true;

				return result;
			}
		}

				public string Indici_CampiAggiuntiESP
				{
						get
						{
								return _Indici_campiAggiuntiESP;
						}
				}

				public string Indici_campiAggiuntiBIG
				{
						get
						{
								return _Indici_campiAggiuntiBIG;
						}
				}

				public string Indici_campiAggiuntiTOP
				{
						get
						{
								return _Indici_campiAggiuntiTOP;
						}
				}

				public string Indici_campiAggiuntiPRA
				{
						get
						{
								return _Indici_campiAggiuntiPRA;
						}
				}

				public string Indici_campiTOP
				{
						get
						{
								return _Indici_campiTOP;
						}
				}

				public bool Loaded
		{
			get
			{
				return this._Loaded;
			}
		}

		#region Sezione [Altro]
		public bool Altro_IgnoraRigheACCNonValide
		{
			get
			{
				bool result = false;
				// Uses the same "si" rule as MDB_NoCompressione, read from the [altro] section.
				string _value = this.iniEditor.GetValue("altro", "ignoraRigheACCNonValide", string.Empty);

				if (_value.ToLower().Trim().Equals("si"))
					result = true;

				return result;
			}
		}

		public bool Altro_lanciaStatisticheConART
		{
			get
			{
				bool result = false;
				string _value = this.iniEditor.GetValue("altro", "lanciaStatisticheConART", string.Empty);

				if (_value.ToLower().Trim().Equals("si"))
					result = true;

				return result;
			}
		}

		#endregion

		/// <summary>
		/// Also callable on an existing instance to reread a file. _Loaded is cleared first, so any
		/// exception leaves Loaded false and the method returns false.
		/// </summary>
		public bool Load(string filePath)
		{
			bool result;

			try
			{
				this._Loaded = false;

				IniFile.IniFileInitializationSettings _settings = new IniFile.IniFileInitializationSettings();
				_settings.IgnoreInlineComments = true;

				this.iniEditor = new IniFile(filePath, _settings);

				// This cached flag is filled here, but the MDB_NoCompressione property rereads the
				// file instead of returning it.
				string _value = this.iniEditor.GetValue("mdb", "nocompressione", string.Empty);
				this._MDB_NoCompressione = (_value.ToLower().Trim().Equals("si"));

				// Keys that are absent come back as empty strings, not null.
				this._Indici_campiAggiuntiESP = this.iniEditor.GetValue("indici", "campiAggiuntiESP", string.Empty);
				this._Indici_campiAggiuntiBIG = this.iniEditor.GetValue("indici", "campiAggiuntiBIG", string.Empty);
				this._Indici_campiAggiuntiTOP = this.iniEditor.GetValue("indici", "campiAggiuntiTOP", string.Empty);
				this._Indici_campiAggiuntiPRA = this.iniEditor.GetValue("indici", "campiAggiuntiPRA", string.Empty);
				this._Indici_campiTOP = this.iniEditor.GetValue("indici", "campiTOP", string.Empty);

				this._Loaded = true;

				result = true;
			}
			catch (Exception ex)
			{
				result = false;
			}

			return result;
		}
	}

	/// <summary>
	/// The private constructor, together with abstract, means it can never be instantiated; its
	/// members are used only statically.
	/// </summary>
	public abstract class WinApiUtils
	{
		/// <summary>
		/// Gives the process a console window; the Win32 call returns true on success.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "AllocConsole")]
		public static extern bool AllocConsole();

		[DllImport("kernel32.dll", EntryPoint = "FreeConsole")]
		public static extern bool FreeConsole();

		private WinApiUtils() { }
	}
}
