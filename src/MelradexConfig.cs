namespace Melradex.Software.Shared.Tools.Configuration
{
	using System.IO;
	using System.Xml.Serialization;

	/// <summary>
	/// A configuration kept as an XML file that <see cref="XmlSerializer" /> reads and writes.
	/// </summary>
	/// <typeparam name="T">The configuration class.</typeparam>
	public abstract class MelradexConfig<T>
		where T : MelradexConfig<T>, new()
	{
		/// <summary>
		/// The configuration used where no file has been saved yet.
		/// </summary>
		public abstract T Default { get; }

		/// <summary>
		/// Reads the configuration from the file, or gives the default where the file does not exist.
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static T Load(string fileName)
		{
			if (!File.Exists(fileName))
			{
				return new T().Default;
			}

			using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				return (T)new XmlSerializer(typeof(T)).Deserialize(file);
			}
		}
	}
}
