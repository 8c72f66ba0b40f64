/*
 * Holds the display texts for the supported devices: brand codes, a model name per brand for six
 * device kinds, numeric device-type IDs, and firmware-version messages. The logo field picks the
 * brand, and the Get*Name methods turn a brand code into a model name. The *_Sur messages are
 * built once, when the type is initialized, from the logo value at that moment. Later changes to
 * logo do not update them.
 */
using LanleVio.DAL;

namespace LanleVio.Util
{
    class StringUtil
    {
        /// <summary>
        /// Brand codes from 1 to 5, compared against the logo argument of the Get*Name methods.
        /// </summary>
        public static int MELDARIA = 1;
        public static int BRIDEFEN = 2;
        public static int FOX = 3;
        public static int TORDEDEX = 4;
        public static int OEM = 5;

        /// <summary>
        /// Static initializers run in textual order, so logo and the name fields above must stay
        /// declared before the *_Sur strings that read them, or those strings would see null names.
        /// </summary>
        public static int logo = OEM;

        public static string CONN_FIRST = "Please connect the device first !";

        /// <summary>
        /// Each device kind has one name per brand code, grouped so each Get*Name method picks from
        /// one group.
        /// </summary>
        public static string MELDARIA_A8 = "M-8080D";
        public static string BRIDEFEN_A8 = "DZ-MATRIX";
        public static string FOX_A8 = "MPX-4088";
        public static string TORDEDEX_A8 = "TMX-808A";
        public static string OEM_A8 = "MATRIX A8";

        public static string MELDARIA_RPM200 = "M-800RM";
        public static string OEM_RPM200 = "RPM-200";
        public static string BRIDEFEN_RPM200 = "DZ-MICDESK";
        public static string FOX_RPM200 = "MPX-400MIC";
        public static string TORDEDEX_RPM200 = "TMX-200RPM";

        public static string MELDARIA_RVA200 = "M-802RC";
        public static string OEM_RVA200 = "RVA-200";
        public static string BRIDEFEN_RVA200 = "DZ-CTL2OUT";
        public static string FOX_RVA200 = "MPX-430VS";
        public static string TORDEDEX_RVA200 = "TMX-200RVA";

        public static string MELDARIA_RVC1000 = "M-800RC";
        public static string OEM_RVC1000 = "RVC-1000";
        public static string BRIDEFEN_RVC1000 = "DZ-CTL";
        public static string FOX_RVC1000 = "MPX-420V";
        public static string TORDEDEX_RVC1000 = "TMX-1000RVC";

        public static string MELDARIA_RC100D = "M-800RCT";
        public static string OEM_RC100D = "RVC-100D";
        public static string BRIDEFEN_RC100D = "DZ-PAD";
        public static string FOX_RC100D = "MPX-460P";
        public static string TORDEDEX_RC100D = "TMX-100D";

        public static string MELDARIA_RIO = "M-822IO";
        public static string OEM_RIO = "RIO-200";
        public static string BRIDEFEN_RIO = "DZ-BOX22";
        public static string FOX_RIO= "MPX-410ES";
        public static string TORDEDEX_RIO = "TMX-200RIO";
       

        /// <summary>
        /// Device-type IDs are not contiguous (6, 8 to 11, 33, 34). VersionSupport checks only
        /// exact matches, so Extend_ID gets the generic message.
        /// </summary>
        public static int A8_ID = 6;
        public static int RPM200_ID = 8;
        public static int RVC1000_ID = 9;
        public static int RVA_200_ID = 10;
        public static int RIO_200_ID = 11;
        public static int RVC100D_ID = 33;
        public static int Extend_ID = 34;

        /// <summary>
        /// Combined in VersionHint with the version text and a closing " )".
        /// </summary>
        public static string Ver_Hint = "( Current version is ";
        public static string A8_Sur = "App can control the Matrix-System version is v6.4 or above, please update the firmware first !";
        /// <summary>
        /// Uses the brand-specific name chosen by logo at type initialization; with logo = OEM this
        /// reads "App can control the RVA-200 version is v2.9 or above, ...".
        /// </summary>
        public static string Rva200_Sur = "App can control the " + GetRva200Name(logo) + " version is v2.9 or above, please update the firmware first !";
        public static string Rvc1000_Sur = "App can control the " + GetRvc1000Name(logo) + " version is v2.9 or above, please update the firmware first !";
        public static string Rio_Sur = "App can control the " + GetRioName(logo) + " version is v2.0 or above, please update the firmware first !";
        public static string Rpm200_Sur = "App can control the " + GetRpm200Name(logo) + " version is v5.1 or above, please update the firmware first !";
        public static string Rvc100D_Sur = "App can control the " + GetRC100DName(logo) + " version is v5.7 or above, please update the firmware first !";


