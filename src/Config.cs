/*
 * Finds, loads and saves the library path and user language as XML in a CONFIG folder next to the
 * assembly's folder. Load fails when the stored library path does not exist, and LibraryPath
 * repeats that check on every read.
 */
namespace Melradex.Software.Cad.ComponentManager
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Reflection;
	using System.Xml.Serialization;

	using Melradex.Software.Shared.Tools.Configuration;
	using Melradex.Software.Shared.Tools.Localisation.Properties;

	/// <summary>
	/// </summary>
	public class Config : MelradexConfig<Config>
	{
		private static readonly string FileName;

		/// <summary>
		/// </summary>
		public string libraryPath;

		/// <summary>
		/// </summary>
		public string language;

		/// <summary>
		/// </summary>
		static Config()
		{
			Assembly executingAssembly = typeof(Config).Assembly;
			string dllPath = Path.GetDirectoryName(executingAssembly.Location);
			string parentDir = Path.GetDirectoryName(dllPath);

			if (string.IsNullOrEmpty(parentDir))
			{
				parentDir = dllPath;
			}

			// For example, an assembly in C:\App\bin gives C:\App\CONFIG; an assembly at a drive
			// root has no parent folder, so CONFIG goes under the assembly folder itself.
			string configDir = Path.Combine(parentDir, "CONFIG");

			FileName = Path.Combine(configDir, "MelradexCompMgrConfig.xml");
		}

		/// <summary>
		/// </summary>
		public DirectoryInfo LibraryPath
		{
			get
			{
				if (Directory.Exists(libraryPath))
				{
					return new DirectoryInfo(libraryPath);
				}

				throw new ApplicationException(
					string.Format(Resources.Message_100, FileName));
			}
		}

		/// <summary>
		/// </summary>
		public CultureInfo UserCulture
		{
			get
			{
				if (!string.IsNullOrEmpty(language))
				{
					// The value ger maps to de-DE. Other values must name a specific culture:
					// fr-FR works, while the neutral fr or an unknown name falls back to en-US.
					if (language.Equals("ger", StringComparison.OrdinalIgnoreCase))
					{
						return new CultureInfo("de-DE");
					}

					try
					{
						CultureInfo culture = new CultureInfo(language);

						if (!culture.IsNeutralCulture)
						{
							return culture;
						}
					}
					catch
					{
					}
				}

				return new CultureInfo("en-US");
			}
		}

		/// <summary>
		/// </summary>
		public override Config Default
		{
			get
			{
				libraryPath = "";

				Config config = new Config();
				config.libraryPath = libraryPath;

				return config;
			}
		}

		/// <summary>
		/// </summary>
		public void Save()
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(FileName));

				XmlSerializer serializer = new XmlSerializer(typeof(Config));
				// FileMode.Create overwrites an existing file; any failure is rethrown as an
				// ApplicationException that carries the full path and the original error.
				using (FileStream file = new FileStream(FileName, FileMode.Create))
				{
					serializer.Serialize(file, this);
				}
			}
			catch (Exception ex)
			{
				throw new ApplicationException(
					string.Format(
						Resources.Message_115,
						Resources.Message_ComponentManager,
						Path.GetFullPath(FileName)),
					ex);
			}
		}

		/// <summary>
		/// </summary>
		/// <returns></returns>
		public new static Config Load()
		{
			// Hides the base Load and adds the check that the library path exists.
			Config config = MelradexConfig<Config>.Load(FileName);

			if (!Directory.Exists(config.libraryPath))
			{
				throw new ApplicationException(
					string.Format(Resources.Message_101, FileName));
			}

			return config;
		}
	}
}
