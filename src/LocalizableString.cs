namespace Melradex.Software.Cad.ComponentManager
{
	using System.Collections.Generic;
	using System.Globalization;
	using System.Xml;

	/// <summary>
	/// A text held once per culture; read and written under <see cref="ActiveCulture" />.
	/// </summary>
	public class LocalizableString
	{
		private readonly Dictionary<CultureInfo, string> _texts = new Dictionary<CultureInfo, string>();

		/// <summary>
		/// The culture whose text is read and written; a program sets it from Config.UserCulture.
		/// </summary>
		public static CultureInfo ActiveCulture { get; set; } = CultureInfo.CurrentUICulture;

		/// <summary>
		/// </summary>
		public LocalizableString()
		{
		}

		/// <summary>
		/// </summary>
		/// <param name="text">The text of the active culture.</param>
		public LocalizableString(string text)
			: this(text, ActiveCulture)
		{
		}

		/// <summary>
		/// </summary>
		/// <param name="text"></param>
		/// <param name="culture"></param>
		public LocalizableString(string text, CultureInfo culture)
		{
			AddString(text, culture);
		}

		/// <summary>
		/// Sets or replaces the text of one culture; the texts of other cultures stay.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="culture"></param>
		public void AddString(string text, CultureInfo culture)
		{
			_texts[culture] = text;
		}

		/// <summary>
		/// The text of the active culture; where it has none, the first text held; else "".
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string text;

			if (_texts.TryGetValue(ActiveCulture, out text))
			{
				return text;
			}

			foreach (string first in _texts.Values)
			{
				return first;
			}

			return "";
		}

		/// <summary>
		/// Writes one element with a Text child for each culture.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="elementName"></param>
		public void WriteStringToXml(XmlWriter writer, string elementName)
		{
			writer.WriteStartElement(elementName);

			foreach (KeyValuePair<CultureInfo, string> text in _texts)
			{
				writer.WriteStartElement("Text");
				writer.WriteAttributeString("Culture", text.Key.Name);
				writer.WriteString(text.Value);
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads an element that <see cref="WriteStringToXml" /> wrote, with every culture.
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static LocalizableString CreateLocalizableString(XmlNode node)
		{
			LocalizableString localizableString = new LocalizableString();

			foreach (XmlNode text in node.SelectNodes("Text"))
			{
				localizableString.AddString(
					text.InnerText, new CultureInfo(text.Attributes.GetNamedItem("Culture").InnerText));
			}

			return localizableString;
		}
	}
}
