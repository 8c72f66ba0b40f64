// Stands in for the outside CommLibrary's page-message constants (CommLibrary.src.main): the
// receiver names of the pages and the sub-codes (preWph) their window-message handlers switch on.
// Each code equals the case label of the page it is sent to, as the TCP reply dispatcher in
// MainWindow sends it for the same reply.
namespace CommLibrary.src.main
{
    public static class PageType
    {
        public const string ALL_SAVE_WINDOW = "AllSaveWindow";
        public const string AUTOMIXER_PAGE = "AutoMixerPage";
        public const string DANTE_ROUT_PAGE = "DanteRoutPage";
        public const string DCAGROUP_PAGE = "DcaGroupPage";
        public const string DEVICE_CONFIG_PAGE = "DeviceConfigPage";
        public const string DEVICE_INFO_PAGE = "DeviceInfoPage";
        public const string DSP_PAGE = "DspPage";
        public const string DUCKER_PAGE = "DuckerPage";
        public const string EMERGENCY_WINDOW = "EmergencyWindow";
        public const string FBC_PAGE = "FbcPage";
        public const string GAIN_PAGE = "GainPage";
        public const string IO822_PAGE = "IO822Page";
        public const string M8000_RM_PAGE = "M800RMPage";
        public const string MAIN_WINDOW = "MainWindow";
        public const string MATRIX_PAGE = "MatrixPage";
        public const string RCT_PAGE = "RctPage";
        public const string RC_PAGE = "RcPage";
        public const string SAVELOADCOPY_PAGE = "SaveLoadCopyPage";
        public const string SYSTEM_PAGE = "SystemPage";
    }

    public static class MsgWhat
    {
        public const int AS_DANTE_ROUT_AUTO_MAP_SERACH = 6;   // route data read back
        public const int AS_ERROR_CODE = 593;                 // command done without resend (preWpl = command kind)
        public const int AS_IMPORT_ERROR_RESOLVE = 587;       // IDs changed: sort the system list
        public const int AS_IMPORT_PROGRESS_CURRPOS = 595;    // AllSaveWindow: release the wait for this device
        public const int AS_IMPORT_STATUS = 599;              // SaveLoadCopyPage: import status
        public const int AS_LOAD_ERROE_RESOLVE = 609;         // MainWindow: restore meters / ack lock
        public const int AS_PAGE_LOCK = 613;                  // message id (not a sub-code)
        public const int AS_RECALL = 96;                      // scene read back
        public const int AS_REFRESH_INFO = 100;               // loading mask (preWpl 1 show, 0 hide)
        public const int AS_SHOW_TEMP_MSG = 590;              // MainWindow ignores it
        public const int AS_TCP_BUFFER_RECALL_SEND = 96;      // IO822Page: scene read back (preWpl = device id)
        public const int CR_ACK_DATA = 82;
        public const int CR_DEVICE_INFO = 3;
        public const int CR_METER_DATA = 99;
        public const int CR_VOLORPRIORITY_DATA = 168;
        public const int FRESH_ACK = 106;
        public const int FRESH_CONFIGID_RESULT = 156;
        public const int FRESH_GPI_BOARD = 160;
        public const int F_DEF_SET_POWER = 166;
        public const int F_FBC_DYN = 112;
        public const int F_FBC_SET = 110;
        public const int REFRESH_CHANNELNAME = 90;
        public const int RELOAD_DTCMD = 102;                  // MainWindow: read the scene again
        public const int RELOAD_FACTROY_DEFAULT = 95;         // SystemPage: defaults restored (restore-default reply 0x5F)
    }

    public static class MsgWhut
    {
        public const int AS_ERROR_CODE = 590;                 // cut success: RctPage reads back, M800RMPage ends loading
        public const int AS_IMPORT_PROGRESS_CURRPOS = 595;
        public const int CR_48V_DATA = 86;
        public const int CR_BUSY = 102;                       // M800RMPage: read the device again
        public const int CR_COMP_DATA = 504;
        public const int CR_DANTE_ROUT_DATA = 141;
        public const int CR_DCA_GAIN = 185;
        public const int CR_DCA_MUTE = 186;
        public const int CR_DCA_SETTING = 184;
        public const int CR_DELAY_DATA = 505;
        public const int CR_DEVICE_INFO = 192;                // M800RMPage: new password accepted
        public const int CR_DUCKER_DATA = 75;
        public const int CR_DUCKER_PRIORITY = 76;
        public const int CR_EMERGENCY_OUT = 172;
        public const int CR_EQ_DATA = 503;
        public const int CR_EXP_TO_PC_RESULT = 102;
        public const int CR_FBC_STATUS_DATA = 111;
        public const int CR_F_CURRENT_SCENE_RVC10 = 96;
        public const int CR_F_GET_PRESET_NAME_RESULT = 97;
        public const int CR_F_RM800_BASIC = 150;
        public const int CR_F_RM800_ZONE_1 = 151;
        public const int CR_F_RM800_ZONE_2 = 152;
        public const int CR_GATE_DATA = 67;
        public const int CR_IMP_ERROR_RESULT = 598;
        public const int CR_IMP_TO_DEV_RESULT = 106;
        public const int CR_INVERT_DATA = 506;
        public const int CR_LINK_DATA = 181;
        public const int CR_LOAD_ALL_DEV_INFO = 605;
        public const int CR_LOCK_DATA = 137;
        public const int CR_MAIN_DEV_CHANGE_NAME = 88;
        public const int CR_METER_DATA = 99;
        public const int CR_SENSETIVE_DATA = 81;
        public const int CR_STATICMUTE_DATA = 101;
        public const int CR_SYS_GPI = 157;
        public const int CR_SYS_RELAY = 109;
        public const int FRESH_AUTO_MIXER = 134;
        public const int FRESH_AUTO_MIXER_OTHER = 87;
        public const int FRESH_CLEAR_MATRIX = 188;
        public const int FRESH_STATIC_GAIN = 508;
        public const int F_LANG_FROM_PC_MATRIX_DEMUX_STATIC = 78;
        public const int F_RM800_ZONE_2 = 152;
        public const int RELOAD_EMERGENCY_RESULT = 172;
    }
}
