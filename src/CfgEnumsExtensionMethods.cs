/*
 * Converts between the configuration enums and their string forms: service types, connection type
 * IDs, tree item types, search canvas app types and client languages. Each conversion is a
 * standalone switch or a chain of exact, case-sensitive string comparisons, with no shared state.
 * Each returns a fixed fallback instead of throwing when its input is null or unknown. The
 * fallbacks differ from method to method, so a value converted one way and back can change, as the
 * "sh" and "zf" languages do.
 */
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.config
{
	public static class CfgEnumsExtensionMethods
	{
		/// <summary>
		/// The SearchCanvasAppType receiver is ignored; only the object argument counts. A string
		/// is parsed as a decimal integer and a boxed int is unboxed. Anything else, including null
		/// or a boxed long, keeps the fallback 1. The number is cast unchanged, so "7" yields the
		/// enum value 7 whatever members exist, while "abc" logs a warning and yields 1.
		/// </summary>
		public static SearchCanvasAppType Parse(this SearchCanvasAppType dummy, object CanvasAppType)
		{
			int typeNumber = 1;
			if (CanvasAppType is string)
			{
				// TryParse sets typeNumber to 0 when it fails, so the fallback 1 is set again.
				if (!int.TryParse((string)CanvasAppType, out typeNumber))
				{
					typeNumber = 1;
					Log.Warn("Conversion to SearchCanvasAppType failed: " + CanvasAppType);
				}
			}
			else if (CanvasAppType is int)
			{
				typeNumber = (int)CanvasAppType;
			}
			return (SearchCanvasAppType)typeNumber;
		}
		/// <summary>
		/// NWBC maps to R3, and any value outside the four listed ones also maps to R3.
		/// ToServiceType(NwbcConnectionTypeID) reverses this mapping for these four members.
		/// </summary>
		public static NwbcConnectionTypeID ToCfgConnectionType(this LandscapeServiceType x)
		{
			switch (x)
			{
			case LandscapeServiceType.SAPGUI:
				return NwbcConnectionTypeID.SAPGUI;
			case LandscapeServiceType.NWBC:
				return NwbcConnectionTypeID.R3;
			case LandscapeServiceType.PORTAL:
				return NwbcConnectionTypeID.PortalSuite;
			case LandscapeServiceType.FIORI:
				return NwbcConnectionTypeID.FIORI;
			default:
				return NwbcConnectionTypeID.R3;
			}
		}
		/// <summary>
		/// "Connection", null and any other text give UNKOWN, because the comparison is exact and
		/// case-sensitive.
		/// </summary>
		public static SapLogonTreeTypeID ToSapLogonTreeType(this string text)
		{
			if (text != null)
			{
				if (text == "connection")
				{
					return SapLogonTreeTypeID.CONNECTION;
				}
				if (text == "sapshortcut")
				{
					return SapLogonTreeTypeID.SHORTCUT;
				}
				if (text == "link")
				{
					return SapLogonTreeTypeID.LINK;
				}
			}
			return SapLogonTreeTypeID.UNKOWN;
		}
		/// <summary>
		/// An unknown or null name falls back to SAPGUI, while the enum overload below falls back
		/// to NWBC. So lower-case "nwbc" yields SAPGUI here.
		/// </summary>
		public static LandscapeServiceType ToServiceType(this string text)
		{
			if (text != null)
			{
				if (text == "SAPGUI")
				{
					return LandscapeServiceType.SAPGUI;
				}
				if (text == "NWBC")
				{
					return LandscapeServiceType.NWBC;
				}
				if (text == "PORTAL")
				{
					return LandscapeServiceType.PORTAL;
				}
				if (text == "FIORI")
				{
					return LandscapeServiceType.FIORI;
				}
			}
			return LandscapeServiceType.SAPGUI;
		}
		public static LandscapeServiceType ToServiceType(this NwbcConnectionTypeID x)
		{
			switch (x)
			{
			case NwbcConnectionTypeID.SAPGUI:
				return LandscapeServiceType.SAPGUI;
			case NwbcConnectionTypeID.R3:
				return LandscapeServiceType.NWBC;
			case NwbcConnectionTypeID.PortalSuite:
				return LandscapeServiceType.PORTAL;
			case NwbcConnectionTypeID.FIORI:
				return LandscapeServiceType.FIORI;
			default:
				return LandscapeServiceType.NWBC;
			}
		}
		/// <summary>
		/// ToConnectionType and ToConnectionTypeID map the four members one to one by name and send
		/// any other value to R3. A round trip therefore leaves each of the four unchanged.
		/// </summary>
		public static ConnectionType ToConnectionType(this NwbcConnectionTypeID x)
		{
			switch (x)
			{
			case NwbcConnectionTypeID.PortalSuite:
				return ConnectionType.PortalSuite;
			case NwbcConnectionTypeID.R3:
				return ConnectionType.R3;
			case NwbcConnectionTypeID.SAPGUI:
				return ConnectionType.SAPGUI;
			case NwbcConnectionTypeID.FIORI:
				return ConnectionType.FIORI;
			default:
				return ConnectionType.R3;
			}
		}
		public static NwbcConnectionTypeID ToConnectionTypeID(this ConnectionType x)
		{
			switch (x)
			{
			case ConnectionType.PortalSuite:
				return NwbcConnectionTypeID.PortalSuite;
			case ConnectionType.R3:
				return NwbcConnectionTypeID.R3;
			case ConnectionType.SAPGUI:
				return NwbcConnectionTypeID.SAPGUI;
			case ConnectionType.FIORI:
				return NwbcConnectionTypeID.FIORI;
			default:
				return NwbcConnectionTypeID.R3;
			}
		}
		/// <summary>
		/// The code must match exactly, so "DE", "de-DE", null and "auto" all yield auto. The
		/// culture names returned for sh and zf ("sr" and "zh-Hant") are not accepted here, so
		/// reading them back yields auto.
		/// </summary>
		public static NwbcClientLanguage ToNwbcClientLanguage(this string x)
		{
			if (x != null)
			{
				switch (x)
				{
				case "en":
					return NwbcClientLanguage.en;
				case "ar":
					return NwbcClientLanguage.ar;
				case "auto":
					return NwbcClientLanguage.auto;
				case "bg":
					return NwbcClientLanguage.bg;
				case "ca":
					return NwbcClientLanguage.ca;
				case "cs":
					return NwbcClientLanguage.cs;
				case "da":
					return NwbcClientLanguage.da;
				case "de":
					return NwbcClientLanguage.de;
				case "el":
					return NwbcClientLanguage.el;
				case "es":
					return NwbcClientLanguage.es;
				case "et":
					return NwbcClientLanguage.et;
				case "fi":
					return NwbcClientLanguage.fi;
				case "fr":
					return NwbcClientLanguage.fr;
				case "he":
					return NwbcClientLanguage.he;
				case "hr":
					return NwbcClientLanguage.hr;
				case "hu":
					return NwbcClientLanguage.hu;
				case "it":
					return NwbcClientLanguage.it;
				case "ja":
					return NwbcClientLanguage.ja;
				case "ko":
					return NwbcClientLanguage.ko;
				case "lt":
					return NwbcClientLanguage.lt;
				case "lv":
					return NwbcClientLanguage.lv;
				case "nl":
					return NwbcClientLanguage.nl;
				case "no":
					return NwbcClientLanguage.no;
				case "pl":
					return NwbcClientLanguage.pl;
				case "pt":
					return NwbcClientLanguage.pt;
				case "ro":
					return NwbcClientLanguage.ro;
				case "ru":
					return NwbcClientLanguage.ru;
				case "sh":
					return NwbcClientLanguage.sh;
				case "sk":
					return NwbcClientLanguage.sk;
				case "sl":
					return NwbcClientLanguage.sl;
				case "sv":
					return NwbcClientLanguage.sv;
				case "th":
					return NwbcClientLanguage.th;
				case "tr":
					return NwbcClientLanguage.tr;
				case "uk":
					return NwbcClientLanguage.uk;
				case "zf":
					return NwbcClientLanguage.zf;
				case "zh":
					return NwbcClientLanguage.zh;
				case "vi":
					return NwbcClientLanguage.vi;
				case "hi":
					return NwbcClientLanguage.hi;
				}
			}
			return NwbcClientLanguage.auto;
		}
		/// <summary>
		/// Most codes pass through unchanged, but sh becomes "sr" and zf becomes "zh-Hant". auto
		/// and any unlisted value return the literal "auto" rather than a culture name.
		/// </summary>
		public static string NwbcClientLanguageToDotNetLanguage(this NwbcClientLanguage x)
		{
			switch (x)
			{
			case NwbcClientLanguage.en:
				return "en";
			case NwbcClientLanguage.ar:
				return "ar";
			case NwbcClientLanguage.bg:
				return "bg";
			case NwbcClientLanguage.ca:
				return "ca";
			case NwbcClientLanguage.cs:
				return "cs";
			case NwbcClientLanguage.da:
				return "da";
			case NwbcClientLanguage.de:
				return "de";
			case NwbcClientLanguage.el:
				return "el";
			case NwbcClientLanguage.es:
				return "es";
			case NwbcClientLanguage.et:
				return "et";
			case NwbcClientLanguage.fi:
				return "fi";
			case NwbcClientLanguage.fr:
				return "fr";
			case NwbcClientLanguage.he:
				return "he";
			case NwbcClientLanguage.hr:
				return "hr";
			case NwbcClientLanguage.hu:
				return "hu";
			case NwbcClientLanguage.it:
				return "it";
			case NwbcClientLanguage.ja:
				return "ja";
			case NwbcClientLanguage.ko:
				return "ko";
			case NwbcClientLanguage.lt:
				return "lt";
			case NwbcClientLanguage.lv:
				return "lv";
			case NwbcClientLanguage.nl:
				return "nl";
			case NwbcClientLanguage.no:
				return "no";
			case NwbcClientLanguage.pl:
				return "pl";
			case NwbcClientLanguage.pt:
				return "pt";
			case NwbcClientLanguage.ro:
				return "ro";
			case NwbcClientLanguage.ru:
				return "ru";
			case NwbcClientLanguage.sh:
				return "sr";
			case NwbcClientLanguage.sk:
				return "sk";
			case NwbcClientLanguage.sl:
				return "sl";
			case NwbcClientLanguage.sv:
				return "sv";
			case NwbcClientLanguage.th:
				return "th";
			case NwbcClientLanguage.tr:
				return "tr";
			case NwbcClientLanguage.uk:
				return "uk";
			case NwbcClientLanguage.zf:
				return "zh-Hant";
			case NwbcClientLanguage.zh:
				return "zh";
			case NwbcClientLanguage.vi:
				return "vi";
			case NwbcClientLanguage.hi:
				return "hi";
			default:
				return "auto";
			}
		}
	}
}
