/*
 * Checks natural string ordering and saving and reloading of the configuration. It also checks the
 * error raised for a missing library folder, the fallback of the user culture and the version
 * values.
 */
namespace Melradex.Software.Cad.ComponentManager.Tests
{
	using System;
	using System.IO;

	using Xunit;

	/// <summary>
	/// Natural order, the configuration and the version.
	/// </summary>
	public class SupportTests
	{
		[Fact]
		public void StringsSortNaturally()
		{
			NaturalStringComparer comparer = new NaturalStringComparer();
			// The expected order puts null first and then compares without case. Digit runs
			// compare by value (7 < 9 < 10), a007 comes ahead of a7, a digit comes before a
			// letter, and '_' comes before letters.
			string[] texts = { "a10", "a9", "_z", "A1b", "a007", "a7", "ab", "a1a", null };
			Array.Sort(texts, comparer);
			Assert.Equal(new[] { null, "_z", "a1a", "A1b", "a007", "a7", "a9", "a10", "ab" }, texts);
			// Arguments that are not strings compare as equal.
			Assert.Equal(0, comparer.Compare(3, ""));
			Assert.Equal(0, NaturalStringComparer.NaturalCompare("abc", "ABC"));
			Assert.True(NaturalStringComparer.NaturalCompare("a-1", "ab") < 0);
			Assert.True(NaturalStringComparer.NaturalCompare("x10y", "x10") > 0);
		}

		[Fact]
		public void ConfigurationIsSavedAndLoadedBack()
		{
			using (TestLibrary library = new TestLibrary())
			{
				Config config = new Config().Default;
				config.libraryPath = library.Folder.FullName;
				// The three-letter code "ger" maps to de-DE.
				config.language = "ger";
				config.Save();

				Config loaded = Config.Load();
				Assert.Equal(library.Folder.FullName, loaded.LibraryPath.FullName);
				Assert.Equal("de-DE", loaded.UserCulture.Name);
			}
		}

		[Fact]
		public void MissingLibraryFolderNamesTheConfigurationFile()
		{
			Config config = new Config().Default;
			config.libraryPath = Path.Combine(Path.GetTempPath(), "cm-missing-" + Guid.NewGuid());
			config.Save();

			ApplicationException loading = Assert.Throws<ApplicationException>(() => Config.Load());
			// Both loading and reading LibraryPath name the configuration file, which lies in a
			// CONFIG folder.
			Assert.Contains(Path.Combine("CONFIG", "MelradexCompMgrConfig.xml"), loading.Message);
			ApplicationException reading = Assert.Throws<ApplicationException>(() => config.LibraryPath);
			Assert.Contains(Path.Combine("CONFIG", "MelradexCompMgrConfig.xml"), reading.Message);
		}

		[Theory]
		[InlineData("fr-FR", "fr-FR")]
		[InlineData("de", "en-US")]
		[InlineData("no such culture", "en-US")]
		[InlineData(null, "en-US")]
		public void UserCultureFallsBackToEnglish(string language, string culture)
		{
			// A full culture name is kept; a neutral name such as "de", an unknown name or null
			// falls back to en-US.
			Assert.Equal(culture, new Config { language = language }.UserCulture.Name);
		}

		[Fact]
		public void VersionComesFromTheAssembly()
		{
			// AUTOVERSION pads the minor number to two digits, while VersionString has four
			// unpadded parts.
			Assert.Equal("1.03.79", ComponentManager.Version.AUTOVERSION);
			Assert.Equal(1, ComponentManager.Version.Major);
			Assert.Equal(3, ComponentManager.Version.Minor);
			Assert.Equal("1.3.79.0", ComponentManager.Version.VersionString);
		}
	}
}
