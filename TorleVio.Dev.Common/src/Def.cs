/*
 * Holds program-wide settings as static fields with built-in defaults, plus a constructor that
 * syncs them with an XML configuration file in the given folder. When that file exists, every key
 * in it overwrites the matching static, so building any Def instance changes values that all other
 * code sees. When it does not exist, the file is written with the same defaults and the statics
 * are left alone. SetISBN and GetISBN later reopen the same file for one extra key.
 */
using System;
using System.Drawing;

using System.Configuration;

namespace TorleVio.Dev.Common {
	public class Def {
		public const string		CAPTION              = "外字ザウルス２";
		public const string		ISBN                 = "978-4-1032-0204-2";
		public const char		GAIJI_START_ADDR     = '\uE000';
		public const char 		GAIJI_UNICODE_END_ADDR='\uF8FF';

		/// <summary>
		/// The constructor replaces this from the file by parsing base 16, e.g. "E757" gives
		/// 0xE757.
		/// </summary>
		public static char  	GAIJI_END_ADDR       = '\uE757';	// 秀丸エディタのデフォルトからは ” E757 ”
		public static float 	BW_BRIGHTNESS        = 0.7f;
		public static int		DEFAULT_BITMAPSIZE   = 64;
		public static Point 	TTE_DRAW_CLIP_POINT  = new Point(31, 28);
		public static int		TTEDIT_LOOP_WAIT     = 10;
		public static string 	DEFAULT_MELVAVEL_FILE     = "EUDC.MELVAVEL";
		public static string	DEFAULT_GENERATOR    = "EudcGenerator.exe";
		public static string	MOJIFINDER_PROGRAM   = "none";

		#region コンストラクタ
		string		m_configPath = "";
		public Def(string appPath) {
			m_configPath = appPath + @"\MelvavelConfig.xml";
			ExeConfigurationFileMap configMap = new ExeConfigurationFileMap();
			configMap.ExeConfigFilename = m_configPath;
			Configuration Config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
			if (System.IO.File.Exists(configMap.ExeConfigFilename)) {
				string st = "";
				// No key is checked for presence and no parse error is caught, so a file lacking
				// any of these keys or holding a malformed value makes the constructor throw.
				st = Config.AppSettings.Settings["GAIJI_END_ADDR"].Value;
				GAIJI_END_ADDR = (char)Convert.ToInt32(st, 16);
				st = Config.AppSettings.Settings["BW_BRIGHTNESS"].Value;
				// Written as "0.7", so read in the invariant culture, whatever the current one's
				// decimal separator.
				BW_BRIGHTNESS = float.Parse(st, System.Globalization.CultureInfo.InvariantCulture);
				st = Config.AppSettings.Settings["DEFAULT_BITMAPSIZE"].Value;
				DEFAULT_BITMAPSIZE = int.Parse(st);
				string work = Config.AppSettings.Settings["TTE_DRAW_CLIP_POINT"].Value;
				// Expects "x, y"; e.g. "31, 28" splits into "31" and " 28", which are trimmed to
				// the point (31, 28).
				string[] wk = work.Split(',');
				int x = int.Parse(wk[0].Trim());
				int y = int.Parse(wk[1].Trim());
				TTE_DRAW_CLIP_POINT = new Point(x,y);
				st = Config.AppSettings.Settings["TTEDIT_LOOP_WAIT"].Value;
				TTEDIT_LOOP_WAIT = int.Parse(st);
				st = Config.AppSettings.Settings["DEFAULT_MELVAVEL_FILE"].Value;
				DEFAULT_MELVAVEL_FILE = st;
				st = Config.AppSettings.Settings["DEFAULT_GENERATOR"].Value;
				DEFAULT_GENERATOR = st;
				st = Config.AppSettings.Settings["MOJIFINDER_PROGRAM"].Value;
				MOJIFINDER_PROGRAM = st;
			} else {
				// These strings match the field initializers, so a freshly written file reproduces
				// the current defaults.
				Config.AppSettings.Settings.Add("GAIJI_END_ADDR", "E757");
				Config.AppSettings.Settings.Add("BW_BRIGHTNESS", "0.7");
				Config.AppSettings.Settings.Add("DEFAULT_BITMAPSIZE", "64");
				Config.AppSettings.Settings.Add("TTE_DRAW_CLIP_POINT", "31, 28");
				Config.AppSettings.Settings.Add("TTEDIT_LOOP_WAIT", "10");
				Config.AppSettings.Settings.Add("DEFAULT_MELVAVEL_FILE", "EUDC.MELVAVEL");
				Config.AppSettings.Settings.Add("DEFAULT_GENERATOR", "EudcGenerator.exe");
				Config.AppSettings.Settings.Add("MOJIFINDER_PROGRAM", "none");
				Config.Save();
			}
		}
		#endregion

		#region デフォルト定義
		/// <summary>
		/// True only when code begins with the ISBN constant, so a longer string with that prefix
		/// still passes; a null code throws.
		/// </summary>
		public static bool isLicense(string code) {
			return (0 == code.IndexOf (ISBN));
		}
		/// <summary>
		/// Does nothing until the constructor has created the file. Remove then Add replaces an
		/// earlier value instead of adding a duplicate key, and any failure while saving is
		/// swallowed.
		/// </summary>
		public void SetISBN(string code) {
			if (System.IO.File.Exists(m_configPath)) {
				ExeConfigurationFileMap configMap = new ExeConfigurationFileMap();
				configMap.ExeConfigFilename = m_configPath;
				Configuration Config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
				try {
					Config.AppSettings.Settings.Remove("ISBN");
					Config.AppSettings.Settings.Add("ISBN", code);
					Config.Save();
				} catch (System.Exception) {}
			}
		}
		/// <summary>
		/// Returns an empty string when the file is missing or the lookup of the ISBN key fails,
		/// since that failure is caught.
		/// </summary>
		public string GetISBN() {
			if (System.IO.File.Exists(m_configPath)) {
				ExeConfigurationFileMap configMap = new ExeConfigurationFileMap();
				configMap.ExeConfigFilename = m_configPath;
				Configuration Config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
				try {
					return Config.AppSettings.Settings["ISBN"].Value;
				} catch (System.Exception) {}
			}
			return "";
		}
		#endregion
	}
}
