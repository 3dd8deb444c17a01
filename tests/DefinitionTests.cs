/*
 * Checks that a ComponentDefinition saves to an XML file in its template directory and loads back
 * with every culture, parameter, GUID and picture. It also checks reading of the two older formats
 * and the sheet-metal extension, and that unusable files load as null. Removing a definition must
 * delete only its XML, and base units must switch every parameter between its SI and imperial
 * values.
 */
namespace Melradex.Software.Cad.ComponentManager.Tests
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Threading;

	using Xunit;

	/// <summary>
	/// Saving, loading and removing definitions, and their base units.
	/// </summary>
	public class DefinitionTests
	{
		private static readonly CultureInfo English = new CultureInfo("en-US");
		private static readonly CultureInfo German = new CultureInfo("de-DE");

		public DefinitionTests()
		{
			Thread.CurrentThread.CurrentCulture = English;
			LocalizableString.ActiveCulture = English;
		}

		/// <summary>
		/// Builds an unsaved definition with two parameters and two templates, the root template
		/// and sub.ipt. The length is 1000 mm with limits 10 to 2000, or 40 in, and has a German
		/// title; the angle is 90 degrees. It has English and German display names and pictures
		/// written into the pictures folder, so saving must copy them into the library.
		/// </summary>
		private static ComponentDefinition NewDefinition(TestLibrary pictures, DirectoryInfo library, string template)
		{
			ComponentParameter length = new ComponentParameter(
				"L", "Length", "L",
				new PhysicalValue(1000, new PhysicalUnit("mm"), 10, 2000),
				new PhysicalValue(40, new PhysicalUnit("in")));
			length.LocalizableTitle.AddString("L\u00E4nge", German);
			ComponentParameter angle = new ComponentParameter(
				"A", "Angle", "a",
				new PhysicalValue(90, new PhysicalUnit("\u00B0")), new PhysicalValue(90, new PhysicalUnit("\u00B0")));

			ComponentDefinition definition = new ComponentDefinition(
				new List<FileInfo> { new FileInfo(template), new FileInfo("sub.ipt") },
				new List<ComponentParameter> { length, angle });
			definition.DisplayName = "Bracket " + template;
			definition.LocalizableDisplayName.AddString("Winkel " + template, German);
			definition.TemplateDirectory = library;
			definition.IconUri = new Uri(pictures.Write("icon.png", "icon").FullName);
			definition.DetailPictureUri = new Uri(pictures.Write("detail.png", "detail").FullName);
			return definition;
		}

		[Fact]
		public void SavedDefinitionsLoadBackEachFromItsOwnFile()
		{
			using (TestLibrary pictures = new TestLibrary())
			using (TestLibrary library = new TestLibrary())
			{
				ComponentDefinition bracket = NewDefinition(pictures, library.Folder, "bracket.ipt");
				bracket.SaveDefinition();
				ComponentDefinition plate = NewDefinition(pictures, library.Folder, "plate.ipt");
				// The plate's pictures already point into the library, where the bracket's save
				// copied them; detail.png still holds the text "detail" afterwards.
				plate.IconUri = new Uri(library.PathOf("icon.png"));
				plate.DetailPictureUri = new Uri(library.PathOf("detail.png"));
				plate.SaveDefinition();

				Assert.Equal("detail", File.ReadAllText(library.PathOf("detail.png")));
				Assert.True(File.Exists(library.PathOf("icon.png")));

				// The XML is named after the root template, bracket.ipt giving bracket.xml, and
				// loaded file paths resolve against the library folder.
				ComponentDefinition loaded = ComponentDefinition.LoadDefinition(library.PathOf("bracket.xml"));
				Assert.Equal("Bracket bracket.ipt", loaded.DisplayName);
				Assert.Equal(bracket.Guid, loaded.Guid);
				Assert.Equal(library.PathOf("bracket.ipt"), loaded.TemplateFile.FullName);
				Assert.Equal(library.PathOf("sub.ipt"), loaded.Components[1].TemplateFile.FullName);
				Assert.Equal(bracket.Components[1].Guid, loaded.Components[1].Guid);
				Assert.Equal(library.PathOf("icon.png"), loaded.IconUri.LocalPath);
				Assert.False(loaded.IsSheetMetalComponent);

				ComponentParameter length = loaded.Parameters[0];
				// Name joins title and symbol as "Title (Symbol)"; an unset imperial minimum reads
				// back as NaN.
				Assert.Equal("Length (L)", length.Name);
				Assert.Equal(2000, length.SiValue.MaxValue);
				Assert.True(double.IsNaN(length.ImperialValue.MinValue));
				Assert.Equal("40 in", length.ImperialValue.ToString());

				// Texts are looked up under the active culture at each read, so switching to
				// German changes the texts of definitions already loaded.
				LocalizableString.ActiveCulture = German;
				Assert.Equal("Winkel bracket.ipt", loaded.DisplayName);
				Assert.Equal("L\u00E4nge", length.Title);
				Assert.Equal("Winkel plate.ipt", ComponentDefinition.LoadDefinition(library.PathOf("plate.xml")).DisplayName);
			}
		}

		[Fact]
		public void SavingIntoAMissingFolderFails()
		{
			using (TestLibrary pictures = new TestLibrary())
			{
				// The template directory does not exist, so writing fails with an
				// ApplicationException that carries the underlying error as InnerException.
				ComponentDefinition definition = NewDefinition(
					pictures, new DirectoryInfo(pictures.PathOf("missing")), "bracket.ipt");
				ApplicationException e = Assert.Throws<ApplicationException>(() => definition.SaveDefinition());
				Assert.NotNull(e.InnerException);
			}
		}

		[Fact]
		public void SavingWithAMissingPictureFailsAfterTheXml()
		{
			using (TestLibrary library = new TestLibrary())
			{
				ComponentDefinition definition = NewDefinition(library, library.Folder, "bracket.ipt");
				// The icon path does not exist; the XML is already written when copying the
				// picture fails, so the file remains after the exception.
				definition.IconUri = new Uri(library.PathOf("none/icon.png"));
				Assert.Throws<ApplicationException>(() => definition.SaveDefinition());
				Assert.True(File.Exists(library.PathOf("bracket.xml")));
			}
		}

		[Fact]
		public void OlderFormatsAndTheSheetMetalExtensionLoad()
		{
			using (TestLibrary library = new TestLibrary())
			{
				// The oldest format has no version, and its single GUID goes to the listed
				// component a.ipt; its parameter has only an SI value, with Min 1 and an empty
				// Max.
				library.Write("old.xml",
					"<XML_data><GUID>g-old</GUID><TemplateFile>old.ipt</TemplateFile><Name>Old</Name>" +
					"<Description>Oldest format</Description><Picture-Or-Avi>old.png</Picture-Or-Avi>" +
					"<Picture-Detail>old.bmp</Picture-Detail><Components><Component File=\"a.ipt\" /></Components>" +
					"<Parameters><Parameter Id=\"L\" Title=\"Length\" Symbol=\"L\">" +
					"<SiValue Value=\"12.5\" Unit=\"mm\" Min=\"1\" Max=\"\" /></Parameter></Parameters></XML_data>");
				// Format 1.0 keeps plain Name and Title text. With only an imperial value the
				// parameter starts in imperial mode, and an empty symbol leaves the name as the
				// bare title.
				library.Write("one.xml",
					"<ComponentTemplate Version=\"1.0\"><Name>One</Name><Description /><Icon>one.png</Icon>" +
					"<DetailPicture>one.bmp</DetailPicture><TemplateFile GUID=\"g-one\">one.ipt</TemplateFile>" +
					"<SubTemplateFiles><TemplateFile GUID=\"g-b\">b.ipt</TemplateFile></SubTemplateFiles>" +
					"<Parameters><Parameter Id=\"W\" Title=\"Width\" Symbol=\"\">" +
					"<ImperialValue Value=\"2\" Unit=\"ft\" Min=\"\" Max=\"\" /></Parameter></Parameters></ComponentTemplate>");
				string sheet = library.WriteDefinition("sheet", "Sheet", "<MelradexSheetMetal ThicknessParameter=\"L\" />");

				ComponentDefinition old = ComponentDefinition.LoadDefinition(library.PathOf("old.xml"));
				Assert.Equal("", old.Version);
				Assert.Equal("Old", old.DisplayName);
				Assert.Equal("Oldest format", old.Description);
				Assert.Equal("g-old", old.Components[1].Guid);
				Assert.Equal(library.PathOf("a.ipt"), old.Components[1].TemplateFile.FullName);
				Assert.Equal(12.5, old.Parameters[0].Value.Number);
				Assert.Equal(1, old.Parameters[0].Value.MinValue);
				Assert.Null(old.Parameters[0].ImperialValue);

				ComponentDefinition one = ComponentDefinition.LoadDefinition(library.PathOf("one.xml"));
				Assert.Equal("One", one.DisplayName);
				Assert.Equal("g-b", one.Components[1].Guid);
				Assert.False(one.Parameters[0].SiMode);
				Assert.Equal("Width", one.Parameters[0].Name);

				// The extension names parameter L as thickness, so the thickness parameter is the
				// same object as the first parameter; saving and reloading keeps the extension.
				ComponentDefinition sheetMetal = ComponentDefinition.LoadDefinition(sheet);
				Assert.True(sheetMetal.IsSheetMetalComponent);
				Assert.Same(sheetMetal.Parameters[0], sheetMetal.SheetMetalThicknessParameter);

				sheetMetal.SaveDefinition();
				Assert.True(ComponentDefinition.LoadDefinition(sheet).IsSheetMetalComponent);
			}
		}

		[Fact]
		public void FilesThatAreNotDefinitionsLoadAsNull()
		{
			using (TestLibrary library = new TestLibrary())
			{
				// Each variant starts from a valid 1.1 file. A .txt extension, version 2.0, a
				// parameter lacking its ImperialValue and a file cut after 100 characters all load
				// as null, as does a missing file.
				string good = File.ReadAllText(library.WriteDefinition("good", "Good"));
				library.Write("good.txt", good);
				library.Write("newer.xml", good.Replace("Version=\"1.1\"", "Version=\"2.0\""));
				library.Write("noimperial.xml", good.Replace("<ImperialValue", "<Other"));
				library.Write("unknownthickness.xml", good.Replace("</ComponentTemplate>",
					"<MelradexSheetMetal ThicknessParameter=\"T\" /></ComponentTemplate>"));
				library.Write("broken.xml", good.Substring(0, 100));

				Assert.NotNull(ComponentDefinition.LoadDefinition(library.PathOf("good.xml")));
				Assert.Null(ComponentDefinition.LoadDefinition(library.PathOf("good.txt")));
				Assert.Null(ComponentDefinition.LoadDefinition(library.PathOf("newer.xml")));
				Assert.Null(ComponentDefinition.LoadDefinition(library.PathOf("noimperial.xml")));
				Assert.Null(ComponentDefinition.LoadDefinition(library.PathOf("broken.xml")));
				Assert.Null(ComponentDefinition.LoadDefinition(library.PathOf("missing.xml")));
				// A thickness parameter name with no matching parameter still loads, just without
				// the sheet-metal role.
				Assert.False(ComponentDefinition.LoadDefinition(library.PathOf("unknownthickness.xml")).IsSheetMetalComponent);
			}
		}

		[Fact]
		public void RemovingADefinitionDeletesOnlyItsXml()
		{
			using (TestLibrary library = new TestLibrary())
			{
				ComponentDefinition definition = ComponentDefinition.LoadDefinition(library.WriteDefinition("part", "Part"));
				library.Write("part.ipt", "template");
				library.Write("icon.png", "icon");

				// Only the definition's XML is deleted; the template and picture files it names
				// stay.
				definition.RemoveDefinition();

				Assert.False(File.Exists(library.PathOf("part.xml")));
				Assert.True(File.Exists(library.PathOf("part.ipt")));
				Assert.True(File.Exists(library.PathOf("icon.png")));
			}
		}

		[Fact]
		public void BaseUnitsSwitchEveryParameter()
		{
			using (TestLibrary pictures = new TestLibrary())
			{
				ComponentDefinition definition = NewDefinition(pictures, pictures.Folder, "bracket.ipt");
				ComponentParameter length = definition.Parameters[0];
				ComponentParameter angle = definition.Parameters[1];
				Assert.True(length.SiMode);

				// Inch base units switch every parameter to imperial, the angle too, whose two
				// values are both 90 degrees.
				definition.Units = new BaseUnits("in", "\u00B0");
				Assert.False(length.SiMode);
				Assert.False(angle.SiMode);
				Assert.Equal(40, length.Value.Number);

				// Metre base units return to SI and convert the SI value: 1000 mm to 1 m and the
				// 10 mm minimum to 0.01 m, while the angle keeps 90.
				definition.Units = new BaseUnits("m", "\u00B0");
				Assert.True(length.SiMode);
				Assert.Equal(1, length.Value.Number, 9);
				Assert.Equal(0.01, length.Value.MinValue, 9);
				Assert.Equal("m", length.Value.Unit.ToString());
				Assert.Equal(90, angle.Value.Number, 9);

				// With a null angle unit the length is expected to stay in SI mode, although the
				// length unit is inches.
				definition.Units = new BaseUnits("in", null);
				Assert.True(length.SiMode);
			}
		}
	}
}
