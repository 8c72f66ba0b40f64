// Message ids, sub-codes and status values used as (int)Enum.Member. Each value equals the code the
// receiving page switches on (or the sender of the same meaning uses), named here by its constant.
using LanleVio.Util;

namespace LanleVio
{
    public enum AppConst
    {
        APP_DEV_NAME_CHANGE = Command.WM_HANDLE_NAME, APP_CH_FOCUS_NAME = Command.F_CH_NAME, APP_SAVE_FINISH = Command.F_SAVE_PRESET,
        MAIN_LOAD_PAGE_START_HIDE = CommonUtil.COMM_LOAD, APP_SUB_GOTOPAGES = CommonUtil.COMM_SUB_UNLOCK, APP_DCA_NAME_CHANGE = CommonUtil.COMM_DEMO_DCA_NAME
    }

    public enum DMsg { WM_IS_OTHER_WINDOW = CommonUtil.MAIN_TRANS }

    public enum DanteMeter { STOP_METER_S = CommonUtil.CHANGE_METER_ON_OFF }

    // The meter flag sent with STOP_METER_S: 0 stops the meters, 1 lets them run.
    public enum LockStatus { LOCK = 0, UNLOCK = 1 }

    public enum SaveAllPre
    {
        FRESH_STATUS = Command.F_CURRENT_SCEN, FRESH_HINT = CommonUtil.ALL_SAVE_LOAD_SHOW, FRESH_ACK_LOCK = CommonUtil.ALL_SAVE_LOAD_RELEASE
    }

    // Frame codes of the cut sends, and DanteConn resend slots that DanteReceiveConverter clears for a load-all.
    public enum DevCmdType
    {
        PC_PERSET_RECALL = Command.F_PC_LOAD_PRESET, RM_BASIC = Command.F_RM800_BASIC, RM_ZONE = Command.F_RM800_ZONE_1,
        RM_FW_ZONE = Command.F_RM800_ZONE_2, RCT_RECALL = Command.F_RCT_LOAD,
        RPM_FRESH_STATUS = 13, RCT_LOAD = 15, RPM_LOAD = 17, RCT_RECALL_ACK = 19
    }

    public enum FileWph { LOAD_ALL_FINISH = CommonUtil.ALL_LOAD_SUCCESS }

    // Values of Conn.mode.
    public enum ConType { ETH = 0, ETH485 = 1, COM = 2 }

    public enum PageCmd
    {
        UPDATAALL = Command.F_CURRENT_SCEN, AUTO_UPDATE = Command.F_DEV_NAME, GOTO_CONNECT_PAGE = CommonUtil.COMM_CHANGE_PAGE,
        FRESH_CONNECT_COUNT = CommonUtil.COMM_CONN, FRESH_ALL_SUB_ITEM = Command.F_All_Info, FRESH_CUR_DEV_DATA = Command.F_RM800_BASIC,
        FRESH_SET_ITEM = CommonUtil.ALL_LOAD_SUCCESS, FRESH_VERSION = CommonUtil.SHOW_PAGE_VOLUME, COMM_DEV_REFRESH_ID = CommonUtil.COMM_DEV_REFRESH,
        COMM_DEV_CHOOSE_SUB = CommonUtil.COMM_GRID_CHANGE, FRESH_DEVICE_NAME = Command.F_RECEIVE_LOCK, GOTO_SUB_PAGE = CommonUtil.COMM_SUB,
        FRESH_DEV_NAME_AFTER_IDE = Command.F_CONFIG_ID, FRESH_SEARCH_UI = CommonUtil.COMM_SWITCH_MODE,
        REFRESH = CommonUtil.COMM_DEV_REFRESH, SET_GAIN_SELECT_HINT = CommonUtil.DCA_OR_GAIN
    }

    public enum ReplyCmdType
    {
        R_FBCSCENE = Command.F_MATRIX, CMD_SEND_DATA_SUCCESS = CommonUtil.COMM_DEMO_RESET, CONN_DEV_SUCCESS = Command.F_CURRENT_SCEN,
        R_FBCFLOC = Command.F_FBC_SET, R_FBCDYN = Command.F_FBC_DYN, REF_EQ = Command.F_FBC_STATUS
    }

    // Fbc.filterStatus values (0 = free, 1 = dynamic, 2 = static filter); RED, GREEN and GRAY are also BrushUtil codes.
    public enum LedStatus { CLOSED = 0, RED = BrushUtil.RED, GREEN = BrushUtil.LIME, GRAY = BrushUtil.GRAY }

    // Fbc.stFliter: 1 = static filter button on.
    public enum DisplayFilter { DYNAMIC_FILTER = 0, STATIC_FILTER = 1 }

    public enum EQ { ITEM11 = 11 }
}
