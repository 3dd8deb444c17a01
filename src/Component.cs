/*
 * Holds one editable instance of a component built from a ComponentDefinition. The constructor
 * copies the definition's files, child documents and parameters so that edits stay local, and it
 * finds a sheet-metal thickness parameter by id. For sheet-metal components, material, bending
 * tool and thickness form a chain: choosing a material refills the tool list and picks its first
 * tool, which refills the thickness list and writes the chosen thickness into the thickness
 * parameter. Setting Units switches every parameter between its SI and imperial value, and setting
 * WorkingDirectory re-points each child document's file.
 */
namespace Melradex.Software.Cad.ComponentManager
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;

	/// <summary>
	/// </summary>
	public struct BaseUnits
	{
		/// <summary>
		/// </summary>
		public PhysicalUnit Length;

		/// <summary>
		/// </summary>
		public PhysicalUnit Angle;

		/// <summary>
		/// </summary>
		/// <param name="length"></param>
		/// <param name="angle"></param>
		public BaseUnits(string length, string angle)
		{
			// A null or empty text leaves the unit null instead of parsing it, and the Units
			// setter only updates parameters when both units are set.
			if (string.IsNullOrEmpty(length))
			{
				Length = null;
			}
			else
			{
				Length = new PhysicalUnit(length);
			}

			if (string.IsNullOrEmpty(angle))
			{
				Angle = null;
			}
			else
			{
				Angle = new PhysicalUnit(angle);
			}
		}
	}

	/// <summary>
	/// </summary>
	public class Component
	{
		private DirectoryInfo _workingDirectory;
		private BaseUnits _units;
		/// <summary>
		/// The three selection fields hold the current step of the material, bending tool and
		/// thickness chain; each setter moves only its own step and the steps after it.
		/// </summary>
		private string _selectedMelradexMaterial;
		private string _selectedMelradexBendingTool;
		private PhysicalValue _selectedMelradexThickness;

		/// <summary>
		/// </summary>
		public string Version { get; set; }

		/// <summary>
		/// </summary>
		public string Guid { get; set; }

		/// <summary>
		/// </summary>
		public string DisplayName { get; set; }

		/// <summary>
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// </summary>
		public FileInfo TemplateFile { get; set; }

		/// <summary>
		/// </summary>
		public DirectoryInfo TemplateDirectory { get; set; }

		/// <summary>
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// </summary>
		public FileInfo XmlFile { get; private set; }

		/// <summary>
		/// </summary>
		public Uri IconUri { get; set; }

		/// <summary>
		/// </summary>
		public Uri DetailPictureUri { get; set; }

		/// <summary>
		/// </summary>
		public DirectoryInfo WorkingDirectory
		{
			set
			{
				_workingDirectory = value;

				// Each child keeps its file name and only its folder changes; for example, a file
				// part.dat and a new directory D:\work give D:\work\part.dat, while the template
				// file stays as it was.
				foreach (ComponentDoc component in Components)
				{
					component.File = new FileInfo(Path.Combine(value.FullName, component.File.Name));
				}
			}

			get
			{
				return _workingDirectory;
			}
		}

		/// <summary>
		/// </summary>
		public ComponentDoc RootComponent
		{
			get
			{
				// The first child document serves as the root because the constructor keeps the
				// definition's order; an empty list makes this throw.
				return Components[0];
			}
		}

		/// <summary>
		/// </summary>
		public List<ComponentDoc> Components { get; private set; }

		/// <summary>
		/// </summary>
		public List<ComponentParameter> Parameters { get; private set; }

		/// <summary>
		/// </summary>
		public BaseUnits Units
		{
			get
			{
				return _units;
			}

			set
			{
				_units = value;

				// Both units must be set; otherwise only the stored units change, and the
				// parameters keep their mode and units.
				if (value.Length != null && value.Angle != null)
				{
					foreach (ComponentParameter parameter in Parameters)
					{
						// SiMode is switched first so that Value below reads the SI or imperial
						// value chosen by the new length unit.
						parameter.SiMode = !value.Length.ImperialUnit;

						if (parameter.Value != null)
						{
							// A value whose unit type matches the length or angle type takes that
							// unit object; for example, with a mm length unit an SI value in m
							// (type Meter) gets the mm unit, while a value in s is left alone.
							if (parameter.Value.Unit.Type.Equals(_units.Length.Type))
							{
								parameter.Value.Unit = _units.Length;
							}

							if (parameter.Value.Unit.Type.Equals(_units.Angle.Type))
							{
								parameter.Value.Unit = _units.Angle;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// </summary>
		public bool IsSiUnits
		{
			get
			{
				return !Units.Length.ImperialUnit;
			}
		}

		/// <summary>
		/// </summary>
		public ComponentDefinition Definition { get; set; }

		/// <summary>
		/// </summary>
		public bool IsSheetMetalComponent { get; private set; }

		/// <summary>
		/// </summary>
		public ComponentParameter SheetMetalThicknessParameter { get; private set; }

		/// <summary>
		/// </summary>
		public List<string> MelradexMaterials { get; private set; }

		/// <summary>
		/// </summary>
		public List<string> MelradexBendingTools { get; private set; }

		/// <summary>
		/// </summary>
		public string SelectedMelradexMaterial
		{
			get
			{
				return _selectedMelradexMaterial;
			}

			set
			{
				if (value != null)
				{
					// Only a new, different material starts the refresh; assigning the same name
					// again does nothing.
					if (string.IsNullOrEmpty(_selectedMelradexMaterial) ||
					    !string.Equals(_selectedMelradexMaterial, value))
					{
						_selectedMelradexMaterial = value;

						// refresh BendingTools
						if (MelradexBendingTools != null)
						{
							// The list is refilled in place, so holders of this list see the new
							// tools. It is still null while the constructor makes its first
							// material choice, so no refresh runs then.
							MelradexBendingTools.Clear();
							MelradexBendingTools.AddRange(GetMelradexBendingTools());

							if (MelradexBendingTools.Count > 0)
							{
								// The first tool is selected through the bending tool setter,
								// which in turn refreshes the thicknesses; for example, Steel
								// gives S1 and S2 and picks S1.
								SelectedMelradexBendingTool = MelradexBendingTools[0];
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// </summary>
		public string SelectedMelradexBendingTool
		{
			get
			{
				return _selectedMelradexBendingTool;
			}

			set
			{
				if (value != null)
				{
					if (string.IsNullOrEmpty(_selectedMelradexBendingTool) ||
					    !string.Equals(_selectedMelradexBendingTool, value))
					{
						_selectedMelradexBendingTool = value;

						// refresh Thicknesses
						if (MelradexThicknesses != null)
						{
							// Refilled in place like the tool list, and skipped while still null
							// during construction.
							MelradexThicknesses.Clear();
							MelradexThicknesses.AddRange(GetMelradexThicknesses());

							if (MelradexThicknesses.Count > 0)
							{
								// The first thickness is the fallback when none matches the
								// parameter's current value.
								_selectedMelradexThickness
									= MelradexThicknesses[0];

								// A thickness whose text form equals the parameter's current value
								// is kept; for example, tool S1 with a parameter at 1 mm keeps 1.0
								// mm rather than 0.5 mm.
								foreach (PhysicalValue thic in MelradexThicknesses)
								{
									if (thic.ToString().Equals(
										SheetMetalThicknessParameter.Value
																	.ToString()))
									{
										SelectedMelradexThickness
											= thic;
										break;
									}
								}

								// Writes the result to the thickness parameter, so a fallback to
								// the first thickness also reaches the parameter.
								SelectedMelradexThickness = _selectedMelradexThickness;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// </summary>
		public List<PhysicalValue> MelradexThicknesses { get; private set; }

		/// <summary>
		/// </summary>
		public PhysicalValue SelectedMelradexThickness
		{
			get
			{
				return _selectedMelradexThickness;
			}

			set
			{
				if (value != null)
				{
					_selectedMelradexThickness = value;

					if (SheetMetalThicknessParameter != null)
					{
						// The thickness is stored as text in the parameter's current value, so it
						// lands in the SI or imperial value according to the parameter's SiMode.
						SheetMetalThicknessParameter.Value.Value = value.ToString();
					}
				}
			}
		}

		/// <summary>
		/// </summary>
		/// <param name="defaultValue"></param>
		public Component(ComponentDefinition defaultValue)
		{
			Version = defaultValue.Version;
			Guid = defaultValue.Guid;
			DisplayName = defaultValue.DisplayName;
			Description = defaultValue.Description;
			TemplateFile = defaultValue.TemplateFile;
			// The folder, XML file and URIs are rebuilt from their full names and text rather than
			// shared with the definition, but the template file object is shared.
			TemplateDirectory = new DirectoryInfo(defaultValue.TemplateDirectory.FullName);
			XmlFile = new FileInfo(defaultValue.XmlFile.FullName);
			IconUri = new Uri(defaultValue.IconUri.ToString());
			DetailPictureUri = new Uri(defaultValue.DetailPictureUri.ToString());

			Components = new List<ComponentDoc>();

			foreach (ComponentDoc childDefault in defaultValue.Components)
			{
				// Each child starts with its file equal to its template until WorkingDirectory is
				// set.
				Components.Add(
					new ComponentDoc(childDefault.TemplateFile, childDefault.Guid));
			}

			Parameters = new List<ComponentParameter>();

			foreach (ComponentParameter parameter in defaultValue.Parameters)
			{
				// Parameters are copied so that setting units or a thickness changes this
				// component only, not the definition.
				Parameters.Add(parameter.Copy());
			}

			Definition = defaultValue;

			// sheetmetal component detection
			Name = Path.GetFileNameWithoutExtension(TemplateFile.Name);

			IsSheetMetalComponent = false;
			SheetMetalThicknessParameter = null;

			if (defaultValue.IsSheetMetalComponent)
			{
				if (defaultValue.SheetMetalThicknessParameter != null)
				{
					foreach (ComponentParameter parameter in Parameters)
					{
						// The thickness parameter is looked up by id among the copies, so later
						// writes reach this component's own parameter; with no id match the
						// component is not treated as sheet metal.
						if (parameter.Id.Equals(defaultValue.SheetMetalThicknessParameter.Id))
						{
							IsSheetMetalComponent = true;
							SheetMetalThicknessParameter = parameter;
							break;
						}
					}
				}
			}

			if (IsSheetMetalComponent)
			{
				// Order matters: a material, then a tool, then thicknesses are chosen, each built
				// from the choice before it. The later lists are still null during the earlier
				// choices, so no setter refresh runs here.
				MelradexMaterials = GetMelradexMaterials();

				if (MelradexMaterials != null && MelradexMaterials.Count > 0)
				{
					SelectedMelradexMaterial = MelradexMaterials[0];
				}

				MelradexBendingTools = GetMelradexBendingTools();

				if (MelradexBendingTools != null && MelradexBendingTools.Count > 0)
				{
					SelectedMelradexBendingTool = MelradexBendingTools[0];
				}

				MelradexThicknesses = GetMelradexThicknesses();

				if (MelradexThicknesses != null)
				{
					foreach (PhysicalValue thickness in MelradexThicknesses)
					{
						// Only the field is set here, so the parameter keeps its value; if no
						// thickness matches, no thickness is selected.
						if (thickness.ToString().Equals(SheetMetalThicknessParameter.Value.ToString()))
						{
							_selectedMelradexThickness = thickness;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public static int CompareComponentsByDisplayName(Component x, Component y)
		{
			// Null components sort before any non-null one, and two nulls are equal; display names
			// are then compared by character code, so case matters.
			if (x == null)
			{
				if (y == null)
				{
					// If x is null and y is null, they're equal.
					return 0;
				}

				// If x is null and y is not null, y is greater.
				return -1;
			}

			// If x is not null...

			if (y == null)
			{
				// ...and y is null, x is greater.
				return 1;
			}

			// ...and y is not null, compare the display names ordinally.
			return string.CompareOrdinal(x.DisplayName, y.DisplayName);
		}

		/// <summary>
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public static int CompareComponentsByXMLName(Component x, Component y)
		{
			// Nulls are ordered the same way; the definition's XML file names, without extension,
			// are then compared naturally, so item2 sorts before item10.
			if (x == null)
			{
				if (y == null)
				{
					// If x is null and y is null, they're equal.
					return 0;
				}

				// If x is null and y is not null, y is greater.
				return -1;
			}

			// If x is not null...

			if (y == null)
			{
				// ...and y is null, x is greater.
				return 1;
			}

			// ...and y is not null, compare the xml file names naturally.
			return NaturalStringComparer.NaturalCompare(
				Path.GetFileNameWithoutExtension(x.Definition.XmlFile.Name),
				Path.GetFileNameWithoutExtension(y.Definition.XmlFile.Name));
		}

		/// <summary>
		/// </summary>
		/// <returns></returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502", Justification
			                            = "Code automatically generated")]
		private static List<string> GetMelradexMaterials()
		{
			List<string> melradexMaterials = new List<string>();

			melradexMaterials.Add("Neutral");
			melradexMaterials.Add("Steel");

			return melradexMaterials;
		}

		/// <summary>
		/// </summary>
		/// <returns></returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502", Justification
			                            = "Code automatically generated")]
		private List<string> GetMelradexBendingTools()
		{
			List<string> melradexBendingTools = new List<string>();

			// Tools depend on the material; an unknown or missing material gives an empty list,
			// which leaves the current tool unchanged in the material setter.
			if (SelectedMelradexMaterial != null)
			{
				switch (SelectedMelradexMaterial)
				{
					case "Neutral":
						melradexBendingTools.Add("N1");
						melradexBendingTools.Add("N2");
						break;
					case "Steel":
						melradexBendingTools.Add("S1");
						melradexBendingTools.Add("S2");
						break;
				}
			}

			return melradexBendingTools;
		}

		/// <summary>
		/// </summary>
		/// <returns></returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502", Justification
			                            = "Code automatically generated")]
		private List<PhysicalValue> GetMelradexThicknesses()
		{
			List<PhysicalValue> melradexThicknesses
				= new List<PhysicalValue>();

			// Once both a material and a tool are chosen, the thicknesses depend only on the tool
			// name; for example, N2 gives 1.0 mm and 2.0 mm, and an unknown tool gives an empty
			// list.
			if (SelectedMelradexMaterial != null && SelectedMelradexBendingTool != null)
			{
				switch (SelectedMelradexBendingTool)
				{
					case "N1":
						melradexThicknesses.Add(
							new PhysicalValue(
								0.5, new PhysicalUnit("mm")));
						melradexThicknesses.Add(
							new PhysicalValue(
								1.0, new PhysicalUnit("mm")));
						melradexThicknesses.Add(
							new PhysicalValue(
								2.0, new PhysicalUnit("mm")));
						break;
					case "N2":
						melradexThicknesses.Add(
							new PhysicalValue(
								1.0, new PhysicalUnit("mm")));
						melradexThicknesses.Add(
							new PhysicalValue(
								2.0, new PhysicalUnit("mm")));
						break;
					case "S1":
						melradexThicknesses.Add(
							new PhysicalValue(
								0.5, new PhysicalUnit("mm")));
						melradexThicknesses.Add(
							new PhysicalValue(
								1.0, new PhysicalUnit("mm")));
						break;
					case "S2":
						melradexThicknesses.Add(
							new PhysicalValue(
								0.5, new PhysicalUnit("mm")));
						melradexThicknesses.Add(
							new PhysicalValue(
								2.0, new PhysicalUnit("mm")));
						break;
				}
			}

			return melradexThicknesses;
		}
	}
}
