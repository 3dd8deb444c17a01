[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Melradex.Software.Cad.ComponentManager.Tests
{
	using System;
	using System.IO;

	/// <summary>
	/// A library folder of its own for one test, with the files the tests put in it.
	/// </summary>
	public sealed class TestLibrary : IDisposable
	{
		public TestLibrary()
		{
			Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cm-test-" + Guid.NewGuid()));
		}

		public DirectoryInfo Folder { get; private set; }

		public string PathOf(string name)
		{
			return Path.Combine(Folder.FullName, name);
		}

		public FileInfo Write(string name, string text)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(PathOf(name)));
			File.WriteAllText(PathOf(name), text);
			return new FileInfo(PathOf(name));
		}

		/// <summary>
		/// Writes a definition of format 1.1 with one length parameter "L" of 2 mm or 0.08 in.
		/// </summary>
		public string WriteDefinition(string name, string title, string extension = "")
		{
			return Write(name + ".xml",
				"<ComponentTemplate Version=\"1.1\"><Title><Text Culture=\"en-US\">" + title + "</Text></Title>" +
				"<Description /><Icon>icon.png</Icon><DetailPicture>detail.png</DetailPicture>" +
				"<TemplateFile GUID=\"g-" + name + "\">" + name + ".ipt</TemplateFile><SubTemplateFiles />" +
				"<Parameters><Parameter Id=\"L\" Symbol=\"L\"><Title><Text Culture=\"en-US\">Length</Text></Title>" +
				"<SiValue Value=\"2\" Unit=\"mm\" Min=\"\" Max=\"\" /><ImperialValue Value=\"0.08\" Unit=\"in\" Min=\"\" Max=\"\" />" +
				"</Parameter></Parameters>" + extension + "</ComponentTemplate>").FullName;
		}

		public void Dispose()
		{
			Folder.Delete(true);
		}
	}
}
