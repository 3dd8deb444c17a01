/*
 * Checks that a Component copies its definition's documents and parameters and moves document
 * files into a working directory. It also checks base-unit switches, the sheet-metal choices of
 * material, bending tool and thickness, and sorting by display name and by XML name. Each test
 * works in a fresh folder from TestLibrary.
 */
namespace Melradex.Software.Cad.ComponentManager.Tests
{
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Threading;

	using Xunit;

	/// <summary>
	/// Components, sheet metal and sorting.
	/// </summary>
	public class ComponentTests
	{
		private const string SheetMetal = "<MelradexSheetMetal ThicknessParameter=\"L\" />";

		public ComponentTests()
		{
			// Expected texts such as "2 mm", with a dot, and the en-US titles of TestLibrary
			// definitions rely on both cultures being en-US.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
			LocalizableString.ActiveCulture = new CultureInfo("en-US");
		}

		[Fact]
		public void ComponentHasItsOwnDocumentsAndParameters()
		{
			using (TestLibrary library = new TestLibrary())
			{
				string xml = library.WriteDefinition("part", "Part");
				// Adds one sub-template, so the component has two documents: the root template and
				// sub.ipt.
				File.WriteAllText(xml, File.ReadAllText(xml).Replace(
					"<SubTemplateFiles />",
					"<SubTemplateFiles><TemplateFile GUID=\"g-sub\">sub.ipt</TemplateFile></SubTemplateFiles>"));
				ComponentDefinition definition = ComponentDefinition.LoadDefinition(xml);

				Component component = new Component(definition);
				Assert.Equal("part", component.Name);
				Assert.Equal("Part", component.DisplayName);
				Assert.False(component.IsSheetMetalComponent);
				Assert.Equal(library.PathOf("part.ipt"), component.RootComponent.File.FullName);
				Assert.NotSame(definition.Components[0], component.RootComponent);

				// The component holds copies: setting its parameter to 9 leaves the definition's
				// value at 2.
				component.Parameters[0].Value.Number = 9;
				Assert.Equal(2, definition.Parameters[0].Value.Number);

				DirectoryInfo work = library.Folder.CreateSubdirectory("work");
				// A working directory moves each document's File there, while TemplateFile still
				// points into the library.
				component.WorkingDirectory = work;
				Assert.Equal(Path.Combine(work.FullName, "sub.ipt"), component.Components[1].File.FullName);
				Assert.Equal(library.PathOf("sub.ipt"), component.Components[1].TemplateFile.FullName);
				Assert.Equal("g-sub", component.Components[1].Guid);

				// With inches the parameter uses its imperial value 0.08; back in centimetres it
				// reuses the SI value set above, 9 mm, converted to 0.9 cm.
				component.Units = new BaseUnits("in", "\u00B0");
				Assert.False(component.IsSiUnits);
				Assert.Equal(0.08, component.Parameters[0].Value.Number);
				component.Units = new BaseUnits("cm", "\u00B0");
				Assert.True(component.IsSiUnits);
				Assert.Equal(0.9, component.Parameters[0].Value.Number, 9);
			}
		}

		[Fact]
		public void SheetMetalChoicesFollowTheMaterial()
		{
			using (TestLibrary library = new TestLibrary())
			{
				Component component = new Component(
					ComponentDefinition.LoadDefinition(library.WriteDefinition("sheet", "Sheet", SheetMetal)));
				Assert.True(component.IsSheetMetalComponent);
				// At first the first material and its first tool are selected, and the selected
				// thickness matches the parameter's 2 mm.
				Assert.Equal(new List<string> { "Neutral", "Steel" }, component.MelradexMaterials);
				Assert.Equal("Neutral", component.SelectedMelradexMaterial);
				Assert.Equal(new List<string> { "N1", "N2" }, component.MelradexBendingTools);
				Assert.Equal("N1", component.SelectedMelradexBendingTool);
				Assert.Equal("2 mm", component.SelectedMelradexThickness.ToString());

				// The thickness choices stay in millimetres while the parameter follows the inch
				// units: choosing Steel resets the tool to S1 and the thickness to 0.5 mm, written
				// as 0.5 / 25.4, about 0.0197 in.
				component.Units = new BaseUnits("in", "\u00B0");
				component.SelectedMelradexMaterial = "Steel";

				Assert.Equal(new List<string> { "S1", "S2" }, component.MelradexBendingTools);
				Assert.Equal("S1", component.SelectedMelradexBendingTool);
				Assert.Equal(
					new List<string> { "0.5 mm", "1 mm" },
					component.MelradexThicknesses.ConvertAll(thickness => thickness.ToString()));
				Assert.Equal("0.5 mm", component.SelectedMelradexThickness.ToString());
				Assert.Equal("in", component.SheetMetalThicknessParameter.Value.Unit.ToString());
				Assert.Equal(0.5 / 25.4, component.SheetMetalThicknessParameter.Value.Number, 9);

				// Tool S2 and its second thickness, 2 mm, put 2 / 25.4, about 0.0787 in, into the
				// parameter.
				component.SelectedMelradexBendingTool = "S2";
				component.SelectedMelradexThickness = component.MelradexThicknesses[1];
				Assert.Equal(2 / 25.4, component.SheetMetalThicknessParameter.Value.Number, 9);
			}
		}

		[Fact]
		public void ThicknessMatchingTheParameterIsKeptWhenTheToolChanges()
		{
			using (TestLibrary library = new TestLibrary())
			{
				Component component = new Component(
					ComponentDefinition.LoadDefinition(library.WriteDefinition("sheet", "Sheet", SheetMetal)));
				// Tool N2 offers a 2 mm thickness equal to the parameter, so that thickness stays
				// selected and the parameter stays at 2.
				component.SelectedMelradexBendingTool = "N2";
				Assert.Equal("2 mm", component.SelectedMelradexThickness.ToString());
				Assert.Equal(2, component.SheetMetalThicknessParameter.Value.Number);
			}
		}

		[Fact]
		public void ComponentsSortByDisplayNameAndNaturallyByXmlName()
		{
			using (TestLibrary library = new TestLibrary())
			{
				List<Component> components = new List<Component>();
				// Part1, part9 and part10 get display names B, b and a, so the two orders differ.
				foreach (string name in new[] { "part10", "part9", "Part1" })
				{
					components.Add(new Component(ComponentDefinition.LoadDefinition(
						library.WriteDefinition(name, name == "part9" ? "b" : name == "part10" ? "a" : "B"))));
				}

				// XML names compare naturally and without case, with digit runs as numbers: 1 < 9
				// < 10.
				components.Sort(Component.CompareComponentsByXMLName);
				Assert.Equal(new[] { "Part1", "part9", "part10" }, components.ConvertAll(component => component.Name));

				// A null entry sorts first; among the names, upper-case "B" comes before "a" and
				// "b".
				components.Add(null);
				components.Sort(Component.CompareComponentsByDisplayName);
				Assert.Null(components[0]);
				Assert.Equal(new[] { "B", "a", "b" }, components.GetRange(1, 3).ConvertAll(component => component.DisplayName));
			}
		}
	}
}
