/*
 * Builds the prepayment parameter set for a DLT645 device configuration. CreateDeviceParams walks
 * the child elements of a group node and maps each element's Type attribute to one of the private
 * builders. It joins the DataParam objects they return, each carrying a data id, a byte length, an
 * access mode, a display range and a Uri under the parameter-setting path. Each
 * ByteMultiGroupDataParam record is described as sub-parameters keyed by byte offset, with a
 * five-byte timestamp group at offset 0. While scanning, CreateDeviceParams sets four flags that
 * CreateTreeNode reads to decide which record nodes to add, so the tree must be built after the
 * parameters of the same group.
 */
using System;
using System.Collections.Generic;
using GARDERA.DRALAVIA.EasyConfig;
using System.Globalization;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using System.Xml.Linq;
using GARDERA.DRALAVIA.DLT645Config.Properties;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.DLT645Config
{
    /// <summary>
    /// 大陆预付费终端
    /// </summary>
    public class PrepaymentGeneralCreator : IDeviceCreator
    {
		/// <summary>
		/// The constructor is private, so GetInstance returns the only object there is. Every
		/// caller therefore shares the four record flags below, and a CreateDeviceParams call from
		/// one caller changes what another caller's CreateTreeNode builds.
		/// </summary>
		private PrepaymentGeneralCreator() { }
      
		/// <summary>
		/// This value reaches every DataParam built in this class, sub-parameters included, as its
		/// GroupTypeName. CreateDeviceParams passes it to each builder as the groupName argument.
		/// GroupName exposes it to other code.
		/// </summary>
		private static string _groupName = "PrepaymentParameter";
		/// <summary>
		/// The single shared instance, created once when the type is initialised and handed out by
		/// GetInstance.
		/// </summary>
		private static readonly PrepaymentGeneralCreator _instance = new PrepaymentGeneralCreator();

		/// <summary>
		/// Serves two purposes for the illegal-use record builder. It is the count used when the
		/// element has no Count attribute, and it is the replacement when Count is 1 or less.
		/// </summary>
		private const int IllegalPowerUseageRecordCount = 8;

        /// <summary>
        /// These four flags are set by CreateDeviceParams and read by CreateTreeNode; they are
        /// reset at the start of each CreateDeviceParams call.
        /// </summary>
        private bool _hasBuyBill = false;
        private bool _hasRefundBill = false;
        private bool _hasBillRecord = false;
        private bool _hasIligalBill = false;


		/// <summary>
        /// 获取模块的类型
        /// </summary>
        public static string GroupName
        {
            get
            {
                return _groupName;
            }
        }

        /// <summary>
        /// 获取单例
        /// </summary>
        /// <returns></returns>
        public static PrepaymentGeneralCreator GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// 创建设备参数项
        /// </summary>
        /// <param name="groupElement">参数分组节点</param>
        /// <param name="phaseCount">该配置项相关的相线数</param>
        /// <param name="circuitCount">该配置项相关的回路数</param>
        /// <returns></returns>
        public List<DataParam> CreateDeviceParams(XElement groupElement, int phaseCount, int circuitCount)
        {
            // If the group contains no elements, or only unknown Types, the method returns an
            // empty list and CreateTreeNode then adds only the parameter node under the PFP node.
            _hasBuyBill = false;
            _hasRefundBill = false;
            _hasBillRecord = false;
            _hasIligalBill = false;
            List<DataParam> result = new List<DataParam>();
			// Each Uri is built on the Param_Setting → PFP path. The Uris use the same names
			// (PFBP, BR, RR and the two literal labels) as the tree nodes that CreateTreeNode
			// creates under the PFP node.
			Uri parameterUri = new Uri(Resources.Param_Setting).CreateUriBasedSelf(Resources.PFP);
            Uri buyUri = parameterUri.CreateUriBasedSelf(Resources.PFBP);
            Uri howBillUri = parameterUri.CreateUriBasedSelf(Resources.BR);
            Uri refundUri = parameterUri.CreateUriBasedSelf(Resources.RR);
            Uri billUri = parameterUri.CreateUriBasedSelf("电费账单");
            Uri illegalPowerUri = parameterUri.CreateUriBasedSelf("违章用电记录");

            // Parameters are appended in document order, one builder call per child element. A
            // Type that appears twice produces its parameters twice; nothing here removes
            // duplicates.
            foreach (XElement parm in groupElement.Elements())
            {
                // A missing Type attribute yields the empty-string default, which no case matches,
                // so that element is skipped by the default branch.
                string xmlType = XmlHelper.GetElementAttr(parm, "Type", "");
                int illegalPowerRecordNumber;

                switch (xmlType)
                {
                    case "MultipleTariffSettings":
                        // All limit, tariff, free-electricity and power-protection entries go
                        // under buyUri. Only the four record kinds get their own parent Uri and a
                        // flag.
                        result.AddRange(CreateMultipleTariffSettings(_groupName, buyUri));
                        break;
                    case "AlarmAmountLimit":
                        result.Add(CreateAlarmAmountLimit(_groupName, buyUri));
                        break;
                    case "AlarmAmountLimit2":
                        result.Add(CreateAlarmAmountLimit2(_groupName, buyUri));
                        break;
                    case "OverdraftLimit":
                        result.Add(CreateOverdraftLimit(_groupName, buyUri));
                        break;
                    case "HoardingAmountLimit":
                        result.Add(CreateHoardingAmountLimit(_groupName, buyUri));
                        break;
                    case "ClosingAmountAllowableLimit":
                        result.Add(CreateClosingAmount(_groupName, buyUri));
                        break;
                    case "FreeElectricityAmount":
                        result.Add(CreateFreeElectricityAmount(_groupName, buyUri));
                        break;
                    case "FreeElectricityAmountDistributionMonth":
                        result.Add(CreateFreeElectricityAmountMonth(_groupName, buyUri));
                        break;
                    case "FreeElectricityAmountDistributionTime":
                        result.Add(CreateFreeElectricityAmountTime(_groupName, buyUri));
                        break;
                    case "PowerProtectionSetting":
                        // circuitCount decides how many circuits get power-protection entries.
                        // Each circuit contributes one on/off status plus eight time periods, so
                        // three circuits add 27 parameters.
                        result.AddRange(CreatePowerProtectionSetting(_groupName, buyUri, circuitCount));
                        break;
                    case "PowerProtectionSetting-340D":
                        // This uses the same ids, labels and layout as the plain
                        // PowerProtectionSetting case. The builder differs only in setting
                        // Ox99Compacity on each time period.
                        result.AddRange(CreatePowerProtection340DSetting(_groupName, buyUri, circuitCount));
                        break;
                    case "PowerPurchaseRecord":
                        // The flag is set whenever the element is present, so the BR tree node
                        // appears even though the record list is fixed at ten entries.
                        _hasBuyBill = true;
                        result.AddRange(CreatePowerPurchaseRecord(_groupName, howBillUri));
                        break;
                    case "RefundRecord":
                        _hasRefundBill = true;
                        result.AddRange(CreateRefundRecord(_groupName, refundUri));
                        break;
                    // The current-month and last-month variants of both bill formats share billUri
                    // and one flag, so any of the four cases produces a single bill node in the
                    // tree. The trailing argument 2 selects the last-month label and id inside the
                    // builder.
                    case "CurrentMonthElectricityBill-320Type":
                        _hasBillRecord = true;
                        result.AddRange(CreatetMonthElectricityBill(_groupName, billUri));
                        break;
                    case "LastMonthElectricityBill-320Type":
                        _hasBillRecord = true;
                        result.AddRange(CreatetMonthElectricityBill(_groupName, billUri, 2));
                        break;
                    case "CurrentMonthElectricityBill-336Type":
                        _hasBillRecord = true;
                        result.AddRange(CreatetMonthElectricityBill_336Type(_groupName, billUri));
                        break;
                    case "LastMonthElectricityBill-336Type":
                        _hasBillRecord = true;
                        result.AddRange(CreatetMonthElectricityBill_336Type(_groupName, billUri, 2));
                        break;
                    case "IllegalPowerUseageRecord":
                        _hasIligalBill = true;
                        // Count is parsed as a plain integer. A missing attribute gives
                        // IllegalPowerUseageRecordCount, which is 8.
                        illegalPowerRecordNumber = XmlHelper.GetElementAttrInt(parm, "Count", IllegalPowerUseageRecordCount, NumberStyles.Integer);
                        // Values of 1 or less, including 0 and negatives, become 8. For example,
                        // Count="1" yields 8 records, Count="5" yields 5 and Count="12" yields 12.
                        // No upper bound is applied.
                        illegalPowerRecordNumber = illegalPowerRecordNumber <= 1 ? IllegalPowerUseageRecordCount : illegalPowerRecordNumber;
                        result.AddRange(CreateIllegalPowerUseageRecord(_groupName, illegalPowerUri, illegalPowerRecordNumber, circuitCount));
                        break;
                    // Unrecognised Types are ignored silently, with no parameters and no flag.
                    default:
                        break;

                }  

            }

            return result;
        }
        
        /// <summary>
        /// 创建设备配置总树节点
        /// </summary>
        /// <param name="groupElement">组节点</param>
        /// <param name="rootNode">总树节点</param>
        public void CreateTreeNode(XElement groupElement, ref TNode rootNode)
        {
            #region 参数设置
			// Param_Setting is created only if the root does not already have it, so several
			// creators can share one Param_Setting node.
			if (!rootNode.ChildrenNodes.Exists(o => o.Name == Resources.Param_Setting))
            {
				TNode parameterSetNode = new TNode(Resources.Param_Setting, "", "", rootNode.Level + 1);
                rootNode.InsertNode(parameterSetNode);
            }

			// Finds either the node that was already there or the one just inserted above.
			TNode parentNode = rootNode.ChildrenNodes.Find(o => o.Name == Resources.Param_Setting);

            #region 购电参数
			// Unlike Param_Setting, the PFP node is not looked up first, so each call inserts a
			// fresh PFP subtree under Param_Setting.
			TNode buyNode = new TNode(Resources.PFP, "", "", rootNode.Level + 1);
            TNode paramNode = new TNode(Resources.PFBP, "", "", buyNode.Level + 1);
            // The parameter node is marked as a Parameter datagrid. The record nodes below are
            // marked Realtime, which separates settable limits from records read from the device.
            paramNode.ConfigDispStyle = "Datagrid";
            paramNode.ConfigType = "Parameter";
            #endregion

            #region 购电
			// These checks read the flags left by the most recent CreateDeviceParams call on the
			// shared instance. Calling CreateTreeNode first, or after a call for another group,
			// gives record nodes that do not match groupElement, which this method never reads.
			if(_hasBuyBill)
            {
                TNode buyBillNode = new TNode(Resources.BR, "", "", buyNode.Level + 1);
                buyBillNode.ConfigDispStyle = "Datagrid";
                buyBillNode.ConfigType = "Realtime";
                buyNode.InsertNode(buyBillNode);
            }
            #endregion

            #region 退费
			if (_hasRefundBill)
            {
                TNode refundBillNode = new TNode(Resources.RR, "", "", buyNode.Level + 1);
                refundBillNode.ConfigDispStyle = "Datagrid";
                refundBillNode.ConfigType = "Realtime";
                buyNode.InsertNode(refundBillNode);
            }
            #endregion

            #region 电费账单
            // One bill node stands for whichever of the four bill Types appeared, so current-month
            // and last-month bills share it.
            if (_hasBillRecord)
            {
                TNode paymentBillNode = new TNode("电费账单", "", "", buyNode.Level + 1);
                paymentBillNode.ConfigDispStyle = "Datagrid";
                paymentBillNode.ConfigType = "Realtime";
                buyNode.InsertNode(paymentBillNode);
            }
            #endregion

            #region 违章用电
            if (_hasIligalBill)
            {
                // The literal node name must stay identical to the label used for illegalPowerUri
                // in CreateDeviceParams, and the same holds for the bill node above.
                TNode illegalPowerBillNode = new TNode("违章用电记录", "", "", buyNode.Level + 1);
                illegalPowerBillNode.ConfigDispStyle = "Datagrid";
                illegalPowerBillNode.ConfigType = "Realtime";
                buyNode.InsertNode(illegalPowerBillNode);
            }
            #endregion

            // The record nodes are inserted before the parameter node, so within the PFP node the
            // records come first and the PFBP parameter node comes last.
            buyNode.InsertNode(paramNode);
            // The PFP subtree is attached only after all its children are in place.
            parentNode.InsertNode(buyNode);

            #endregion
        }

        #region Parameter Setting Creator

        /// <summary>
        /// 创建2套时区模式下的四费率设置
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="parentUri"></param>
        /// <returns></returns>
        private List<DataParam> CreateMultipleTariffSettings(string groupName, Uri parentUri)
        {
            // Produces eight entries: two tariff sets of four tariffs each.
            List<DataParam> result = new List<DataParam>();

            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    // The id steps by 256 per set and by 1 per tariff. For i=1 and j=2 the id is
                    // 0x04050101 + 256 + 2 = 0x04050203, so the ids run 0x04050101–0x04050104 and
                    // 0x04050201–0x04050204. The scale 10000 goes with the four decimals in Format
                    // and with Max 9999.9999.
                    NumericalDataParam data = new NumericalDataParam((0x04050101 + 256 * i + j), 4, AccessAuthority.Unidirectional, 10000)
                    {
                        Min = 0,
                        Max = 9999.9999,
                        DefaultValue = "1.0000",
                        DispValue = "1.0000",
                        Format = "%.4f",
                        Unit = Resources.YUAN,
						GroupTypeName = groupName,
						Uri = parentUri.CreateUriBasedSelf(string.Format(Resources.FP, i+1, j+1)),
                        NeedAuthority = true,
                    };

                    // Every tariff starts at 1.0000, and the label comes from the FP resource
                    // formatted with the 1-based set and tariff numbers.
                    result.Add(data);
                }
            }

            return result;
        }

        /// <summary>
        /// 创建报警金额限值
        /// </summary>
        /// <returns></returns>
        private DataParam CreateAlarmAmountLimit(string groupName, Uri parentUri)
        {
            // The limits in this region use consecutive ids from 0x04001001 (this one) to
            // 0x04001006 (refund). Each is a 4-byte value with scale 100 and two decimals, so the
            // range tops out at 999999.99. This one and the second alarm limit require authority
            // to write.
            NumericalDataParam data = new NumericalDataParam(0x04001001, 4, AccessAuthority.Unidirectional, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = Resources.YUAN,
				GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Resources.AF1),
                NeedAuthority = true,
            };

            return data;

        }

        /// <summary>
        /// 创建报警金额2限值
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="parentUri"></param>
        /// <returns></returns>
        private DataParam CreateAlarmAmountLimit2(string groupName, Uri parentUri)
        {
            // Same layout as the first alarm limit with the next id, but its label is a literal
            // string rather than a resource.
            NumericalDataParam data = new NumericalDataParam(0x04001002, 4, AccessAuthority.Unidirectional, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = Resources.YUAN,
				GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf("报警金额2限值"),
                NeedAuthority = true,
            };

            return data;
        }

        /// <summary>
        /// 创建透支金额限值
        /// </summary>
        /// <returns></returns>
        private DataParam CreateOverdraftLimit(string groupName, Uri parentUri)
        {
            // Same 4-byte, scale-100 layout as the alarm limits, with id 0x04001003. This
            // initializer does not set NeedAuthority.
            NumericalDataParam data = new NumericalDataParam(0x04001003, 4, AccessAuthority.Unidirectional, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = Resources.YUAN,
				GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Resources.TFL)
            };

            return data;
        }

        /// <summary>
        /// 创建囤积金额限值
        /// </summary>
        /// <returns></returns>
        private DataParam CreateHoardingAmountLimit(string groupName, Uri parentUri)
        {
            // The default equals Max (999999.99), so a new configuration starts at the largest
            // value the field allows rather than at zero like the other limits.
            NumericalDataParam data = new NumericalDataParam(0x04001004,4,AccessAuthority.Unidirectional,100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "999999.99",
                DispValue = "999999.99",
                Format = "%.2f",
                Unit = Resources.YUAN,
				GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Resources.AFL),
            };

            return data;
        }

        /// <summary>
        /// 创建合闸允许金额限值
        /// </summary>
        /// <returns></returns>
        private DataParam CreateClosingAmount(string groupName, Uri parentUri)
        {
            // Id 0x04001005, the last of the consecutive writable limits, with a default of 0.00.
            NumericalDataParam data = new NumericalDataParam(0x04001005,4,AccessAuthority.Unidirectional,100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = Resources.YUAN,
				GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Resources.CFL),
            };

            return data;
        }

        /// <summary>
        /// 创建退费金额限值
        /// </summary>
        /// <returns></returns>
        private DataParam CreateRefundAmount(string groupName, Uri parentUri)
        {
            // Unlike the other limits this one is ReadOnly, and it still sets NeedAuthority. It
            // has the same 4-byte, two-decimal layout with id 0x04001006.
            NumericalDataParam data = new NumericalDataParam(0x04001006, 4, AccessAuthority.ReadOnly, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = Resources.YUAN,
				GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Resources.RF),
				NeedAuthority = true,
            };

            return data;
        }

        /// <summary>
        /// 创建免费电量阶梯表格
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="parentUri"></param>
        /// <returns></returns>
        private DataParam CreateFreeElectricityAmount(string groupName, Uri parentUri)
        {
            // A 3-byte integer with scale 1 and Format %d, so values are whole numbers from 0 to
            // 65535.
            NumericalDataParam data = new NumericalDataParam(0x04900002, 3, AccessAuthority.Unidirectional, 1)
            {
                Min = 0,
                Max = 65535,
                DefaultValue = "0",
                DispValue = "0",
                Format = "%d",
                Unit = Resources.YUAN,
				GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Resources.FRM)
            };

            return data;
        }

        /// <summary>
        /// 创建免费电量设置时区
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="parentUri"></param>
        /// <returns></returns>
        private DataParam CreateFreeElectricityAmountMonth(string groupName, Uri parentUri)
        {
            // Twelve bits of a 2-byte value form a per-month flag set. DispValue lists the twelve
            // bits as a bare string, while DefaultValue lists the same twelve values
            // comma-separated.
            StatDataParam data = new StatDataParam(0x04900003, 2, AccessAuthority.Unidirectional, false)
            {
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Resources.FRMM),
                StateOffDesc = Resources.GO_DOWN,
                StateOnDesc = Resources.NO_GO_DOWN,
                DispValue = "111111111111",
                DefaultValue = "1,1,1,1,1,1,1,1,1,1,1,1",
                Remark = Resources.GO_DOWN_DOWN,
            };

            // Bit 0 is labelled with month 1 and bit 11 with month 12 via the M0 format resource,
            // giving exactly one label per bit index used in DispValue.
            for (int i = 0; i < 12; i++)
            {
                data.BitFunction.Add(i, string.Format(Resources.M0,  i + 1));
            }

            return data;
        }

        /// <summary>
        /// 创建免费电量设置时段
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="parentUri"></param>
        /// <returns></returns>
        private DataParam CreateFreeElectricityAmountTime(string groupName, Uri parentUri)
        {
            // The candidate keyed 9999 is the NO_GO_DOWN choice and the candidate keyed 1 is
            // GO_DOWN. EnableSubConfigKey is set to 1, the key of GO_DOWN, and the initial
            // DispValue is NO_GO_DOWN.
            EnumerableGroupDataParam data = new EnumerableGroupDataParam(0x04900001, 2, AccessAuthority.Unidirectional, true)
            {
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Resources.FMT),
                Candidates = new Dictionary<long, string> { { 9999, Resources.NO_GO_DOWN }, { 1, Resources.GO_DOWN } },
                EnableSubConfigKey = 1,
                DispValue = Resources.NO_GO_DOWN,
                Remark = "",
            };

            // The day sub-value sits under key 1 and is limited to 1–28, so it is valid in every
            // month. Its Uri nests under the parent's Uri.
            NumericalDataParam enableDateData = new NumericalDataParam(-1, 1, AccessAuthority.Unidirectional, 1)
            { Min = 1, Max = 28, DefaultValue = "1", DispValue = "1", Format = "%d", GroupTypeName = groupName, Uri = data.Uri.CreateUriBasedSelf(Resources.Day_Time_Day) };
            data.SubParams.Add(1, enableDateData);

            // The hour sub-value sits under key 0 with range 0–23. Together with the day at key 1
            // it fills the 2-byte value.
            NumericalDataParam enableHourData = new NumericalDataParam(-1, 1, AccessAuthority.Unidirectional, 1)
            { Min = 0, Max = 23, DefaultValue = "0", DispValue = "0", Format = "%d", GroupTypeName = groupName, Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Hour) };
            data.SubParams.Add(0, enableHourData);

            return data;
        }

        /// <summary>
        /// 创建购电金额及购电次数
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="parentUri"></param>
        /// <returns></returns>
        private DataParam CreatePurchaseAmountAndTimes(string groupName, Uri parentUri)
        {
            // An 8-byte read-only group split into two 4-byte halves: the count at offset 0 and
            // the amount at offset 4.
            ByteGroupDataParam data = new ByteGroupDataParam(0x04900000, 8, AccessAuthority.ReadOnly)
            {
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(Resources.BTC),
                NeedAuthority = true,
            };

            NumericalDataParam purchaseTimesData = new NumericalDataParam(-1, 4, AccessAuthority.ReadOnly, 1)
            {
                Min = 0,
                Max = 99999999,
                DefaultValue = "0",
                DispValue = "0",
                Format = "%d",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(Resources.BTC)
            };
            // The purchase count is a plain integer at scale 1, capped at 99999999.
            data.SubParams.Add(0, purchaseTimesData);

            NumericalDataParam purchaseAmountData = new NumericalDataParam(-1, 4, AccessAuthority.ReadOnly, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(Resources.MONY),
            };
            // The amount uses scale 100 and two decimals, like the amount limits.
            data.SubParams.Add(4, purchaseAmountData);
            return data;
        }

        /// <summary>
        /// 创建多回路功控项
        /// </summary>
        /// <returns></returns>
        private List<DataParam> CreatePowerProtectionSetting(string groupName, Uri parentUri, int circuitCount)
        {
            List<DataParam> result = new List<DataParam>();

            // One block per circuit. With a circuitCount of 0 or less the loop body never runs and
            // the list is empty.
            for (int i = 0; i < circuitCount; i++)
            {
                #region 创建功控投入状态
                // The status id is 0x04910000 plus 256 per circuit: circuit index 0 uses
                // 0x04910000 and index 2 uses 0x04910200.
                EnumerableDataParam isInData = new EnumerableDataParam((int)(0x04910000 + 256 * i), 1, AccessAuthority.Unidirectional, true)
                {
                    Candidates = new Dictionary<long, string> { { 0, Resources.Out }, { 1, Resources.In } },
                    GroupTypeName = groupName,
					Uri = parentUri.CreateUriBasedSelf(circuitCount <= 1 ? string.Format(Resources.PCS) : string.Format(Resources.LPCS, i + 1)),
					DefaultValue = Resources.Out,
					DispValue = Resources.Out
                };
                result.Add(isInData);
                #endregion

                #region 创建功控时间段
                // Eight time periods per circuit follow the status entry in the result list.
                for (int j = 0; j < 8; j++)
                {
                    // The period ids follow their circuit's status id, adding j+1. For circuit
                    // index 1 the periods are 0x04910101 through 0x04910108, so no period shares
                    // an id with a status entry.
                    EnumerableGroupDataParam enableTimeData = new EnumerableGroupDataParam((int)(0x04910000 + 256 * i + j + 1), 4, AccessAuthority.Unidirectional, true)
                    {
                        GroupTypeName = groupName,
						Uri = parentUri.CreateUriBasedSelf(circuitCount <= 1 ? string.Format(Resources.PTP, j + 1) : string.Format(Resources.LPTP, i + 1, j + 1)),
                        Candidates = new Dictionary<long, string> { { 99999999, Resources.Out }, { 1, Resources.In } },
                        EnableSubConfigKey = 1,
                        DispValue = Resources.Out,
                        Remark = "",
                    };

                    NumericalDataParam fromMonth = new NumericalDataParam(-1, 1, AccessAuthority.Unidirectional, 1)
                    { Min = 1, Max = 12, DefaultValue = "1", DispValue = "1", Format = "%d", GroupTypeName = groupName, Uri = enableTimeData.Uri.CreateUriBasedSelf(Resources.FROM_M) };
                    // The four 1-byte parts are keyed 3 down to 0: start month at 3, start day at
                    // 2, end month at 1, end day at 0. The defaults 1/1 to 12/31 cover the whole
                    // year.
                    enableTimeData.SubParams.Add(3, fromMonth);

                    NumericalDataParam fromDay = new NumericalDataParam(-1, 1, AccessAuthority.Unidirectional, 1)
                    { Min = 1, Max = 31, DefaultValue = "1", DispValue = "1", Format = "%d", GroupTypeName = groupName, Uri = enableTimeData.Uri.CreateUriBasedSelf(Resources.FROM_D) };
                    enableTimeData.SubParams.Add(2, fromDay);

                    NumericalDataParam toMonth = new NumericalDataParam(-1, 1, AccessAuthority.Unidirectional, 1)
                    { Min = 1, Max = 12, DefaultValue = "12", DispValue = "12", Format = "%d", GroupTypeName = groupName, Uri = enableTimeData.Uri.CreateUriBasedSelf(Resources.TO_M) };
                    enableTimeData.SubParams.Add(1, toMonth);

                    NumericalDataParam toDay = new NumericalDataParam(-1, 1, AccessAuthority.Unidirectional, 1)
                    { Min = 1, Max = 31, DefaultValue = "31", DispValue = "31", Format = "%d", GroupTypeName = groupName, Uri = enableTimeData.Uri.CreateUriBasedSelf(Resources.TO_D) };
                    enableTimeData.SubParams.Add(0, toDay);

                    result.Add(enableTimeData);
                }
                #endregion
            } 
            return result;
        }

        /// <summary>
        /// Builds the same status and eight-period layout, ids and labels as
        /// CreatePowerProtectionSetting. Its time periods additionally set Ox99Compacity to true;
        /// everything else is identical, so a change to one builder usually needs repeating in the
        /// other.
        /// </summary>
        private List<DataParam> CreatePowerProtection340DSetting(string groupName, Uri parentUri, int circuitCount)
        {
            List<DataParam> result = new List<DataParam>();

            for (int i = 0; i < circuitCount; i++)
            {
                #region 创建功控投入状态
                EnumerableDataParam isInData = new EnumerableDataParam((int)(0x04910000 + 256 * i), 1, AccessAuthority.Unidirectional, true)
                {
                    Candidates = new Dictionary<long, string> { { 0, Resources.Out }, { 1, Resources.In } },
                    GroupTypeName = groupName,
					Uri = parentUri.CreateUriBasedSelf(circuitCount <= 1 ? string.Format(Resources.PCS) : string.Format(Resources.LPCS, i + 1)),
					DefaultValue = Resources.Out,
					DispValue = Resources.Out
                };
                result.Add(isInData);
                #endregion

                #region 创建功控时间段
                for (int j = 0; j < 8; j++)
                {
                    // Apart from Ox99Compacity in this initializer, the ids, candidates and
                    // sub-value keys match the plain power-protection builder exactly.
                    EnumerableGroupDataParam enableTimeData = new EnumerableGroupDataParam((int)(0x04910000 + 256 * i + j + 1), 4, AccessAuthority.Unidirectional, true)
                    {
                        GroupTypeName = groupName,
						Uri = parentUri.CreateUriBasedSelf(circuitCount <= 1 ? string.Format(Resources.PTP, j + 1) : string.Format(Resources.LPTP, i + 1, j + 1)),
                        Candidates = new Dictionary<long, string> { { 99999999, Resources.Out }, { 1, Resources.In } },
                        EnableSubConfigKey = 1,
                        DispValue = Resources.Out,
                        Remark = "",
                        Ox99Compacity = true,
                    };

                    NumericalDataParam fromMonth = new NumericalDataParam(-1, 1, AccessAuthority.Unidirectional, 1)
                    { Min = 1, Max = 12, DefaultValue = "1", DispValue = "1", Format = "%d", GroupTypeName = groupName, Uri = enableTimeData.Uri.CreateUriBasedSelf(Resources.FROM_M) };
                    enableTimeData.SubParams.Add(3, fromMonth);

                    NumericalDataParam fromDay = new NumericalDataParam(-1, 1, AccessAuthority.Unidirectional, 1)
                    { Min = 1, Max = 31, DefaultValue = "1", DispValue = "1", Format = "%d", GroupTypeName = groupName, Uri = enableTimeData.Uri.CreateUriBasedSelf(Resources.FROM_D) };
                    enableTimeData.SubParams.Add(2, fromDay);

                    NumericalDataParam toMonth = new NumericalDataParam(-1, 1, AccessAuthority.Unidirectional, 1)
                    { Min = 1, Max = 12, DefaultValue = "12", DispValue = "12", Format = "%d", GroupTypeName = groupName, Uri = enableTimeData.Uri.CreateUriBasedSelf(Resources.TO_M) };
                    enableTimeData.SubParams.Add(1, toMonth);

                    NumericalDataParam toDay = new NumericalDataParam(-1, 1, AccessAuthority.Unidirectional, 1)
                    { Min = 1, Max = 31, DefaultValue = "31", DispValue = "31", Format = "%d", GroupTypeName = groupName, Uri = enableTimeData.Uri.CreateUriBasedSelf(Resources.TO_D) };
                    enableTimeData.SubParams.Add(0, toDay);

                    result.Add(enableTimeData);
                }
                #endregion
            }
            return result;
        }


        #region 购电记录
        /// <summary>
        /// 创建购电记录
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="parentUri"></param>
        /// <returns></returns>
        private List<DataParam> CreatePowerPurchaseRecord(string groupName, Uri parentUri)
        {
            List<DataParam> result = new List<DataParam>();

            // A fixed ten purchase records with ids 0x0333FF01 through 0x0333FF0A. The index also
            // numbers the LBR label from 1 to 10.
            for (int i = 0; i < 10; i++)
            {
                // Each record is 23 bytes long. The sub-parameter offsets below fill it
                // completely: the timestamp takes bytes 0–4, the bill number takes 5–6 and the
                // four amounts take 7–22.
                ByteMultiGroupDataParam data = new ByteMultiGroupDataParam(0x0333FF01 + i, 23, AccessAuthority.ReadWrite, true)
                {
                    GroupTypeName = groupName,
                    Uri = parentUri.CreateUriBasedSelf(string.Format(Resources.LBR,i+1))
                };

                // Inside the timestamp group the keys are byte positions: minute at 0, hour at 1,
                // day at 2, month at 3 and a two-digit year at 4. The lower bounds of 0 let an
                // empty record read as all zeros.
                Dictionary<int, DataParam> timeData = new Dictionary<int, DataParam>();
                NumericalDataParam yearData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
                {
                    Min = 0,
                    Max = 99,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Year),
                };
                timeData.Add(4, yearData);

                NumericalDataParam monthData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
                {
                    Min = 0,
                    Max = 12,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Month),
                };
                timeData.Add(3, monthData);

                NumericalDataParam dayData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
                {
                    Min = 0,
                    Max = 31,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Day),
                };
                timeData.Add(2, dayData);

                NumericalDataParam hourData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
                {
                    Min = 0,
                    Max = 23,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Hour),
                };
                timeData.Add(1, hourData);

                NumericalDataParam minData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
                {
                    Min = 0,
                    Max = 59,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Min),
                };
                timeData.Add(0, minData);

                // The whole five-byte timestamp group is registered at record offset 0.
                data.SubParams.Add(0, timeData);

                NumericalDataParam billIdData = new NumericalDataParam(-1, 2, AccessAuthority.ReadWrite, 1)
                {
                    Min = 0,
                    Max = 9999,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = data.Uri.CreateUriBasedSelf(Resources.TBR),
                };
                // The 2-byte bill number starts at offset 5, immediately after the timestamp, so
                // the first amount starts at 7.
                data.SubParams.Add(5, new Dictionary<int, DataParam> { { 0, billIdData } });

                // The order of these labels fixes which amount lands at which offset. Reordering
                // the list moves labels without moving the bytes.
                List<string> uriArray = new List<string> { Resources.BM, Resources.BRB, Resources.BAB, Resources.BLB };
                for (int j = 0; j < 4; j++)
                {
                    NumericalDataParam billAmounyData = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
                    {
                        Min = 0,
                        Max = 999999.99,
                        DefaultValue = "0.00",
                        DispValue = "0.00",
                        Format = "%.2f",
                        Unit = Resources.YUAN,
                        GroupTypeName = groupName,
                        Uri = data.Uri.CreateUriBasedSelf(uriArray[j]),
                    };
                    // The offset is 7 + 4 × j, giving 7, 11, 15 and 19. The last 4-byte amount
                    // ends at byte 23, the record length.
                    data.SubParams.Add(7 + 4 * j, new Dictionary<int, DataParam> { { 0, billAmounyData } });
                }
                result.Add(data);
            }
            return result;
        }

        /// <summary>
        /// 创建退费记录
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="parentUri"></param>
        /// <returns></returns>
        private List<DataParam> CreateRefundRecord(string groupName, Uri parentUri)
        {
            List<DataParam> result = new List<DataParam>();

            for (int i = 0; i < 10; i++)
            {
                // A fixed ten refund records with ids 0x03340001 through 0x0334000A, laid out like
                // the purchase records with the same timestamp and count positions.
                ByteMultiGroupDataParam data = new ByteMultiGroupDataParam(0x03340001 + i, 23, AccessAuthority.ReadWrite, true)
                {
                    GroupTypeName = groupName,
					Uri = parentUri.CreateUriBasedSelf(string.Format(Resources.LFR, i + 1))
                };

                Dictionary<int, DataParam> timeData = new Dictionary<int, DataParam>();
                NumericalDataParam yearData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
                {
                    Min = 0,
                    Max = 99,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Year),
                };
                timeData.Add(4, yearData);

                NumericalDataParam monthData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
                {
                    Min = 0,
                    Max = 12,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Month),
                };
                timeData.Add(3, monthData);

                NumericalDataParam dayData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
                {
                    Min = 0,
                    Max = 31,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Day),
                };
                timeData.Add(2, dayData);

                NumericalDataParam hourData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
                {
                    Min = 0,
                    Max = 23,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Hour),
                };
                timeData.Add(1, hourData);

                NumericalDataParam minData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
                {
                    Min = 0,
                    Max = 59,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Min),
                };
                timeData.Add(0, minData);

                data.SubParams.Add(0, timeData);

                NumericalDataParam billIdData = new NumericalDataParam(-1, 2, AccessAuthority.ReadWrite, 1)
                {
                    Min = 0,
                    Max = 9999,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = data.Uri.CreateUriBasedSelf(Resources.LBC),
                };
                data.SubParams.Add(5, new Dictionary<int, DataParam> { { 0, billIdData } });

                // Refund records carry three amounts, one fewer than purchase records.
                List<string> uriArray = new List<string> { Resources.RM, Resources.RBM, Resources.LAM};
                for (int j = 0; j < 3; j++)
                {
                    NumericalDataParam billAmounyData = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
                    {
                        Min = 0,
                        Max = 999999.99,
                        DefaultValue = "0.00",
                        DispValue = "0.00",
                        Format = "%.2f",
                        Unit = Resources.YUAN,
                        GroupTypeName = groupName,
                        Uri = data.Uri.CreateUriBasedSelf(uriArray[j]),
                    };
                    // Using the same 7 + 4 × j rule, the three amounts sit at offsets 7, 11 and
                    // 15.
                    data.SubParams.Add(7 + 4 * j, new Dictionary<int, DataParam> { { 0, billAmounyData } });
                }  
                result.Add(data);
            }
            return result;
        }

        #endregion

        #region 电费账单

        /// <summary>
        /// 创建本月或上月电费账单
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="parentUri"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private List<DataParam> CreatetMonthElectricityBill(string groupName, Uri parentUri, int type = 1)
        {
            List<DataParam> result = new List<DataParam>();

            // There are eleven labels: the total charge, then the total forward and four tariff
            // values, then the total reverse and four tariff values. Label index k is used at
            // offset 5 + 4 × k below.
            List<string> multiUri = new List<string> { "总电费", "正向有功电能", "费率1正向有功电能", "费率2正向有功电能", "费率3正向有功电能", "费率4正向有功电能", "反向有功电能", "费率1反向有功电能", "费率2反向有功电能", "费率3反向有功电能", "费率4反向有功电能"};
            // type 1 selects the current-month label and id. Any other value, such as the 2 passed
            // for last month, selects the last-month label and id.
            string uri = type == 1 ? "本月用电账单" : "上月用电账单";
            // The current-month bill uses id 0x03900001 and the last-month bill uses 0x03900002.
            // The 336-type builder uses the same pair.
            int addr = type == 1 ? 0x03900001 : 0x03900002;
            // The record is 49 bytes: a 5-byte timestamp plus eleven 4-byte values (5 + 44 = 49).
            ByteMultiGroupDataParam data = new ByteMultiGroupDataParam(addr, 49, AccessAuthority.ReadWrite, true)
            {
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(uri),
            };

            Dictionary<int, DataParam> timeData = new Dictionary<int, DataParam>();
            NumericalDataParam yearData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
            {
                Min = 0,
                Max = 99,
                DefaultValue = "0",
                DispValue = "0",
                Format = "%d",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Year),
            };
            timeData.Add(4, yearData);

            NumericalDataParam monthData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
            {
                Min = 0,
                Max = 12,
                DefaultValue = "0",
                DispValue = "0",
                Format = "%d",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Month),
            };
            timeData.Add(3, monthData);

            NumericalDataParam dayData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
            {
                Min = 0,
                Max = 31,
                DefaultValue = "0",
                DispValue = "0",
                Format = "%d",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Day),
            };
            timeData.Add(2, dayData);

            NumericalDataParam hourData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
            {
                Min = 0,
                Max = 23,
                DefaultValue = "0",
                DispValue = "0",
                Format = "%d",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Hour),
            };
            timeData.Add(1, hourData);

            NumericalDataParam minData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
            {
                Min = 0,
                Max = 59,
                DefaultValue = "0",
                DispValue = "0",
                Format = "%d",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Min),
            };
            timeData.Add(0, minData);

            // The timestamp group occupies offsets 0–4, laid out exactly as in the purchase
            // records.
            data.SubParams.Add(0, timeData);

            NumericalDataParam totalAmountData = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = Resources.YUAN,
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[0])
            };
            // The total charge is the only money value in this record. It sits at offset 5 with
            // scale 100 and the YUAN unit.
            data.SubParams.Add(5, new Dictionary<int, DataParam> { { 0, totalAmountData } });

            NumericalDataParam totalZxyggpAmountData = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = "kWh",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[1])
            };
            // The energy values follow in 4-byte steps, starting here at offset 9. Each is marked
            // kWh with scale 100 and two decimals.
            data.SubParams.Add(9, new Dictionary<int, DataParam> { { 0, totalZxyggpAmountData } });

            NumericalDataParam totalFXMAmountData1 = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = "kWh",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[2])
            };
            // Offsets 13 through 25 hold the four tariff values for the forward direction, labels
            // 2–5.
            data.SubParams.Add(13, new Dictionary<int, DataParam> { { 0, totalFXMAmountData1 } });

            NumericalDataParam totalFXMAmountData2 = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = "kWh",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[3])
            };
            data.SubParams.Add(17, new Dictionary<int, DataParam> { { 0, totalFXMAmountData2 } });

            NumericalDataParam totalFXMAmountData3 = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = "kWh",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[4])
            };
            data.SubParams.Add(21, new Dictionary<int, DataParam> { { 0, totalFXMAmountData3 } });

            NumericalDataParam totalFXMAmountData4 = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = "kWh",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[5])
            };
            data.SubParams.Add(25, new Dictionary<int, DataParam> { { 0, totalFXMAmountData4 } });

            NumericalDataParam totalFXGzfAmountData = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = "kWh",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[6])
            };
            // Offset 29 starts the reverse-direction block. It mirrors the forward block: a total
            // here, then tariffs 1–4 at 33, 37, 41 and 45.
            data.SubParams.Add(29, new Dictionary<int, DataParam> { { 0, totalFXGzfAmountData } });

            NumericalDataParam totalFXGzfAmountData1 = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = "kWh",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[7])
            };
            data.SubParams.Add(33, new Dictionary<int, DataParam> { { 0, totalFXGzfAmountData1 } });

            NumericalDataParam totalFXGzfAmountData2 = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = "kWh",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[8])
            };
            data.SubParams.Add(37, new Dictionary<int, DataParam> { { 0, totalFXGzfAmountData2 } });

            NumericalDataParam totalFXGzfAmountData3 = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = "kWh",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[9])
            };
            data.SubParams.Add(41, new Dictionary<int, DataParam> { { 0, totalFXGzfAmountData3 } });

            NumericalDataParam totalFXGzfAmountData4 = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = "kWh",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[10])
            };
            // The value at offset 45 ends at byte 49, exactly the declared length.
            data.SubParams.Add(45, new Dictionary<int, DataParam> { { 0, totalFXGzfAmountData4 } });

            result.Add(data);

            return result;
        }

        /// <summary>
        /// 供应商336类型的
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="parentUri"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private List<DataParam> CreatetMonthElectricityBill_336Type(string groupName, Uri parentUri, int type = 1)
        {
            List<DataParam> result = new List<DataParam>();

            // There are sixteen labels in offset order. The first eleven are used with literal
            // offsets; labels 11–15 are used through the uriIndex counter below.
            List<string> multiUri = new List<string> { "电流互感器变比", "总电费金额", "补贴账户抵扣金额", "补贴账户剩余金额", "充值账户月初余额", "充值账户实际扣费金额", "充值账户月末余额", "费率1电价", "费率2电价", "费率3电价", "费率4电价", "正向总有功电能", "费率1正向总有功电能", "费率2正向总有功电能", "费率3正向总有功电能", "费率4正向总有功电能" };
            string uri = type == 1 ? "本月用电账单" : "上月用电账单";
            int addr = type == 1 ? 0x03900001 : 0x03900002;
            // The 336-type bill is 69 bytes: a 5-byte timestamp plus sixteen 4-byte values (5 + 64
            // = 69). It shares its ids with the 320 type, so the Type attribute alone decides
            // which layout is used.
            ByteMultiGroupDataParam data = new ByteMultiGroupDataParam(addr, 69, AccessAuthority.ReadWrite, true)
            {
                GroupTypeName = groupName,
                Uri = parentUri.CreateUriBasedSelf(uri),
            };

            Dictionary<int, DataParam> timeData = new Dictionary<int, DataParam>();
            NumericalDataParam yearData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
            {
                Min = 0,
                Max = 99,
                DefaultValue = "0",
                DispValue = "0",
                Format = "%d",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Year),
            };
            timeData.Add(4, yearData);

            NumericalDataParam monthData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
            {
                Min = 0,
                Max = 12,
                DefaultValue = "0",
                DispValue = "0",
                Format = "%d",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Month),
            };
            timeData.Add(3, monthData);

            NumericalDataParam dayData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
            {
                Min = 0,
                Max = 31,
                DefaultValue = "0",
                DispValue = "0",
                Format = "%d",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Day),
            };
            timeData.Add(2, dayData);

            NumericalDataParam hourData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
            {
                Min = 0,
                Max = 23,
                DefaultValue = "0",
                DispValue = "0",
                Format = "%d",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Hour),
            };
            timeData.Add(1, hourData);

            NumericalDataParam minData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
            {
                Min = 0,
                Max = 59,
                DefaultValue = "0",
                DispValue = "0",
                Format = "%d",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Min),
            };
            timeData.Add(0, minData);

            data.SubParams.Add(0, timeData);

            // The ratio at offset 5 is an integer with scale 1 and defaults to 1 rather than 0.
            NumericalDataParam ctData = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 1)
            {
                Min = 0,
                Max = 99999999,
                DefaultValue = "1",
                DispValue = "1",
                Format = "%d",
                Unit = "",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[0])
            };
            data.SubParams.Add(5, new Dictionary<int, DataParam> { { 0, ctData } });

            NumericalDataParam totalAmountData = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = Resources.YUAN,
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[1])
            };
            // Money values from offset 9 to 29 use scale 100 and two decimals in YUAN.
            data.SubParams.Add(9, new Dictionary<int, DataParam> { { 0, totalAmountData } });

            NumericalDataParam subsidyDABalanceData = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = Resources.YUAN,
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[2])
            };
            data.SubParams.Add(13, new Dictionary<int, DataParam> { { 0, subsidyDABalanceData } });

            NumericalDataParam subsidyDBalanceData = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = Resources.YUAN,
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[3])
            };
            data.SubParams.Add(17, new Dictionary<int, DataParam> { { 0, subsidyDBalanceData } });

            // Only the opening balance here (offset 21) and the closing balance (offset 29) set
            // HighBitDirection; no other field in this class does.
            NumericalDataParam rechargeFABalanceData = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = Resources.YUAN,
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[4]),
                HighBitDirection = true
            };
            data.SubParams.Add(21, new Dictionary<int, DataParam> { { 0, rechargeFABalanceData } });

            NumericalDataParam rechargeFKBalanceData = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = Resources.YUAN,
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[5])
            };
            data.SubParams.Add(25, new Dictionary<int, DataParam> { { 0, rechargeFKBalanceData } });

            NumericalDataParam rechargeFBBalanceData = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = Resources.YUAN,
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[6]),
                HighBitDirection = true
            };
            data.SubParams.Add(29, new Dictionary<int, DataParam> { { 0, rechargeFBBalanceData } });

            // The four tariff prices at offsets 33–45 use scale 10000 and four decimals, matching
            // the tariff settings in CreateMultipleTariffSettings.
            NumericalDataParam totalFXMPriceData1 = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 10000)
            {
                Min = 0,
                Max = 9999.9999,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.4f",
                Unit = Resources.YUAN,
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[7])
            };
            data.SubParams.Add(33, new Dictionary<int, DataParam> { { 0, totalFXMPriceData1 } });


            NumericalDataParam totalFXMPriceData2 = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 10000)
            {
                Min = 0,
                Max = 9999.9999,
                DefaultValue = "0.0000",
                DispValue = "0.0000",
                Format = "%.4f",
                Unit = Resources.YUAN,
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[8])
            };
            data.SubParams.Add(37, new Dictionary<int, DataParam> { { 0, totalFXMPriceData2 } });


            NumericalDataParam totalFXMPriceData3 = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 10000)
            {
                Min = 0,
                Max = 9999.9999,
                DefaultValue = "0.0000",
                DispValue = "0.0000",
                Format = "%.4f",
                Unit = Resources.YUAN,
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[9])
            };
            data.SubParams.Add(41, new Dictionary<int, DataParam> { { 0, totalFXMPriceData3 } });


            NumericalDataParam totalFXMPriceData4 = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 10000)
            {
                Min = 0,
                Max = 9999.9999,
                DefaultValue = "0.0000",
                DispValue = "0.0000",
                Format = "%.4f",
                Unit = Resources.YUAN,
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[10])
            };
            data.SubParams.Add(45, new Dictionary<int, DataParam> { { 0, totalFXMPriceData4 } });

            // Both counters start at the last explicit values and are incremented before use. This
            // places the five energy values at offsets 49, 53, 57, 61 and 65 with label indices 11
            // through 15.
            int paramAddr = 45;
            int uriIndex = 10;

            NumericalDataParam totalZXGGPData = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = "kWh",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[++uriIndex])
            };
            // paramAddr += 4 makes this key 49, and ++uriIndex picks label 11, the forward total.
            data.SubParams.Add(paramAddr += 4, new Dictionary<int, DataParam> { { 0, totalZXGGPData } });

            NumericalDataParam totalFMXGGPData1 = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = "kWh",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[++uriIndex])
            };
            data.SubParams.Add(paramAddr += 4, new Dictionary<int, DataParam> { { 0, totalFMXGGPData1 } });

            NumericalDataParam totalFMXGGPData2 = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = "kWh",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[++uriIndex])
            };
            data.SubParams.Add(paramAddr += 4, new Dictionary<int, DataParam> { { 0, totalFMXGGPData2 } });

            NumericalDataParam totalFMXGGPData3 = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = "kWh",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[++uriIndex])
            };
            data.SubParams.Add(paramAddr += 4, new Dictionary<int, DataParam> { { 0, totalFMXGGPData3 } });

            NumericalDataParam totalFMXGGPData4 = new NumericalDataParam(-1, 4, AccessAuthority.ReadWrite, 100)
            {
                Min = 0,
                Max = 999999.99,
                DefaultValue = "0.00",
                DispValue = "0.00",
                Format = "%.2f",
                Unit = "kWh",
                GroupTypeName = groupName,
                Uri = data.Uri.CreateUriBasedSelf(multiUri[++uriIndex])
            };
            // The fifth increment gives offset 65 and label index 15. This 4-byte value ends at
            // byte 69, the declared length.
            data.SubParams.Add(paramAddr += 4, new Dictionary<int, DataParam> { { 0, totalFMXGGPData4 } });

            result.Add(data);

            return result;
        }


        #endregion

        #region 违章用电记录

        /// <summary>
        /// 创建违章用电记录
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="parentUri"></param>
        /// <param name="num"></param>
        /// <param name="circuitCount"></param>
        /// <returns></returns>
        private List<DataParam> CreateIllegalPowerUseageRecord(string groupName, Uri parentUri, int num, int circuitCount)
        {
            List<DataParam> result = new List<DataParam>();

            // Label 0 is used for the power value and label 1 for the circuit number. The
            // circuit-number label is used only when there are several circuits.
            List<string> multiUri = new List<string> { "违章电器有功功率值", "违章回路编号" };

            // The declared record length depends on the circuit count: 9 bytes when there are
            // several circuits, otherwise 8.
            int totalLen = circuitCount > 1 ? 9 : 8;

            // num records with ids 0x03910001 + i. With the default count of 8 the ids run
            // 0x03910001 through 0x03910008, and labels count from 1.
            for (int i = 0; i < num; i++)
            {
                ByteMultiGroupDataParam data = new ByteMultiGroupDataParam(0x03910001 + i, totalLen, AccessAuthority.ReadWrite, true)
                {
                    GroupTypeName = groupName,
                    Uri = parentUri.CreateUriBasedSelf(string.Format("上{0}次", i + 1) + "违章用电记录"),
                };

                Dictionary<int, DataParam> timeData = new Dictionary<int, DataParam>();
                NumericalDataParam yearData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
                {
                    Min = 0,
                    Max = 99,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Year),
                };
                timeData.Add(4, yearData);

                NumericalDataParam monthData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
                {
                    Min = 0,
                    Max = 12,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Month),
                };
                timeData.Add(3, monthData);

                NumericalDataParam dayData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
                {
                    Min = 0,
                    Max = 31,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Day),
                };
                timeData.Add(2, dayData);

                NumericalDataParam hourData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
                {
                    Min = 0,
                    Max = 23,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Hour),
                };
                timeData.Add(1, hourData);

                NumericalDataParam minData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
                {
                    Min = 0,
                    Max = 59,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    GroupTypeName = groupName,
                    Uri = data.Uri.CreateUriBasedSelf(Resources.Date_Min),
                };
                timeData.Add(0, minData);

                // The same five-byte timestamp group as the other records is placed at offset 0.
                data.SubParams.Add(0, timeData);

                // offset tracks the start of the next field. ix walks through the labels, so the
                // circuit-number label is taken only when that field is added.
                int offset = 0;
                int ix = 0;

                NumericalDataParam illegalPowerValueData = new NumericalDataParam(-1, 3, AccessAuthority.ReadWrite, 1)
                {
                    Min = 0,
                    Max = 999999,
                    DefaultValue = "0",
                    DispValue = "0",
                    Format = "%d",
                    Unit = "W",
                    GroupTypeName = groupName,
                    Uri = data.Uri.CreateUriBasedSelf(multiUri[ix++])
                };
                // The 3-byte power value goes at offset 5 (0 + 5), taking bytes 5–7. That makes an
                // 8-byte record when there is no circuit number.
                data.SubParams.Add(offset += 5, new Dictionary<int, DataParam> { { 0, illegalPowerValueData } });

                // The circuit number is added only for multi-circuit devices. This matches the
                // 9-byte length chosen above; a single-circuit record stops after the power value.
                if (circuitCount > 1)
                {
                    NumericalDataParam illegalCircuitNoData = new NumericalDataParam(-1, 1, AccessAuthority.ReadWrite, 1)
                    {
                        Min = 0,
                        Max = 99,
                        DefaultValue = "0",
                        DispValue = "0",
                        Format = "%d",
                        Unit = "",
                        GroupTypeName = groupName,
                        Uri = data.Uri.CreateUriBasedSelf(multiUri[ix++])
                    };
                    // The circuit number goes at offset 8 (5 + 3), directly after the 3-byte power
                    // value, and fills the ninth byte.
                    data.SubParams.Add(offset += 3, new Dictionary<int, DataParam> { { 0, illegalCircuitNoData } });
                }

                // Each record is appended as one group parameter, so the result holds exactly num
                // entries.
                result.Add(data);
            }
            return result;
        }

        #endregion

        #endregion
    }
}
