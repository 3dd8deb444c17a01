/*
 * Prints the components of the folder given as first argument. It saves the folder's full path to
 * the configuration and reloads it, then sets the active culture. It loads each *.xml file there
 * as a definition and skips files that load as null, optionally sets the length unit, sorts by XML
 * name and prints each component. Exit codes are 2 without a folder, 1 on an ApplicationException,
 * else 0.
 */
namespace Melradex.Software.Cad.ComponentManager.Example
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	/// <summary>
	/// Lists the components of a library folder: ComponentManagerExample.exe FOLDER [LENGTH-UNIT]
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: ComponentManagerExample.exe FOLDER [LENGTH-UNIT]");
				return 2;
			}

			try
			{
				Config config = new Config().Default;
				config.libraryPath = Path.GetFullPath(args[0]);
				config.Save();

				// Config.Load throws an ApplicationException naming the configuration file when
				// the library folder does not exist, which ends in exit code 1 below.
				config = Config.Load();
				LocalizableString.ActiveCulture = config.UserCulture;

				List<Component> components = new List<Component>();

				foreach (FileInfo file in config.LibraryPath.GetFiles("*.xml"))
				{
					ComponentDefinition definition = ComponentDefinition.LoadDefinition(file.FullName);

					if (definition == null)
					{
						Console.WriteLine("Not a component definition: " + file.Name);
						continue;
					}

					Component component = new Component(definition);

					if (args.Length > 1)
					{
						// The second argument sets the length unit; the angle unit stays degrees.
						component.Units = new BaseUnits(args[1], "\u00B0");
					}

					components.Add(component);
				}

				components.Sort(Component.CompareComponentsByXMLName);

				foreach (Component component in components)
				{
					Console.WriteLine(component.DisplayName + ": " + component.Description);

					foreach (ComponentDoc document in component.Components)
					{
						Console.WriteLine("  Template: " + document.TemplateFile.Name);
					}

					foreach (ComponentParameter parameter in component.Parameters)
					{
						Console.WriteLine("  " + parameter.Name + " = " + parameter.Value);
					}

					if (component.IsSheetMetalComponent)
					{
						Console.WriteLine(
							"  Sheet metal: " + component.SelectedMelradexMaterial + ", " +
							component.SelectedMelradexBendingTool + ", " + component.SelectedMelradexThickness);
					}
				}

				return 0;
			}
			catch (ApplicationException e)
			{
				Console.Error.WriteLine(e.Message);
				return 1;
			}
		}
	}
}
