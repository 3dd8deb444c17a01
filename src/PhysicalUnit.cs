/*
 * Parses unit text such as mm, km, in or s into a unit type and a decimal prefix, and computes
 * conversion factors between units. Four static lookup tables, filled once, map names and signs to
 * types and prefixes. The parser splits the text into a prefix sign and a unit sign and looks both
 * up in the sign tables. ConvertFactor converts within one type by prefix exponents, between
 * length units through meters, and between degrees and unitless values through radians.
 */
namespace Melradex.Software.Cad.ComponentManager
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;

	using Melradex.Software.Shared.Tools.Localisation.Properties;

	/// <summary>
	/// </summary>
	public class PhysicalUnit
	{
		/// <summary>
		/// The tables keyed by name serve IsUnit and ConvertFactor, and the tables keyed by sign
		/// serve the parser; Meter's m and Milli's m sit in different tables, so they don't clash.
		/// </summary>
		private static Dictionary<string, UnitType> unitTypes;
		private static Dictionary<string, UnitType> unitTypesReverse;
		private static Dictionary<string, UnitPrefix> prefixTypes;
		private static Dictionary<string, UnitPrefix> prefixTypesReverse;

		/// <summary>
		/// </summary>
		static PhysicalUnit()
		{
			unitTypes = new Dictionary<string, UnitType>();
			unitTypes.Add("None", new UnitType("None", ""));
			unitTypes.Add("Meter", new UnitType("Meter", "m"));
			unitTypes.Add("Inch", new UnitType("Inch", "in"));
			unitTypes.Add("Feet", new UnitType("Feet", "ft"));
			unitTypes.Add("Yard", new UnitType("Yard", "yd"));
			unitTypes.Add("Mile", new UnitType("Mile", "ml"));
			unitTypes.Add("Second", new UnitType("Second", "s"));
			unitTypes.Add("Gram", new UnitType("Gram", "g"));
			unitTypes.Add("Ampere", new UnitType("Ampere", "A"));
			unitTypes.Add("Degree", new UnitType("Degree", "\u00B0"));

			unitTypesReverse = new Dictionary<string, UnitType>();

			foreach (KeyValuePair<string, UnitType> unit in unitTypes)
			{
				// Signs must be unique, or Add throws while the type initializes; None has an
				// empty sign, so blank unit text maps to None.
				unitTypesReverse.Add(unit.Value.Sign, unit.Value);
			}

			// The double-quote style inch marker is read as inch.
			unitTypesReverse.Add("''", unitTypes["Inch"]);

			prefixTypes = new Dictionary<string, UnitPrefix>();
			prefixTypes.Add("Nano", new UnitPrefix("Nano", "n", -9));
			prefixTypes.Add("Mikro", new UnitPrefix("Mikro", "\u00B5", -6));
			prefixTypes.Add("Milli", new UnitPrefix("Milli", "m", -3));
			prefixTypes.Add("Zenti", new UnitPrefix("Zenti", "c", -2));
			prefixTypes.Add("Dezi", new UnitPrefix("Dezi", "d", -1));
			prefixTypes.Add("None", new UnitPrefix("None", "", 0));
			prefixTypes.Add("Kilo", new UnitPrefix("Kilo", "k", 3));
			prefixTypes.Add("Mega", new UnitPrefix("Mega", "M", 6));
			prefixTypes.Add("Giga", new UnitPrefix("Giga", "G", 9));
			prefixTypes.Add("Tera", new UnitPrefix("Tera", "T", 12));

			prefixTypesReverse = new Dictionary<string, UnitPrefix>();

			foreach (KeyValuePair<string, UnitPrefix> prefix in prefixTypes)
			{
				prefixTypesReverse.Add(prefix.Value.Sign, prefix.Value);
			}
		}

		/// <summary>
		/// </summary>
		public UnitType Type { get; set; }

		/// <summary>
		/// </summary>
		public UnitPrefix Prefix { get; set; }

		/// <summary>
		/// 
		/// </summary>
		public bool ImperialUnit { get; set; }

		/// <summary>
		/// </summary>
		/// <param name="txt"></param>
		public PhysicalUnit(string txt)
		{
			ImperialUnit = false;

			// The text must not be null because it is trimmed first.
			txt = txt.Trim();

			string prefixSign;
			string unitSign;

			if (txt.Length == 0)
			{
				prefixSign = "";
				unitSign = "";
			}
			else if (txt.Length == 1)
			{
				// A single character is a unit without a prefix, so m means Meter, not Milli.
				prefixSign = "";
				unitSign = txt.Substring(0, 1);
			}
			else if (txt.Length == 2)
			{
				// Two-letter imperial signs are taken whole and mark the unit imperial; any other
				// two characters split into a prefix and a one-letter unit, so mm gives Milli and
				// Meter, and ks gives Kilo and Second.
				if (txt.Equals("in") || txt.Equals("ft") || txt.Equals("yd") || txt.Equals("ml") || txt.Equals("''"))
				{
					ImperialUnit = true;
					prefixSign = "";
					unitSign = txt.Substring(0, 2);
				}
				else
				{
					prefixSign = txt.Substring(0, 1);
					unitSign = txt.Substring(1, 1);
				}
			}
			else
			{
				// Three or more characters take the first as the prefix and the rest as the unit,
				// so kin gives Kilo and Inch.
				prefixSign = txt.Substring(0, 1);
				unitSign = txt.Substring(1);
			}

			if (unitTypesReverse.ContainsKey(unitSign) && prefixTypesReverse.ContainsKey(prefixSign))
			{
				Type = unitTypesReverse[unitSign];
				Prefix = prefixTypesReverse[prefixSign];
			}
			else
			{
				// Any prefix or unit sign missing from the tables throws; for example, xy does.
				throw new ApplicationException(string.Format(Resources.Message_123, txt));
			}
		}

		/// <summary>
		/// </summary>
		/// <param name="unit"></param>
		/// <returns></returns>
		public static bool IsUnit(string unit)
		{
			// Checks each prefix sign joined with each unit sign, without trimming; the '' inch
			// marker is not among these combinations.
			foreach (var unitType in unitTypes.Values)
			{
				foreach (var prefixType in prefixTypes.Values)
				{
					if (unit.Equals(prefixType.Sign + unitType.Sign))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="unit1"></param>
		/// <param name="unit2"></param>
		/// <param name="factor"></param>
		/// <returns></returns>
		[SuppressMessage("Microsoft.Maintainability", "CA1502", Justification
			                            = "Code automatically generated")]
		public static bool ConvertFactor(PhysicalUnit unit1, PhysicalUnit unit2, out double factor)
		{
			factor = double.NaN;

			// The factor turns a number in unit1 into the same quantity in unit2. Within one type
			// only the prefixes differ; for example, mm to m gives 10^(-3-0) = 0.001.
			if (unit1.Type.Equals(unit2.Type))
			{
				// basis units

				factor = Math.Pow(10, unit1.Prefix.Exponent - unit2.Prefix.Exponent);
			}
			else
			{
				// imperial to si

				double unit1ToMeter = double.NaN;
				double unit2ToMeter = double.NaN;

				// Length units go through meters; for example, in to mm gives 0.0254 / 0.001 =
				// 25.4.
				if (unit1.Type.Equals(unitTypes["Inch"]))
				{
					unit1ToMeter = 0.0254 * Math.Pow(10, unit1.Prefix.Exponent);
				}
				else if (unit1.Type.Equals(unitTypes["Feet"]))
				{
					unit1ToMeter = 0.3048 * Math.Pow(10, unit1.Prefix.Exponent);
				}
				else if (unit1.Type.Equals(unitTypes["Yard"]))
				{
					unit1ToMeter = 0.9144 * Math.Pow(10, unit1.Prefix.Exponent);
				}
				else if (unit1.Type.Equals(unitTypes["Mile"]))
				{
					unit1ToMeter = 1609.344 * Math.Pow(10, unit1.Prefix.Exponent);
				}
				else if (unit1.Type.Equals(unitTypes["Meter"]))
				{
					unit1ToMeter = Math.Pow(10, unit1.Prefix.Exponent);
				}

				if (unit2.Type.Equals(unitTypes["Inch"]))
				{
					unit2ToMeter = 0.0254 * Math.Pow(10, unit2.Prefix.Exponent);
				}
				else if (unit2.Type.Equals(unitTypes["Feet"]))
				{
					unit2ToMeter = 0.3048 * Math.Pow(10, unit2.Prefix.Exponent);
				}
				else if (unit2.Type.Equals(unitTypes["Yard"]))
				{
					unit2ToMeter = 0.9144 * Math.Pow(10, unit2.Prefix.Exponent);
				}
				else if (unit2.Type.Equals(unitTypes["Mile"]))
				{
					unit2ToMeter = 1609.344 * Math.Pow(10, unit2.Prefix.Exponent);
				}
				else if (unit2.Type.Equals(unitTypes["Meter"]))
				{
					unit2ToMeter = Math.Pow(10, unit2.Prefix.Exponent);
				}

				if (!double.IsNaN(unit1ToMeter) && !double.IsNaN(unit2ToMeter))
				{
					factor = unit1ToMeter / unit2ToMeter;
				}
				else
				{
					// If either side is not a length, both are retried as angles, with a unitless
					// value read as radians; for example, degree to None gives pi/180.
					unit1ToMeter = double.NaN;
					unit2ToMeter = double.NaN;

					// radian to degree

					if (unit1.Type.Equals(unitTypes["Degree"]))
					{
						unit1ToMeter = (Math.PI / 180) * Math.Pow(10, unit1.Prefix.Exponent);
					}
					else if (unit1.Type.Equals(unitTypes["None"]))
					{
						unit1ToMeter = 1.0;
					}

					if (unit2.Type.Equals(unitTypes["Degree"]))
					{
						unit2ToMeter = (Math.PI / 180) * Math.Pow(10, unit2.Prefix.Exponent);
					}
					else if (unit2.Type.Equals(unitTypes["None"]))
					{
						unit2ToMeter = 1.0;
					}

					if (!double.IsNaN(unit1ToMeter) && !double.IsNaN(unit2ToMeter))
					{
						factor = unit1ToMeter / unit2ToMeter;
					}
					else
					{
						// Pairs from different families, such as inch and degree or second and
						// meter, return false and leave the factor as NaN.
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Gives the standard sign, so a unit parsed from '' prints as in.
			return Prefix.Sign + Type.Sign;
		}

		/// <summary>
		/// </summary>
		/// <returns></returns>
		public int GetExponentOfPrefix()
		{
			return Prefix.Exponent;
		}

		/// <summary>
		/// </summary>
		public struct UnitType
		{
			/// <summary>
			/// </summary>
			public string Name;

			/// <summary>
			/// </summary>
			public string Sign;

			/// <summary>
			/// </summary>
			/// <param name="name"></param>
			/// <param name="sign"></param>
			public UnitType(string name, string sign)
			{
				// UnitType is a struct, so Equals compares Name and Sign field by field, and Type
				// comparisons such as those in ConvertFactor rely on that.
				Name = name;
				Sign = sign;
			}
		}

		/// <summary>
		/// </summary>
		public struct UnitPrefix
		{
			/// <summary>
			/// </summary>
			public string Name;

			/// <summary>
			/// </summary>
			public string Sign;

			/// <summary>
			/// </summary>
			public int Exponent;

			/// <summary>
			/// </summary>
			/// <param name="name"></param>
			/// <param name="sign"></param>
			/// <param name="exponent"></param>
			public UnitPrefix(string name, string sign, int exponent)
			{
				Name = name;
				Sign = sign;
				Exponent = exponent;
			}
		}
	}
}
