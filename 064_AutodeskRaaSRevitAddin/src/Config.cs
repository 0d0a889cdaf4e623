/*
 * Reads the add-in's settings from the appSettings section of the configuration file that sits
 * beside the add-in assembly. When a key is absent or blank it falls back to built-in endpoints
 * and a 600 timeout. Each property opens the configuration again through CurrentConfig, so edits
 * to the file show up on the next read. It also checks for a per-build stamp file to tell whether
 * this build has run before, maps a numeric language index to a culture code, and declares the
 * add-in's exception types.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Autodesk.RaaS.RevitAddin
{
	internal static class Config
	{
		#region pro
		/// <summary>
		/// Fallback endpoints, used when the matching appSettings key is missing, empty or
		/// whitespace; WebSiteUrl also feeds the help link built in MSG.ShowConnectionFailure.
		/// </summary>
		private const string ServiceUrl_PRO = "https://render.service.example"; 

		private const string StorageLocation_PRO = "https://api.service.example";

		private const string WebSiteUrl_PRO = "https://web.service.example";

		private const string AccountUrl_PRO = "https://accounts.service.example";

		#endregion

		private const int Default_Timeout = 600;


		internal static string ServiceUrl
		{
			get
			{
				string val = getAppSettingValue(@"RenderServiceUrl");

				if (string.IsNullOrWhiteSpace(val))//default
					val = ServiceUrl_PRO;

				return val;
			}
		}

		internal static string WebSiteUrl
		{
			get
			{
				string val = getAppSettingValue(@"NeonWebSiteUrl");

				if (string.IsNullOrWhiteSpace(val))//default
					val = WebSiteUrl_PRO;

				return val;
			}
		}

		internal static int DftTimeout
		{
			get
			{
				int timeout = Default_Timeout;
				string val = getAppSettingValue(@"DefaultTimeout");

				if (!string.IsNullOrWhiteSpace(val))
					int.TryParse(val, out timeout);

				return timeout;
			}
		}

		internal static string AccountUrl
		{
			get
			{
				string val = getAppSettingValue(@"AccountUrl");

				if (string.IsNullOrWhiteSpace(val))
					val = AccountUrl_PRO;

				return val;
			}
		}

		internal static bool DeployForProduction
		{
			get
			{ 
				string val = getAppSettingValue(@"DeployForProduction");

				// Only the exact string "0" turns production off; a missing key, "false" or any
				// other text all give true.
				if (val != null && val == "0")
					return false;
				else
					return true;
			}

		}

		private static System.Configuration.Configuration CurrentConfig
		{
			get
			{
				// OpenExeConfiguration given this path opens the file of that name with .config
				// appended, so settings come from the add-in's own config rather than the host
				// process's.
				string path = Assembly.GetExecutingAssembly().Location;

				return ConfigurationManager.OpenExeConfiguration(path);
			}
		}

		private static string getAppSettingValue(string key)
		{
			KeyValueConfigurationElement element = CurrentConfig.AppSettings.Settings[key];

			// A missing key gives null, and every caller treats null the same as an empty value.
			return element != null ? element.Value : null;
		}
			
		/// <summary>
		/// Returns true when no stamp file exists for the current build and hands back its path so
		/// a caller can create it; if the folder cannot be created it reports a first run with a
		/// null path.
		/// </summary>
		internal static bool CheckFirstExperience(out string appStampFile)
		{
			string localAppData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
			string localAppAutodeskFolder = System.IO.Path.Combine(localAppData, "RaaSForRevitAddin");
			try
			{
				if (!Directory.Exists(localAppAutodeskFolder))
					Directory.CreateDirectory(localAppAutodeskFolder);
			}
			catch (System.Exception)
			{
				appStampFile = null;
				return true;
			}

			string assemblyPath = Assembly.GetExecutingAssembly().Location;
			// The stamp file is named after the assembly's last-write ticks, so replacing the DLL
			// with a newer build gives a new name and makes the next call return true again, while
			// repeated runs of the same build find the same file.
			long lastWriteTime = File.GetLastWriteTime(assemblyPath).Ticks;

			appStampFile = Path.Combine(localAppAutodeskFolder, lastWriteTime.ToString());

			if (File.Exists(appStampFile))
				return false;

			return true;
		}

		internal static int LanguageType { get; set; }

		internal static string GetLanguage()
		{
			// Indexes 0 to 14 map onto these 15 codes; any other LanguageType, including
			// negatives, falls back to the first entry.
			string[] langCodes = { "en-us", "de", "es", "fr", "it", "nl", "zh-cn", "zh-tw", "ja", "ko", "ru", "cs", "pl", "hu", "pt-br" };

			if (LanguageType < 0 || LanguageType > 14)
			{
				return langCodes[0];
			}
			else
			{
				return langCodes[LanguageType];
			}
		}
	}

	/// <summary>
	/// Exception types raised elsewhere in the add-in; each offers the three usual constructors
	/// plus the protected serialization constructor that [Serializable] exceptions use for
	/// deserialization.
	/// </summary>
	[Serializable]
	public class AuthenticationException : Exception
	{
		public AuthenticationException() : base() { }
		public AuthenticationException(string errMsg) : base(errMsg) { }
		public AuthenticationException(string errMsg, Exception innerException) : base(errMsg, innerException) { }
		[Obsolete("SYSLIB0051")]
		protected AuthenticationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public class UploadException : Exception
	{
		public UploadException() : base() { }
		public UploadException(string errMsg) : base(errMsg) { }
		public UploadException(string errMsg, Exception innerException) : base(errMsg, innerException) { }
		[Obsolete("SYSLIB0051")]
		protected UploadException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public class QuotaUnavailableException : Exception
	{
		public QuotaUnavailableException() : base() { }
		public QuotaUnavailableException(string errMsg) : base(errMsg) { }
		public QuotaUnavailableException(string errMsg, Exception innerException) : base(errMsg, innerException) { }
		[Obsolete("SYSLIB0051")]
		protected QuotaUnavailableException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
	
	[Serializable]
	public class NitrogenException : Exception
	{
		public NitrogenException() : base() { }
		public NitrogenException(string errMsg) : base(errMsg) { }
		public NitrogenException(string errMsg, Exception innerException) : base(errMsg, innerException) { }
		[Obsolete("SYSLIB0051")]
		protected NitrogenException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public class NetWorkException : Exception
	{
		public NetWorkException() : base() { }
		public NetWorkException(string errMsg) : base(errMsg) { }
		public NetWorkException(string errMsg, Exception innerException) : base(errMsg, innerException) { }
		[Obsolete("SYSLIB0051")]
		protected NetWorkException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
