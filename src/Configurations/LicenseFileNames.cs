/*
 * Holds the license configuration file name and its signature file name, which appends ".sig" to
 * it.
 */
namespace Lantevan.Lss.Logic.Implementation.Configurations
{
	public static class LicenseFileNames
	{
		public const string Config = "LicenseConfiguration.xml";

		public const string ConfigSignature = Config + ".sig";
	}
}
