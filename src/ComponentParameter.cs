/*
 * Describes one parameter with a localizable title, an optional symbol, and separate SI and
 * imperial values; SiMode decides which of the two Value reads and writes. The constructors record
 * which values exist in UnitFlag and choose the starting mode. Copy makes an independent instance
 * with new value objects.
 */
namespace Melradex.Software.Cad.ComponentManager
{
	/// <summary>
	/// </summary>
	public class ComponentParameter
	{
		private LocalizableString _title;

		/// <summary>
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// </summary>
		public LocalizableString LocalizableTitle
		{
			get
			{
				return _title;
			}

			set
			{
				_title = value;
			}
		}

		/// <summary>
		/// </summary>
		public string Title
		{
			get
			{
				return _title.ToString();
			}

			set
			{
				_title.AddString(value, LocalizableString.ActiveCulture);
			}
		}

		/// <summary>
		/// </summary>
		public string Symbol { get; set; }

		/// <summary>
		/// </summary>
		public string Name
		{
			get
			{
				if (string.IsNullOrEmpty(Symbol))
				{
					return Title;
				}

				// With a symbol the name reads, for example, Width (b); without one it is the
				// title alone.
				return Title + " (" + Symbol + ")";
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public PhysicalValue SiValue { get; set; }

		/// <summary>
		/// 
		/// </summary>
		public PhysicalValue ImperialValue { get; set; }

		/// <summary>
		/// 
		/// </summary>
		public UnitFlag UnitFlag { get; set; }

		/// <summary>
		/// 
		/// </summary>
		public bool SiMode { get; set; }

		/// <summary>
		/// </summary>
		public PhysicalValue Value
		{
			get
			{
				if (SiMode)
				{
					return SiValue;
				}

				return ImperialValue;
			}

			set
			{
				// A write goes only to the value of the current mode; the other value stays as it
				// was.
				if (SiMode)
				{
					SiValue = value;
				}
				else
				{
					ImperialValue = value;
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="id"></param>
		public ComponentParameter(string id)
			: this(id, id, "", new PhysicalValue(0, new PhysicalUnit("")), new PhysicalValue(0, new PhysicalUnit("")))
		{
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="id"></param>
		/// <param name="title"></param>
		/// <param name="symbol"></param>
		/// <param name="siValue"></param>
		/// <param name="imperialValue"></param>
		public ComponentParameter(string id, string title, string symbol, PhysicalValue siValue, PhysicalValue imperialValue)
			: this(id, new LocalizableString(title, LocalizableString.ActiveCulture), symbol, siValue, imperialValue)
		{
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="id"></param>
		/// <param name="title"></param>
		/// <param name="symbol"></param>
		/// <param name="siValue"></param>
		/// <param name="imperialValue"></param>
		public ComponentParameter(string id, LocalizableString title, string symbol, PhysicalValue siValue, PhysicalValue imperialValue)
		{
			Id = id;
			_title = title;
			Symbol = symbol;
			SiValue = siValue;
			ImperialValue = imperialValue;

			// SI is the default. An imperial value switches to imperial mode and an SI value
			// switches back, so SI wins when both are given; for example, only an imperial value
			// gives flag Imperial and SiMode false.
			SiMode = true;

			if (imperialValue != null)
			{
				this.UnitFlag |= UnitFlag.Imperial;
				SiMode = false;
			}

			if (siValue != null)
			{
				this.UnitFlag |= UnitFlag.Si;
				SiMode = true;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public ComponentParameter Copy()
		{
			PhysicalValue siValue = null;
			PhysicalValue imperialValue = null;

			if (SiValue != null)
			{
				// The new values keep number, unit and limits, so edits to the copy's values don't
				// reach the original.
				siValue = new PhysicalValue(
					SiValue.Number, SiValue.Unit, SiValue.MinValue, SiValue.MaxValue);
			}

			if (ImperialValue != null)
			{
				imperialValue = new PhysicalValue(
					ImperialValue.Number, ImperialValue.Unit, ImperialValue.MinValue, ImperialValue.MaxValue);
			}

			// The copy's mode comes from the constructor rules, not from this instance's SiMode,
			// and its title is rebuilt from Title's text under the active culture.
			return new ComponentParameter(Id, Title, Symbol, siValue, imperialValue);
		}
	}
}
