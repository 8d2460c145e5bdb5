/*
 * Static settings that init fills from AppSettings; the messenger connection, the upload size
 * check and the admin test read them, so init must run before any of those.
 */
namespace GroupCommServer
{
	using System;
	using System.Configuration;

	/// <summary>
	/// The settings of the exe's App.config.
	/// </summary>
	public class ServerConfig
	{
		public static String MSNHost;
		public static int MSNPort;
		public static String[] Admins;
		public static int MaxFileSize;

		public static void init()
		{
			MSNHost=ConfigurationManager.AppSettings["MSNHost"];
			MSNPort=Utils.toInt(ConfigurationManager.AppSettings["MSNPort"],1863);
			Admins=ConfigurationManager.AppSettings["Admins"].Split(',');
			MaxFileSize=Utils.toInt(ConfigurationManager.AppSettings["MaxFileSize"],0);
		}
	}
}
