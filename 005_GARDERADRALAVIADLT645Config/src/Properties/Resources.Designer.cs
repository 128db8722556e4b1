namespace GARDERA.DRALAVIA.DLT645Config.Properties {
    /// <summary>
    ///   一个强类型的资源类，用于查找本地化的字符串等。
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        /// <summary>
        ///   返回此类使用的缓存的 ResourceManager 实例。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GARDERA.DRALAVIA.DLT645Config.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   使用此强类型资源类，为所有资源查找
        ///   重写当前线程的 CurrentUICulture 属性。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string AC {
            get {
                return ResourceManager.GetString("AC", resourceCulture);
            }
        }

        internal static string AF1 {
            get {
                return ResourceManager.GetString("AF1", resourceCulture);
            }
        }

        internal static string AFL {
            get {
                return ResourceManager.GetString("AFL", resourceCulture);
            }
        }

        internal static string AIP {
            get {
                return ResourceManager.GetString("AIP", resourceCulture);
            }
        }

        internal static string AISP {
            get {
                return ResourceManager.GetString("AISP", resourceCulture);
            }
        }

        internal static string AIVP {
            get {
                return ResourceManager.GetString("AIVP", resourceCulture);
            }
        }

        internal static string API {
            get {
                return ResourceManager.GetString("API", resourceCulture);
            }
        }

        internal static string APN_Content {
            get {
                return ResourceManager.GetString("APN_Content", resourceCulture);
            }
        }

        internal static string APN_Length {
            get {
                return ResourceManager.GetString("APN_Length", resourceCulture);
            }
        }

        internal static string AV {
            get {
                return ResourceManager.GetString("AV", resourceCulture);
            }
        }

        internal static string All_Current {
            get {
                return ResourceManager.GetString("All_Current", resourceCulture);
            }
        }

        internal static string Auto_Reclosing_Count {
            get {
                return ResourceManager.GetString("Auto_Reclosing_Count", resourceCulture);
            }
        }

        internal static string Auto_Reclosing_Interval {
            get {
                return ResourceManager.GetString("Auto_Reclosing_Interval", resourceCulture);
            }
        }

        internal static string BAB {
            get {
                return ResourceManager.GetString("BAB", resourceCulture);
            }
        }

        internal static string BC {
            get {
                return ResourceManager.GetString("BC", resourceCulture);
            }
        }

        internal static string BIP {
            get {
                return ResourceManager.GetString("BIP", resourceCulture);
            }
        }

        internal static string BISP {
            get {
                return ResourceManager.GetString("BISP", resourceCulture);
            }
        }

        internal static string BIVP {
            get {
                return ResourceManager.GetString("BIVP", resourceCulture);
            }
        }

        internal static string BLB {
            get {
                return ResourceManager.GetString("BLB", resourceCulture);
            }
        }

        internal static string BM {
            get {
                return ResourceManager.GetString("BM", resourceCulture);
            }
        }

        internal static string BPI {
            get {
                return ResourceManager.GetString("BPI", resourceCulture);
            }
        }

        internal static string BPSS {
            get {
                return ResourceManager.GetString("BPSS", resourceCulture);
            }
        }

        internal static string BR {
            get {
                return ResourceManager.GetString("BR", resourceCulture);
            }
        }

        internal static string BRB {
            get {
                return ResourceManager.GetString("BRB", resourceCulture);
            }
        }

        internal static string BTC {
            get {
                return ResourceManager.GetString("BTC", resourceCulture);
            }
        }

        internal static string BV {
            get {
                return ResourceManager.GetString("BV", resourceCulture);
            }
        }

        internal static string BeatContent {
            get {
                return ResourceManager.GetString("BeatContent", resourceCulture);
            }
        }

        internal static string BeatInterval {
            get {
                return ResourceManager.GetString("BeatInterval", resourceCulture);
            }
        }

        internal static string BeatLength {
            get {
                return ResourceManager.GetString("BeatLength", resourceCulture);
            }
        }

        internal static string Bigger {
            get {
                return ResourceManager.GetString("Bigger", resourceCulture);
            }
        }

        internal static string CC {
            get {
                return ResourceManager.GetString("CC", resourceCulture);
            }
        }

        internal static string CD {
            get {
                return ResourceManager.GetString("CD", resourceCulture);
            }
        }

        internal static string CFL {
            get {
                return ResourceManager.GetString("CFL", resourceCulture);
            }
        }

        internal static string CHC {
            get {
                return ResourceManager.GetString("CHC", resourceCulture);
            }
        }

        internal static string CHP {
            get {
                return ResourceManager.GetString("CHP", resourceCulture);
            }
        }

        internal static string CIP {
            get {
                return ResourceManager.GetString("CIP", resourceCulture);
            }
        }

        internal static string CISP {
            get {
                return ResourceManager.GetString("CISP", resourceCulture);
            }
        }

        internal static string CIVP {
            get {
                return ResourceManager.GetString("CIVP", resourceCulture);
            }
        }

        internal static string CP {
            get {
                return ResourceManager.GetString("CP", resourceCulture);
            }
        }

        internal static string CPI {
            get {
                return ResourceManager.GetString("CPI", resourceCulture);
            }
        }

        internal static string CV {
            get {
                return ResourceManager.GetString("CV", resourceCulture);
            }
        }

        internal static string CanGo {
            get {
                return ResourceManager.GetString("CanGo", resourceCulture);
            }
        }

        internal static string CantGo {
            get {
                return ResourceManager.GetString("CantGo", resourceCulture);
            }
        }

        internal static string Clear_Ext_Success {
            get {
                return ResourceManager.GetString("Clear_Ext_Success", resourceCulture);
            }
        }

        internal static string Client_Code {
            get {
                return ResourceManager.GetString("Client_Code", resourceCulture);
            }
        }

        internal static string Code02 {
            get {
                return ResourceManager.GetString("Code02", resourceCulture);
            }
        }

        internal static string Code04 {
            get {
                return ResourceManager.GetString("Code04", resourceCulture);
            }
        }

        internal static string Comm_Addr {
            get {
                return ResourceManager.GetString("Comm_Addr", resourceCulture);
            }
        }

        internal static string Comm_Bps {
            get {
                return ResourceManager.GetString("Comm_Bps", resourceCulture);
            }
        }

        internal static string Control_Command {
            get {
                return ResourceManager.GetString("Control_Command", resourceCulture);
            }
        }

        internal static string Current_ {
            get {
                return ResourceManager.GetString("Current_", resourceCulture);
            }
        }

        internal static string Current_Fee {
            get {
                return ResourceManager.GetString("Current_Fee", resourceCulture);
            }
        }

        internal static string Current_Hour_Range {
            get {
                return ResourceManager.GetString("Current_Hour_Range", resourceCulture);
            }
        }

        internal static string Current_RunTime {
            get {
                return ResourceManager.GetString("Current_RunTime", resourceCulture);
            }
        }

        internal static string Custom_Param {
            get {
                return ResourceManager.GetString("Custom_Param", resourceCulture);
            }
        }

        internal static string D1 {
            get {
                return ResourceManager.GetString("D1", resourceCulture);
            }
        }

        internal static string D2 {
            get {
                return ResourceManager.GetString("D2", resourceCulture);
            }
        }

        internal static string D3 {
            get {
                return ResourceManager.GetString("D3", resourceCulture);
            }
        }

        internal static string D4 {
            get {
                return ResourceManager.GetString("D4", resourceCulture);
            }
        }

        internal static string D5 {
            get {
                return ResourceManager.GetString("D5", resourceCulture);
            }
        }

        internal static string D6 {
            get {
                return ResourceManager.GetString("D6", resourceCulture);
            }
        }

        internal static string D7 {
            get {
                return ResourceManager.GetString("D7", resourceCulture);
            }
        }

        internal static string DDFT {
            get {
                return ResourceManager.GetString("DDFT", resourceCulture);
            }
        }

        internal static string DFT {
            get {
                return ResourceManager.GetString("DFT", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_BroadMultiOutPut {
            get {
                return ResourceManager.GetString("DLT645_Cmd_BroadMultiOutPut", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_ClearRemainMoney {
            get {
                return ResourceManager.GetString("DLT645_Cmd_ClearRemainMoney", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_ClearSoe {
            get {
                return ResourceManager.GetString("DLT645_Cmd_ClearSoe", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_Closing {
            get {
                return ResourceManager.GetString("DLT645_Cmd_Closing", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_ClosingPermit {
            get {
                return ResourceManager.GetString("DLT645_Cmd_ClosingPermit", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_CustomLearningFunctionEnabled {
            get {
                return ResourceManager.GetString("DLT645_Cmd_CustomLearningFunctionEnabled", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_DemandClear {
            get {
                return ResourceManager.GetString("DLT645_Cmd_DemandClear", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_DevFreeze {
            get {
                return ResourceManager.GetString("DLT645_Cmd_DevFreeze", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_ElectricityBillsClear {
            get {
                return ResourceManager.GetString("DLT645_Cmd_ElectricityBillsClear", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_ElectricityBillsFreeze {
            get {
                return ResourceManager.GetString("DLT645_Cmd_ElectricityBillsFreeze", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_ElectricityRecordClear {
            get {
                return ResourceManager.GetString("DLT645_Cmd_ElectricityRecordClear", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_LearningFunctionEnabled {
            get {
                return ResourceManager.GetString("DLT645_Cmd_LearningFunctionEnabled", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_MeterClear {
            get {
                return ResourceManager.GetString("DLT645_Cmd_MeterClear", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_MultiOutPut {
            get {
                return ResourceManager.GetString("DLT645_Cmd_MultiOutPut", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_PowerProtection {
            get {
                return ResourceManager.GetString("DLT645_Cmd_PowerProtection", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_Recharge {
            get {
                return ResourceManager.GetString("DLT645_Cmd_Recharge", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_Refund {
            get {
                return ResourceManager.GetString("DLT645_Cmd_Refund", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_ReleasePowerProtection {
            get {
                return ResourceManager.GetString("DLT645_Cmd_ReleasePowerProtection", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_Trip {
            get {
                return ResourceManager.GetString("DLT645_Cmd_Trip", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_Write02Pwd {
            get {
                return ResourceManager.GetString("DLT645_Cmd_Write02Pwd", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_Write04Pwd {
            get {
                return ResourceManager.GetString("DLT645_Cmd_Write04Pwd", resourceCulture);
            }
        }

        internal static string DLT645_Cmd_WriteBaudrate {
            get {
                return ResourceManager.GetString("DLT645_Cmd_WriteBaudrate", resourceCulture);
            }
        }

        internal static string DLT645_Name_BroadMultiOutPut {
            get {
                return ResourceManager.GetString("DLT645_Name_BroadMultiOutPut", resourceCulture);
            }
        }

        internal static string DLT645_Name_ClearRemainMoney {
            get {
                return ResourceManager.GetString("DLT645_Name_ClearRemainMoney", resourceCulture);
            }
        }

        internal static string DLT645_Name_ClearSoe {
            get {
                return ResourceManager.GetString("DLT645_Name_ClearSoe", resourceCulture);
            }
        }

        internal static string DLT645_Name_Closing {
            get {
                return ResourceManager.GetString("DLT645_Name_Closing", resourceCulture);
            }
        }

        internal static string DLT645_Name_DemandClear {
            get {
                return ResourceManager.GetString("DLT645_Name_DemandClear", resourceCulture);
            }
        }

        internal static string DLT645_Name_ElectricityBillsClear {
            get {
                return ResourceManager.GetString("DLT645_Name_ElectricityBillsClear", resourceCulture);
            }
        }

        internal static string DLT645_Name_ElectricityBillsFreeze {
            get {
                return ResourceManager.GetString("DLT645_Name_ElectricityBillsFreeze", resourceCulture);
            }
        }

        internal static string DLT645_Name_ElectricityRecordClear {
            get {
                return ResourceManager.GetString("DLT645_Name_ElectricityRecordClear", resourceCulture);
            }
        }

        internal static string DLT645_Name_MeterClear {
            get {
                return ResourceManager.GetString("DLT645_Name_MeterClear", resourceCulture);
            }
        }

        internal static string DLT645_Name_MultiOutPut {
            get {
                return ResourceManager.GetString("DLT645_Name_MultiOutPut", resourceCulture);
            }
        }

        internal static string DLT645_Name_PermitClosing {
            get {
                return ResourceManager.GetString("DLT645_Name_PermitClosing", resourceCulture);
            }
        }

        internal static string DLT645_Name_PowerProtection {
            get {
                return ResourceManager.GetString("DLT645_Name_PowerProtection", resourceCulture);
            }
        }

        internal static string DLT645_Name_ReleasePowerProtection {
            get {
                return ResourceManager.GetString("DLT645_Name_ReleasePowerProtection", resourceCulture);
            }
        }

        internal static string DLT645_Name_Trip {
            get {
                return ResourceManager.GetString("DLT645_Name_Trip", resourceCulture);
            }
        }

        internal static string DPTT {
            get {
                return ResourceManager.GetString("DPTT", resourceCulture);
            }
        }

        internal static string DTC {
            get {
                return ResourceManager.GetString("DTC", resourceCulture);
            }
        }

        internal static string DTN {
            get {
                return ResourceManager.GetString("DTN", resourceCulture);
            }
        }

        internal static string DTP {
            get {
                return ResourceManager.GetString("DTP", resourceCulture);
            }
        }

        internal static string DTZ {
            get {
                return ResourceManager.GetString("DTZ", resourceCulture);
            }
        }

        internal static string DZ {
            get {
                return ResourceManager.GetString("DZ", resourceCulture);
            }
        }

        internal static string Date_Day {
            get {
                return ResourceManager.GetString("Date_Day", resourceCulture);
            }
        }

        internal static string Date_Hour {
            get {
                return ResourceManager.GetString("Date_Hour", resourceCulture);
            }
        }

        internal static string Date_Min {
            get {
                return ResourceManager.GetString("Date_Min", resourceCulture);
            }
        }

        internal static string Date_Month {
            get {
                return ResourceManager.GetString("Date_Month", resourceCulture);
            }
        }

        internal static string Date_Sec {
            get {
                return ResourceManager.GetString("Date_Sec", resourceCulture);
            }
        }

        internal static string Date_Week {
            get {
                return ResourceManager.GetString("Date_Week", resourceCulture);
            }
        }

        internal static string Date_Year {
            get {
                return ResourceManager.GetString("Date_Year", resourceCulture);
            }
        }

        internal static string Day {
            get {
                return ResourceManager.GetString("Day", resourceCulture);
            }
        }

        internal static string Day_Time_Day {
            get {
                return ResourceManager.GetString("Day_Time_Day", resourceCulture);
            }
        }

        internal static string Dev_Date {
            get {
                return ResourceManager.GetString("Dev_Date", resourceCulture);
            }
        }

        internal static string Dev_Info_Param {
            get {
                return ResourceManager.GetString("Dev_Info_Param", resourceCulture);
            }
        }

        internal static string Dev_Protocol {
            get {
                return ResourceManager.GetString("Dev_Protocol", resourceCulture);
            }
        }

        internal static string Dev_Run_State3 {
            get {
                return ResourceManager.GetString("Dev_Run_State3", resourceCulture);
            }
        }

        internal static string Dev_T_ID {
            get {
                return ResourceManager.GetString("Dev_T_ID", resourceCulture);
            }
        }

        internal static string Dev_Time {
            get {
                return ResourceManager.GetString("Dev_Time", resourceCulture);
            }
        }

        internal static string Dev_Type {
            get {
                return ResourceManager.GetString("Dev_Type", resourceCulture);
            }
        }

        internal static string En_Dev_Type {
            get {
                return ResourceManager.GetString("En_Dev_Type", resourceCulture);
            }
        }

        internal static string Energy_Data {
            get {
                return ResourceManager.GetString("Energy_Data", resourceCulture);
            }
        }

        internal static string Ext_Path_not_Exist {
            get {
                return ResourceManager.GetString("Ext_Path_not_Exist", resourceCulture);
            }
        }

        internal static string FC {
            get {
                return ResourceManager.GetString("FC", resourceCulture);
            }
        }

        internal static string FMT {
            get {
                return ResourceManager.GetString("FMT", resourceCulture);
            }
        }

        internal static string FP {
            get {
                return ResourceManager.GetString("FP", resourceCulture);
            }
        }

        internal static string FRM {
            get {
                return ResourceManager.GetString("FRM", resourceCulture);
            }
        }

        internal static string FRMM {
            get {
                return ResourceManager.GetString("FRMM", resourceCulture);
            }
        }

        internal static string FROM_D {
            get {
                return ResourceManager.GetString("FROM_D", resourceCulture);
            }
        }

        internal static string FROM_M {
            get {
                return ResourceManager.GetString("FROM_M", resourceCulture);
            }
        }

        internal static string FST {
            get {
                return ResourceManager.GetString("FST", resourceCulture);
            }
        }

        internal static string FSTQ {
            get {
                return ResourceManager.GetString("FSTQ", resourceCulture);
            }
        }

        internal static string FTD {
            get {
                return ResourceManager.GetString("FTD", resourceCulture);
            }
        }

        internal static string FTI {
            get {
                return ResourceManager.GetString("FTI", resourceCulture);
            }
        }

        internal static string FeeCtr {
            get {
                return ResourceManager.GetString("FeeCtr", resourceCulture);
            }
        }

        internal static string Fes1 {
            get {
                return ResourceManager.GetString("Fes1", resourceCulture);
            }
        }

        internal static string Fes2 {
            get {
                return ResourceManager.GetString("Fes2", resourceCulture);
            }
        }

        internal static string Fes3 {
            get {
                return ResourceManager.GetString("Fes3", resourceCulture);
            }
        }

        internal static string Fes4 {
            get {
                return ResourceManager.GetString("Fes4", resourceCulture);
            }
        }

        internal static string First_Kit {
            get {
                return ResourceManager.GetString("First_Kit", resourceCulture);
            }
        }

        internal static string Frozen {
            get {
                return ResourceManager.GetString("Frozen", resourceCulture);
            }
        }

        internal static string Frozen_TimeSet {
            get {
                return ResourceManager.GetString("Frozen_TimeSet", resourceCulture);
            }
        }

        internal static string G4_Comm_Param {
            get {
                return ResourceManager.GetString("G4_Comm_Param", resourceCulture);
            }
        }

        internal static string GO_DOWN {
            get {
                return ResourceManager.GetString("GO_DOWN", resourceCulture);
            }
        }

        internal static string GO_DOWN_DOWN {
            get {
                return ResourceManager.GetString("GO_DOWN_DOWN", resourceCulture);
            }
        }

        internal static string Has {
            get {
                return ResourceManager.GetString("Has", resourceCulture);
            }
        }

        internal static string HasNot {
            get {
                return ResourceManager.GetString("HasNot", resourceCulture);
            }
        }

        internal static string Hour {
            get {
                return ResourceManager.GetString("Hour", resourceCulture);
            }
        }

        internal static string Hours {
            get {
                return ResourceManager.GetString("Hours", resourceCulture);
            }
        }

        internal static string ID_Auth_State {
            get {
                return ResourceManager.GetString("ID_Auth_State", resourceCulture);
            }
        }

        internal static string INVV {
            get {
                return ResourceManager.GetString("INVV", resourceCulture);
            }
        }

        internal static string IPP {
            get {
                return ResourceManager.GetString("IPP", resourceCulture);
            }
        }

        internal static string ISP {
            get {
                return ResourceManager.GetString("ISP", resourceCulture);
            }
        }

        internal static string ISTP {
            get {
                return ResourceManager.GetString("ISTP", resourceCulture);
            }
        }

        internal static string ITP {
            get {
                return ResourceManager.GetString("ITP", resourceCulture);
            }
        }

        internal static string IVP {
            get {
                return ResourceManager.GetString("IVP", resourceCulture);
            }
        }

        internal static string IVTP {
            get {
                return ResourceManager.GetString("IVTP", resourceCulture);
            }
        }

        internal static string In {
            get {
                return ResourceManager.GetString("In", resourceCulture);
            }
        }

        internal static string Invalid {
            get {
                return ResourceManager.GetString("Invalid", resourceCulture);
            }
        }

        internal static string LAM {
            get {
                return ResourceManager.GetString("LAM", resourceCulture);
            }
        }

        internal static string LBC {
            get {
                return ResourceManager.GetString("LBC", resourceCulture);
            }
        }

        internal static string LBR {
            get {
                return ResourceManager.GetString("LBR", resourceCulture);
            }
        }

        internal static string LC {
            get {
                return ResourceManager.GetString("LC", resourceCulture);
            }
        }

        internal static string LFR {
            get {
                return ResourceManager.GetString("LFR", resourceCulture);
            }
        }

        internal static string LIP {
            get {
                return ResourceManager.GetString("LIP", resourceCulture);
            }
        }

        internal static string LIPV {
            get {
                return ResourceManager.GetString("LIPV", resourceCulture);
            }
        }

        internal static string LISP {
            get {
                return ResourceManager.GetString("LISP", resourceCulture);
            }
        }

        internal static string LPCS {
            get {
                return ResourceManager.GetString("LPCS", resourceCulture);
            }
        }

        internal static string LPI {
            get {
                return ResourceManager.GetString("LPI", resourceCulture);
            }
        }

        internal static string LPTP {
            get {
                return ResourceManager.GetString("LPTP", resourceCulture);
            }
        }

        internal static string LTP {
            get {
                return ResourceManager.GetString("LTP", resourceCulture);
            }
        }

        internal static string LearnParam {
            get {
                return ResourceManager.GetString("LearnParam", resourceCulture);
            }
        }

        internal static string Limit_Table1 {
            get {
                return ResourceManager.GetString("Limit_Table1", resourceCulture);
            }
        }

        internal static string Limit_Table2 {
            get {
                return ResourceManager.GetString("Limit_Table2", resourceCulture);
            }
        }

        internal static string Limit_Table3 {
            get {
                return ResourceManager.GetString("Limit_Table3", resourceCulture);
            }
        }

        internal static string Limit_Table4 {
            get {
                return ResourceManager.GetString("Limit_Table4", resourceCulture);
            }
        }

        internal static string Limit_Table5 {
            get {
                return ResourceManager.GetString("Limit_Table5", resourceCulture);
            }
        }

        internal static string Limit_Table6 {
            get {
                return ResourceManager.GetString("Limit_Table6", resourceCulture);
            }
        }

        internal static string Limit_Table7 {
            get {
                return ResourceManager.GetString("Limit_Table7", resourceCulture);
            }
        }

        internal static string Limit_Table_Time {
            get {
                return ResourceManager.GetString("Limit_Table_Time", resourceCulture);
            }
        }

        internal static string Limit_Table_Week_Set {
            get {
                return ResourceManager.GetString("Limit_Table_Week_Set", resourceCulture);
            }
        }

        internal static string Limit_Table_Week_Set_Multy {
            get {
                return ResourceManager.GetString("Limit_Table_Week_Set_Multy", resourceCulture);
            }
        }

        internal static string Limite_Basic_Param {
            get {
                return ResourceManager.GetString("Limite_Basic_Param", resourceCulture);
            }
        }

        internal static string Local {
            get {
                return ResourceManager.GetString("Local", resourceCulture);
            }
        }

        internal static string Logic1 {
            get {
                return ResourceManager.GetString("Logic1", resourceCulture);
            }
        }

        internal static string Logic2 {
            get {
                return ResourceManager.GetString("Logic2", resourceCulture);
            }
        }

        internal static string Logic3 {
            get {
                return ResourceManager.GetString("Logic3", resourceCulture);
            }
        }

        internal static string Logic4 {
            get {
                return ResourceManager.GetString("Logic4", resourceCulture);
            }
        }

        internal static string Logic_1 {
            get {
                return ResourceManager.GetString("Logic_1", resourceCulture);
            }
        }

        internal static string Logic_2 {
            get {
                return ResourceManager.GetString("Logic_2", resourceCulture);
            }
        }

        internal static string Logic_3 {
            get {
                return ResourceManager.GetString("Logic_3", resourceCulture);
            }
        }

        internal static string Logic_4 {
            get {
                return ResourceManager.GetString("Logic_4", resourceCulture);
            }
        }

        internal static string Logic_Param {
            get {
                return ResourceManager.GetString("Logic_Param", resourceCulture);
            }
        }

        internal static string M0 {
            get {
                return ResourceManager.GetString("M0", resourceCulture);
            }
        }

        internal static string MONY {
            get {
                return ResourceManager.GetString("MONY", resourceCulture);
            }
        }

        internal static string Mag_Basic_Param {
            get {
                return ResourceManager.GetString("Mag_Basic_Param", resourceCulture);
            }
        }

        internal static string Mag_Power_Param {
            get {
                return ResourceManager.GetString("Mag_Power_Param", resourceCulture);
            }
        }

        internal static string Mag_Range1 {
            get {
                return ResourceManager.GetString("Mag_Range1", resourceCulture);
            }
        }

        internal static string Mag_Range2 {
            get {
                return ResourceManager.GetString("Mag_Range2", resourceCulture);
            }
        }

        internal static string Manufac_Ver {
            get {
                return ResourceManager.GetString("Manufac_Ver", resourceCulture);
            }
        }

        internal static string Max_Power_rate {
            get {
                return ResourceManager.GetString("Max_Power_rate", resourceCulture);
            }
        }

        internal static string Min {
            get {
                return ResourceManager.GetString("Min", resourceCulture);
            }
        }

        internal static string Minutes {
            get {
                return ResourceManager.GetString("Minutes", resourceCulture);
            }
        }

        internal static string Modbus_Protocol {
            get {
                return ResourceManager.GetString("Modbus_Protocol", resourceCulture);
            }
        }

        internal static string Modify {
            get {
                return ResourceManager.GetString("Modify", resourceCulture);
            }
        }

        internal static string Modify_Bps {
            get {
                return ResourceManager.GetString("Modify_Bps", resourceCulture);
            }
        }

        internal static string Mon_First_Day {
            get {
                return ResourceManager.GetString("Mon_First_Day", resourceCulture);
            }
        }

        internal static string Month {
            get {
                return ResourceManager.GetString("Month", resourceCulture);
            }
        }

        internal static string NO_GO_DOWN {
            get {
                return ResourceManager.GetString("NO_GO_DOWN", resourceCulture);
            }
        }

        internal static string NR {
            get {
                return ResourceManager.GetString("NR", resourceCulture);
            }
        }

        internal static string No_ {
            get {
                return ResourceManager.GetString("No_", resourceCulture);
            }
        }

        internal static string No_Judge {
            get {
                return ResourceManager.GetString("No_Judge", resourceCulture);
            }
        }

        internal static string No_Power_Remain {
            get {
                return ResourceManager.GetString("No_Power_Remain", resourceCulture);
            }
        }

        internal static string No_Pre_Dev {
            get {
                return ResourceManager.GetString("No_Pre_Dev", resourceCulture);
            }
        }

        internal static string No_Set {
            get {
                return ResourceManager.GetString("No_Set", resourceCulture);
            }
        }

        internal static string Node_RecordQuery {
            get {
                return ResourceManager.GetString("Node_RecordQuery", resourceCulture);
            }
        }

        internal static string Node_SOE {
            get {
                return ResourceManager.GetString("Node_SOE", resourceCulture);
            }
        }

        internal static string Now_Price_Code {
            get {
                return ResourceManager.GetString("Now_Price_Code", resourceCulture);
            }
        }

        internal static string Operate_Current {
            get {
                return ResourceManager.GetString("Operate_Current", resourceCulture);
            }
        }

        internal static string Other_Dev_Param {
            get {
                return ResourceManager.GetString("Other_Dev_Param", resourceCulture);
            }
        }

        internal static string Other_Param {
            get {
                return ResourceManager.GetString("Other_Param", resourceCulture);
            }
        }

        internal static string Out {
            get {
                return ResourceManager.GetString("Out", resourceCulture);
            }
        }

        internal static string Overdraft_Fee {
            get {
                return ResourceManager.GetString("Overdraft_Fee", resourceCulture);
            }
        }

        internal static string PCS {
            get {
                return ResourceManager.GetString("PCS", resourceCulture);
            }
        }

        internal static string PFBP {
            get {
                return ResourceManager.GetString("PFBP", resourceCulture);
            }
        }

        internal static string PFP {
            get {
                return ResourceManager.GetString("PFP", resourceCulture);
            }
        }

        internal static string PI {
            get {
                return ResourceManager.GetString("PI", resourceCulture);
            }
        }

        internal static string PTP {
            get {
                return ResourceManager.GetString("PTP", resourceCulture);
            }
        }

        internal static string Panel_SOE_Desc {
            get {
                return ResourceManager.GetString("Panel_SOE_Desc", resourceCulture);
            }
        }

        internal static string Panel_SOE_ReocrdType {
            get {
                return ResourceManager.GetString("Panel_SOE_ReocrdType", resourceCulture);
            }
        }

        internal static string Panel_SOE_Time {
            get {
                return ResourceManager.GetString("Panel_SOE_Time", resourceCulture);
            }
        }

        internal static string Panel_SOE_Value {
            get {
                return ResourceManager.GetString("Panel_SOE_Value", resourceCulture);
            }
        }

        internal static string Param_Setting {
            get {
                return ResourceManager.GetString("Param_Setting", resourceCulture);
            }
        }

        internal static string PermitPower {
            get {
                return ResourceManager.GetString("PermitPower", resourceCulture);
            }
        }

        internal static string Permit_Power {
            get {
                return ResourceManager.GetString("Permit_Power", resourceCulture);
            }
        }

        internal static string Positive_Active_Energy {
            get {
                return ResourceManager.GetString("Positive_Active_Energy", resourceCulture);
            }
        }

        internal static string Positive_Active_Fee1_Energy {
            get {
                return ResourceManager.GetString("Positive_Active_Fee1_Energy", resourceCulture);
            }
        }

        internal static string Positive_Active_Fee2_Energy {
            get {
                return ResourceManager.GetString("Positive_Active_Fee2_Energy", resourceCulture);
            }
        }

        internal static string Positive_Active_Fee3_Energy {
            get {
                return ResourceManager.GetString("Positive_Active_Fee3_Energy", resourceCulture);
            }
        }

        internal static string Positive_Active_Fee4_Energy {
            get {
                return ResourceManager.GetString("Positive_Active_Fee4_Energy", resourceCulture);
            }
        }

        internal static string Power_Control_Switch {
            get {
                return ResourceManager.GetString("Power_Control_Switch", resourceCulture);
            }
        }

        internal static string Power_Control_Switch_Multy {
            get {
                return ResourceManager.GetString("Power_Control_Switch_Multy", resourceCulture);
            }
        }

        internal static string Power_Remain {
            get {
                return ResourceManager.GetString("Power_Remain", resourceCulture);
            }
        }

        internal static string Power_Remain_Status {
            get {
                return ResourceManager.GetString("Power_Remain_Status", resourceCulture);
            }
        }

        internal static string Power_Type {
            get {
                return ResourceManager.GetString("Power_Type", resourceCulture);
            }
        }

        internal static string Pre1_Dev {
            get {
                return ResourceManager.GetString("Pre1_Dev", resourceCulture);
            }
        }

        internal static string Pre2_Dev {
            get {
                return ResourceManager.GetString("Pre2_Dev", resourceCulture);
            }
        }

        internal static string Pre_Lock_Alarm {
            get {
                return ResourceManager.GetString("Pre_Lock_Alarm", resourceCulture);
            }
        }

        internal static string Protocol_645 {
            get {
                return ResourceManager.GetString("Protocol_645", resourceCulture);
            }
        }

        internal static string RBM {
            get {
                return ResourceManager.GetString("RBM", resourceCulture);
            }
        }

        internal static string RD {
            get {
                return ResourceManager.GetString("RD", resourceCulture);
            }
        }

        internal static string RF {
            get {
                return ResourceManager.GetString("RF", resourceCulture);
            }
        }

        internal static string RK {
            get {
                return ResourceManager.GetString("RK", resourceCulture);
            }
        }

        internal static string RM {
            get {
                return ResourceManager.GetString("RM", resourceCulture);
            }
        }

        internal static string RR {
            get {
                return ResourceManager.GetString("RR", resourceCulture);
            }
        }

        internal static string Real_Time_Data {
            get {
                return ResourceManager.GetString("Real_Time_Data", resourceCulture);
            }
        }

        internal static string Recharge_Command {
            get {
                return ResourceManager.GetString("Recharge_Command", resourceCulture);
            }
        }

        internal static string Recharge_Money {
            get {
                return ResourceManager.GetString("Recharge_Money", resourceCulture);
            }
        }

        internal static string Refund_Command {
            get {
                return ResourceManager.GetString("Refund_Command", resourceCulture);
            }
        }

        internal static string Refund_Money {
            get {
                return ResourceManager.GetString("Refund_Money", resourceCulture);
            }
        }

        internal static string RegContent {
            get {
                return ResourceManager.GetString("RegContent", resourceCulture);
            }
        }

        internal static string RegLength {
            get {
                return ResourceManager.GetString("RegLength", resourceCulture);
            }
        }

        internal static string Relay_Command {
            get {
                return ResourceManager.GetString("Relay_Command", resourceCulture);
            }
        }

        internal static string Relay_Status {
            get {
                return ResourceManager.GetString("Relay_Status", resourceCulture);
            }
        }

        internal static string Remain_Fee {
            get {
                return ResourceManager.GetString("Remain_Fee", resourceCulture);
            }
        }

        internal static string Remote {
            get {
                return ResourceManager.GetString("Remote", resourceCulture);
            }
        }

        internal static string Rest_Free_Fee {
            get {
                return ResourceManager.GetString("Rest_Free_Fee", resourceCulture);
            }
        }

        internal static string SC {
            get {
                return ResourceManager.GetString("SC", resourceCulture);
            }
        }

        internal static string STD {
            get {
                return ResourceManager.GetString("STD", resourceCulture);
            }
        }

        internal static string SV {
            get {
                return ResourceManager.GetString("SV", resourceCulture);
            }
        }

        internal static string Safe_Auth {
            get {
                return ResourceManager.GetString("Safe_Auth", resourceCulture);
            }
        }

        internal static string Sec_Kit {
            get {
                return ResourceManager.GetString("Sec_Kit", resourceCulture);
            }
        }

        internal static string ServerOrIP {
            get {
                return ResourceManager.GetString("ServerOrIP", resourceCulture);
            }
        }

        internal static string ServerOrIPLength {
            get {
                return ResourceManager.GetString("ServerOrIPLength", resourceCulture);
            }
        }

        internal static string ServerPort {
            get {
                return ResourceManager.GetString("ServerPort", resourceCulture);
            }
        }

        internal static string Set_Time {
            get {
                return ResourceManager.GetString("Set_Time", resourceCulture);
            }
        }

        internal static string Single_Phase {
            get {
                return ResourceManager.GetString("Single_Phase", resourceCulture);
            }
        }

        internal static string Smaller {
            get {
                return ResourceManager.GetString("Smaller", resourceCulture);
            }
        }

        internal static string Soft_Param {
            get {
                return ResourceManager.GetString("Soft_Param", resourceCulture);
            }
        }

        internal static string Start_LearnFunc {
            get {
                return ResourceManager.GetString("Start_LearnFunc", resourceCulture);
            }
        }

        internal static string Sys_User {
            get {
                return ResourceManager.GetString("Sys_User", resourceCulture);
            }
        }

        internal static string TBP {
            get {
                return ResourceManager.GetString("TBP", resourceCulture);
            }
        }

        internal static string TBR {
            get {
                return ResourceManager.GetString("TBR", resourceCulture);
            }
        }

        internal static string TDTT {
            get {
                return ResourceManager.GetString("TDTT", resourceCulture);
            }
        }

        internal static string TFL {
            get {
                return ResourceManager.GetString("TFL", resourceCulture);
            }
        }

        internal static string TO_D {
            get {
                return ResourceManager.GetString("TO_D", resourceCulture);
            }
        }

        internal static string TO_M {
            get {
                return ResourceManager.GetString("TO_M", resourceCulture);
            }
        }

        internal static string TP {
            get {
                return ResourceManager.GetString("TP", resourceCulture);
            }
        }

        internal static string TPI {
            get {
                return ResourceManager.GetString("TPI", resourceCulture);
            }
        }

        internal static string TTD {
            get {
                return ResourceManager.GetString("TTD", resourceCulture);
            }
        }

        internal static string TTFD {
            get {
                return ResourceManager.GetString("TTFD", resourceCulture);
            }
        }

        internal static string TTFM {
            get {
                return ResourceManager.GetString("TTFM", resourceCulture);
            }
        }

        internal static string TTTD {
            get {
                return ResourceManager.GetString("TTTD", resourceCulture);
            }
        }

        internal static string TTTF {
            get {
                return ResourceManager.GetString("TTTF", resourceCulture);
            }
        }

        internal static string TTTH {
            get {
                return ResourceManager.GetString("TTTH", resourceCulture);
            }
        }

        internal static string TTTM {
            get {
                return ResourceManager.GetString("TTTM", resourceCulture);
            }
        }

        internal static string TTTT {
            get {
                return ResourceManager.GetString("TTTT", resourceCulture);
            }
        }

        internal static string Tripple_phase {
            get {
                return ResourceManager.GetString("Tripple_phase", resourceCulture);
            }
        }

        internal static string VD {
            get {
                return ResourceManager.GetString("VD", resourceCulture);
            }
        }

        internal static string Valid {
            get {
                return ResourceManager.GetString("Valid", resourceCulture);
            }
        }

        internal static string WK {
            get {
                return ResourceManager.GetString("WK", resourceCulture);
            }
        }

        internal static string WKK {
            get {
                return ResourceManager.GetString("WKK", resourceCulture);
            }
        }

        internal static string WKZ {
            get {
                return ResourceManager.GetString("WKZ", resourceCulture);
            }
        }

        internal static string YTZ {
            get {
                return ResourceManager.GetString("YTZ", resourceCulture);
            }
        }

        internal static string YUAN {
            get {
                return ResourceManager.GetString("YUAN", resourceCulture);
            }
        }
    }
}
