namespace Melradex.Software.Cad.ComponentManager
{
	using System;
	using System.Globalization;

	using Melradex.Software.Shared.Tools.Localisation.Properties;

	/// <summary>
	/// A number with a unit and an optional minimum and maximum.
	/// </summary>
	public class PhysicalValue
	{
		private PhysicalUnit _unit;

		/// <summary>
		/// </summary>
		public double Number { get; set; }

		/// <summary>
		/// NaN where no minimum is set.
		/// </summary>
		public double MinValue { get; set; }

		/// <summary>
		/// NaN where no maximum is set.
		/// </summary>
		public double MaxValue { get; set; }

		/// <summary>
		/// Setting another unit converts Number, MinValue and MaxValue into it; where the two units
		/// have no factor the numbers stay.
		/// </summary>
		public PhysicalUnit Unit
		{
			get
			{
				return _unit;
			}

			set
			{
				double factor;

				if (_unit != null && PhysicalUnit.ConvertFactor(_unit, value, out factor))
				{
					Number *= factor;
					MinValue *= factor;
					MaxValue *= factor;
				}

				_unit = value;
			}
		}

		/// <summary>
		/// The text of <see cref="ToString" />; set from such a text, whose unit, if any, is
		/// converted into this value's unit.
		/// </summary>
		public string Value
		{
			get
			{
				return ToString();
			}

			set
			{
				string text = value.Trim();
				int space = text.IndexOf(' ');
				double number = double.Parse(space < 0 ? text : text.Substring(0, space), CultureInfo.CurrentCulture);

				if (space >= 0)
				{
					double factor;
					string unit = text.Substring(space + 1);

					if (!PhysicalUnit.ConvertFactor(new PhysicalUnit(unit), Unit, out factor))
					{
						throw new ApplicationException(string.Format(Resources.Message_123, unit.Trim()));
					}

					number *= factor;
				}

				Number = number;
			}
		}

		/// <summary>
		/// </summary>
		/// <param name="number"></param>
		/// <param name="unit"></param>
		public PhysicalValue(double number, PhysicalUnit unit)
			: this(number, unit, double.NaN, double.NaN)
		{
		}

		/// <summary>
		/// </summary>
		/// <param name="number"></param>
		/// <param name="unit"></param>
		/// <param name="minValue"></param>
		/// <param name="maxValue"></param>
		public PhysicalValue(double number, PhysicalUnit unit, double minValue, double maxValue)
		{
			Number = number;
			MinValue = minValue;
			MaxValue = maxValue;
			_unit = unit;
		}

		/// <summary>
		/// The number in the current culture and the unit's sign, e.g. "0.5 mm".
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string sign = Unit.ToString();

			if (sign.Length == 0)
			{
				return Number.ToString(CultureInfo.CurrentCulture);
			}

			return Number.ToString(CultureInfo.CurrentCulture) + " " + sign;
		}
	}
}
