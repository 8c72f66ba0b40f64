/*
 * Gives each matrix operation a fixed integer code from 0 to 32 that the rest of the program can
 * pass around and compare. The operations include preset recall, save and delete, locks,
 * passwords, emergency, metering and mixing.
 */
namespace LanleVio.Util
{
    //功能操作 主要是维护Cmd的拆包和装包
    public class BaseConn
    {
        /// <summary>
        /// Codes run consecutively with no repeats; a new operation should take the next free
        /// value, 33, so that no two operations share a code.
        /// </summary>
        public const int Recall = 0;
        public const int Rct_Recall = 1;//保存取
        public const int Rc_Recall = 2;//保存位置取
        public const int RM_Recall = 3;//保存位置取
        public const int Dev_Load = 4;//装载预设
        public const int Save_Preset = 5;//保存预设
        public const int Del_Preset = 6;//删除预设
        public const int Copy = 7;//复制
        public const int Lock = 8;//上锁
        public const int Unlock = 9;//解锁
        public const int Rct_Save = 10;//保存预设
        public const int Dante_Rout_Recall = 11;
        public const int A8_New_Pwd = 12;//保存PWD
        public const int Rc_Load = 13;//Rc 装载
        public const int Rc_Save = 14;//Rc 保存
        public const int Rct_Load = 15;//Rct 装载
        public const int Rpm_Lock = 16;//Rpm 锁定
        public const int Rpm_Load = 17;//Rpm 装载
        public const int Def_Set = 18;//Def设置
        public const int Rct_All_Load_Recall = 19;//RCT Per Butt Load
        public const int Pc_Local_Load = 20;
        public const int Meter_Ctrl = 21;//meter 控制
        public const int Emg_Set = 22;
        public const int Emg_Recall = 23;
        public const int Sys_Gpi = 24;
        public const int Rc_Lock = 25;//Rc 锁定
        public const int Rct_Lock = 26;//单个Rct 锁定
        public const int Dca_Set = 27;//Dca 控制
        public const int Auto_Mix = 28;//Auto Mix 控制
        public const int Matrix_Fbc = 29;//Matrix FBC 控制
        public const int Rpm_New_PWD = 30;//Rpm New Pwd 控制
        public const int Little_Pack = 31;//check怎么拆包
        public const int LOAD_DSP = 32;
    }
}
