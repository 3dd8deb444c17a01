/*
 * Checks unit parsing and conversion factors, and the text form of physical values and its
 * parsing. It also covers unit changes that scale limits, parameters holding SI and imperial
 * values, parameter copies, and per-culture texts written to and read from XML.
 */
namespace Melradex.Software.Cad.ComponentManager.Tests
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Text;
	using System.Threading;
	using System.Xml;

	using Xunit;

	/// <summary>
	/// Units, physical values, parameters and localised texts.
	/// </summary>
	public class ValueTests
	{
		public ValueTests()
		{
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
			LocalizableString.ActiveCulture = new CultureInfo("en-US");
		}

		/// <summary>
		/// Returns the factor that turns a number in the first unit into the second, failing the
		/// test where no factor exists.
		/// </summary>
		private static double Factor(string from, string to)
		{
			double factor;
			Assert.True(PhysicalUnit.ConvertFactor(new PhysicalUnit(from), new PhysicalUnit(to), out factor));
			return factor;
		}

		[Fact]
		public void UnitsAreReadShownAndConverted()
		{
			// Unit text is trimmed, and the m prefix gives exponent -3.
			PhysicalUnit millimetre = new PhysicalUnit(" mm ");
			Assert.Equal("mm", millimetre.ToString());
			Assert.Equal(-3, millimetre.GetExponentOfPrefix());
			Assert.False(millimetre.ImperialUnit);
			Assert.True(new PhysicalUnit("ft").ImperialUnit);
			Assert.Equal("", new PhysicalUnit("").ToString());
			Assert.True(PhysicalUnit.IsUnit("km"));
			Assert.False(PhysicalUnit.IsUnit("xyz"));

			// Expected factors: 1 in = 25.4 mm, 1 yd = 0.9144 / 0.3048 = 3 ft, and degrees to the
			// empty unit multiply by pi/180, so 90 degrees becomes about 1.5708.
			Assert.Equal(25.4, Factor("in", "mm"), 9);
			Assert.Equal(1000, Factor("m", "mm"), 9);
			Assert.Equal(0.9144 / 0.3048, Factor("yd", "ft"), 9);
			Assert.Equal(1609.344 / 0.9144, Factor("ml", "yd"), 9);
			Assert.Equal(Math.PI / 180, Factor("\u00B0", ""), 12);
			Assert.Equal(180 / Math.PI, Factor("", "\u00B0"), 9);

			double factor;
			// Units of different kinds give false and a NaN factor.
			Assert.False(PhysicalUnit.ConvertFactor(new PhysicalUnit("s"), new PhysicalUnit("m"), out factor));
			Assert.True(double.IsNaN(factor));
		}

		[Fact]
		public void PrefixedDegreesConvertLikeTheirDegrees()
		{
			// A millidegree converts to the empty unit by way of the degree.
			double viaDegree = Factor("m\u00B0", "\u00B0") * Factor("\u00B0", "");
			Assert.Equal(viaDegree, Factor("m\u00B0", ""), 15);
			Assert.Equal(1 / viaDegree, Factor("", "m\u00B0"), 6);
		}

		[Fact]
		public void UnknownUnitThrowsWithItsText()
		{
			ApplicationException e = Assert.Throws<ApplicationException>(() => new PhysicalUnit("xyz"));
			Assert.Contains("xyz", e.Message);
		}

		[Fact]
		public void ValueIsShownAndSetAsText()
		{
			// A value without limits holds NaN for both, and a value with an empty unit prints
			// only its number.
			PhysicalValue value = new PhysicalValue(0.5, new PhysicalUnit("mm"));
			Assert.Equal("0.5 mm", value.Value);
			Assert.True(double.IsNaN(value.MinValue) && double.IsNaN(value.MaxValue));
			Assert.Equal("3", new PhysicalValue(3, new PhysicalUnit("")).ToString());

			// Text with a unit is converted into the value's own unit, which stays mm. Text
			// without a unit is taken in that unit, and the printed text parses back to the same
			// number.
			value.Value = "1 in";
			Assert.Equal(25.4, value.Number, 9);
			Assert.Equal("mm", value.Unit.ToString());

			value.Value = "7";
			Assert.Equal(7, value.Number);

			value.Value = value.Value;
			Assert.Equal(7, value.Number);
		}

		[Fact]
		public void ChangingTheUnitConvertsNumberAndLimits()
		{
			PhysicalValue value = new PhysicalValue(1, new PhysicalUnit("m"), 0.5, 2);
			value.Unit = new PhysicalUnit("mm");
			Assert.Equal(1000, value.Number, 9);
			Assert.Equal(500, value.MinValue, 9);
			Assert.Equal(2000, value.MaxValue, 9);

			// Seconds have no factor to millimetres, so the number stays 1000 while the unit is
			// still replaced.
			value.Unit = new PhysicalUnit("s");
			Assert.Equal(1000, value.Number, 9);
		}

		[Fact]
		public void TextWithUnitThatDoesNotConvertThrows()
		{
			// Number is assigned only after the unit check, so a failing text leaves it at 1.
			PhysicalValue value = new PhysicalValue(1, new PhysicalUnit("mm"));
			Assert.Throws<ApplicationException>(() => value.Value = "2 s");
			Assert.Throws<ApplicationException>(() => value.Value = "2 xyz");
			Assert.Equal(1, value.Number);
		}

		[Fact]
		public void ParameterReadsAndWritesTheValueOfItsMode()
		{
			// With both values given, UnitFlag holds Si and Imperial and SI mode starts on; Value
			// reads and writes only the value of the current mode.
			ComponentParameter parameter = new ComponentParameter(
				"L", "Length", "L", new PhysicalValue(10, new PhysicalUnit("mm")), new PhysicalValue(0.4, new PhysicalUnit("in")));
			Assert.Equal("Length (L)", parameter.Name);
			Assert.Equal(UnitFlag.Si | UnitFlag.Imperial, parameter.UnitFlag);
			Assert.True(parameter.SiMode);
			Assert.Equal(10, parameter.Value.Number);

			parameter.SiMode = false;
			Assert.Equal(0.4, parameter.Value.Number);
			parameter.Value = new PhysicalValue(1, new PhysicalUnit("in"));
			Assert.Equal(1, parameter.ImperialValue.Number);
			Assert.Equal(10, parameter.SiValue.Number);

			parameter.Symbol = "";
			Assert.Equal("Length", parameter.Name);
		}

		[Fact]
		public void CopiedParameterChangesOnItsOwn()
		{
			ComponentParameter parameter = new ComponentParameter(
				"L", "Length", "L", new PhysicalValue(10, new PhysicalUnit("mm"), 1, 20), null);
			// Copy gives a parameter whose value and title change without touching the original,
			// and a null imperial value stays null.
			ComponentParameter copy = parameter.Copy();
			copy.Value.Number = 5;
			copy.Title = "Width";

			Assert.Equal(10, parameter.Value.Number);
			Assert.Equal("Length", parameter.Title);
			Assert.Equal(20, copy.Value.MaxValue);
			Assert.Null(copy.ImperialValue);
		}

		[Fact]
		public void LocalizedTextIsKeptPerCultureThroughXml()
		{
			// The second German text replaces the first, so the XML holds two Text elements, one
			// each for en-US and de-DE.
			LocalizableString text = new LocalizableString("Length");
			text.AddString("L\u00E4nge", new CultureInfo("de-DE"));
			text.AddString("Laenge", new CultureInfo("de-DE"));

			StringBuilder xml = new StringBuilder();
			using (XmlWriter writer = XmlWriter.Create(xml))
			{
				text.WriteStringToXml(writer, "Title");
			}

			XmlDocument document = new XmlDocument();
			document.LoadXml(xml.ToString());
			Assert.Equal(2, document.SelectNodes("Title/Text").Count);
			LocalizableString read = LocalizableString.CreateLocalizableString(document.DocumentElement);

			Assert.Equal("Length", read.ToString());
			LocalizableString.ActiveCulture = new CultureInfo("de-DE");
			Assert.Equal("Laenge", read.ToString());
		}

		[Fact]
		public void TextOfAnotherCultureStandsInWhereTheActiveOneHasNone()
		{
			// With en-US active and no en-US text, ToString falls back to the first text added;
			// with no text it gives an empty string.
			LocalizableString text = new LocalizableString("Breite", new CultureInfo("de-DE"));
			text.AddString("Width", new CultureInfo("en-GB"));
			Assert.Equal("Breite", text.ToString());
			Assert.Equal("", new LocalizableString().ToString());
		}
	}
}