        /// <summary>
        /// appId does not affect the result. A null or empty version gives "( Current version is
        /// discorrect )", and "v2.8" gives "( Current version is v2.8 )".
        /// </summary>
        public static string VersionHint(int appId, string version) {
            string str = version;

            if (string.IsNullOrEmpty(version)) str = "discorrect";

            return Ver_Hint + str + " )";
        }

        /// <summary>
        /// Maps a device-type ID to its prebuilt minimum-version message; any ID not listed,
        /// including Extend_ID, gets the generic firmware message.
        /// </summary>
        public static string VersionSupport(int appId) {
            if (appId == A8_ID) return A8_Sur;
			else if (appId == RVA_200_ID) return Rva200_Sur;
            else if (appId == RVC1000_ID)  return Rvc1000_Sur;
            else if (appId == RIO_200_ID) return Rio_Sur;
            else if (appId == RPM200_ID)  return Rpm200_Sur;
            else if (appId == RVC100D_ID) return Rvc100D_Sur;
            else return "App can not control the version for this machine, please update the latest firmware first !";
        }


        /// <summary>
        /// Any brand code outside 1 to 5 falls back to the MELDARIA name, for example 0 or 7
        /// returns MELDARIA_RPM200.
        /// </summary>
        public static string GetRpm200Name(int logo) {
            if (logo == MELDARIA) return MELDARIA_RPM200;
            else if (logo == BRIDEFEN) return BRIDEFEN_RPM200;
            else if (logo == FOX) return FOX_RPM200;
            else if (logo == TORDEDEX) return TORDEDEX_RPM200;
            else if (logo == OEM) return OEM_RPM200;
            else return MELDARIA_RPM200;
        }

        /// <summary>
        /// Same mapping as GetRpm200Name; for example, logo 3 returns FOX_RVA200.
        /// </summary>
        public static string GetRva200Name(int logo)
        {
            if (logo == MELDARIA) return MELDARIA_RVA200;
            else if (logo == BRIDEFEN) return BRIDEFEN_RVA200;
            else if (logo == FOX) return FOX_RVA200;
            else if (logo == TORDEDEX) return TORDEDEX_RVA200;
            else if (logo == OEM) return OEM_RVA200;
            else return MELDARIA_RVA200;
        }

        /// <summary>
        /// Same brand mapping, with the MELDARIA name as the fallback for unknown codes.
        /// </summary>
        public static string GetRvc1000Name(int logo)
        {
            if (logo == MELDARIA) return MELDARIA_RVC1000;
            else if (logo == BRIDEFEN) return BRIDEFEN_RVC1000;
            else if (logo == FOX) return FOX_RVC1000;
            else if (logo == TORDEDEX) return TORDEDEX_RVC1000;
            else if (logo == OEM) return OEM_RVC1000;
            else return MELDARIA_RVC1000;
        }

        /// <summary>
        /// For example, logo 5 returns OEM_RIO, and logo 0 returns MELDARIA_RIO.
        /// </summary>
        public static string GetRioName(int logo)
        {
            if (logo == MELDARIA) return MELDARIA_RIO;
            else if (logo == BRIDEFEN) return BRIDEFEN_RIO;
            else if (logo == FOX) return FOX_RIO;
            else if (logo == TORDEDEX) return TORDEDEX_RIO;
            else if (logo == OEM) return OEM_RIO;
            else return MELDARIA_RIO;
        }

        /// <summary>
        /// Same brand mapping for the RC100D group. It is read during type initialization to build
        /// Rvc100D_Sur.
        /// </summary>
        public static string GetRC100DName(int logo)
        {
            if (logo == MELDARIA) return MELDARIA_RC100D;
            else if (logo == BRIDEFEN) return BRIDEFEN_RC100D;
            else if (logo == FOX) return FOX_RC100D;
            else if (logo == TORDEDEX) return TORDEDEX_RC100D;
            else if (logo == OEM) return OEM_RC100D;
            else return MELDARIA_RC100D;
        }

    }


}
