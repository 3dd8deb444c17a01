namespace Melradex.Software.Shared.Tools.Localisation.Properties
{
	/// <summary>
	/// The messages of the component manager, in English.
	/// </summary>
	public static class Resources
	{
		/// <summary>
		/// {0}: the configuration file.
		/// </summary>
		public const string Message_100 = "The component library folder is not set or does not exist. Set it in the configuration file \"{0}\".";

		/// <summary>
		/// {0}: the configuration file.
		/// </summary>
		public const string Message_101 = "The component library folder in the configuration file \"{0}\" does not exist.";

		/// <summary>
		/// {0}: the error.
		/// </summary>
		public const string Message_110 = "The component definition could not be written: {0}";

		/// <summary>
		/// {0}: the error.
		/// </summary>
		public const string Message_111 = "A picture of the component definition could not be copied: {0}";

		/// <summary>
		/// {0}: the picture file.
		/// </summary>
		public const string Message_114 = "The file \"{0}\" already exists. Do you want to overwrite it?";

		/// <summary>
		/// {0}: the caption; {1}: the configuration file.
		/// </summary>
		public const string Message_115 = "{0}: the configuration file \"{1}\" could not be saved.";

		/// <summary>
		/// {0}: the unit text.
		/// </summary>
		public const string Message_123 = "The unit \"{0}\" is not known or cannot be converted.";

		/// <summary>
		/// The caption of the messages.
		/// </summary>
		public const string Message_ComponentManager = "Component Manager";
	}
}
