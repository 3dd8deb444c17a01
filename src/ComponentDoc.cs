namespace Melradex.Software.Cad.ComponentManager
{
	using System.IO;

	/// <summary>
	/// </summary>
	public class ComponentDoc
	{
		/// <summary>
		/// </summary>
		public FileInfo File { get; set; }

		/// <summary>
		/// </summary>
		public FileInfo TemplateFile { get; set; }

		/// <summary>
		/// </summary>
		public string Guid { get; set; }

		/// <summary>
		/// </summary>
		/// <param name="template"></param>
		/// <param name="guid"></param>
		public ComponentDoc(FileInfo template, string guid)
		{
			TemplateFile = template;
			// File starts at the template itself until a working directory is set.
			File = template;
			Guid = guid;
		}

		/// <summary>
		/// </summary>
		/// <param name="template"></param>
		/// <param name="guid"></param>
		/// <param name="workingDirectory"></param>
		public ComponentDoc(FileInfo template, string guid, DirectoryInfo workingDirectory)
		{
			TemplateFile = template;
			// Keeps the template's file name but places it in the working directory.
			File = new FileInfo(Path.Combine(workingDirectory.FullName, template.Name));
			Guid = guid;
		}
	}
}
