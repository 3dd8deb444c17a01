namespace Melradex.Software.Cad.ComponentManager
{
	using System.Reflection;

	/// <summary>
	/// </summary>
	public class Version
	{
		/// <summary>
		/// </summary>
		public const int REVISION = 379;

		/// <summary>
		/// </summary>
		public const string REVISIONSTR = "379";

		/// <summary>
		/// </summary>
		public const string AUTOVERSION = "1.03.79";

		/// <summary>
		/// </summary>
		public const string SVNVERSION = "r379-dev";

		/// <summary>
		/// </summary>
		public const string DATE = "6.1.2016";

		/// <summary>
		/// </summary>
		public const string DAYNUMBER = "16006";

		/// <summary>
		/// </summary>
		public const string YEAR = "2016";

		/// <summary>
		/// </summary>
		public const int MODIFIED = 0;

		/// <summary>
		/// 
		/// </summary>
		public static int Major
		{
			get
			{
				// Comes from the assembly version at runtime, not from the constants above.
				return Assembly.GetExecutingAssembly().GetName().Version.Major;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public static int Minor
		{
			get
			{
				return Assembly.GetExecutingAssembly().GetName().Version.Minor;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public static string VersionString
		{
			get
			{
				return Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}
	}
}
