/*
 * Builds the read-only variable-data parameters for a group element and adds its tree node.
 * CreateDeviceParams reads the Type attribute of each child element and calls the matching private
 * factory. The phase and circuit counts decide whether a quantity gets one item, one per phase A
 * to C, or one per circuit; the power quantities also get a total item first. Identifiers step by
 * 0x100 per item, and every item is stamped with the static group name as GroupTypeName under a
 * common parent URI. Harmonic and distortion data come as ByteMultiGroupDataParam packets whose
 * sub-items sit at even byte offsets.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.DLT645Config.Properties;

namespace GARDERA.DRALAVIA.DLT645Config {
	/// <summary>
	/// 通用变量数据设备创建器类
	/// </summary>
	public class ParameterDataGeneralCreator : IDeviceCreator {
		/// <summary>
		/// Never reassigned here, so every parameter this creator builds carries the same group
		/// name.
		/// </summary>
		private static string _groupName = "ParameterData";
		private static readonly ParameterDataGeneralCreator _instance = new ParameterDataGeneralCreator();

		/// <summary>
		/// 属性访问值表示该创建器作用的组的标识符
		/// </summary>
		public static string GroupName {
			get { return _groupName; }
		}

		/// <summary>
		/// 单子模式构造器
		/// </summary>
		private ParameterDataGeneralCreator() {
		}

		/// <summary>
		/// 静态方法，返回单件的实例的引用参数
		/// </summary>
		/// <returns>返回通用变量数据设备创建器单件实例的引用</returns>
		public static ParameterDataGeneralCreator GetInstance() {
			return _instance;
		}

		/// <summary>
		/// 创建成组存储在控件模型定义文档中设备数据
		/// </summary>
		/// <param name="groupElement">groupElement是组级元素,如AlarmSet</param>
		public List<DataParam> CreateDeviceParams(XElement groupElement, int phaseCount, int circuitCount) {
			var result = new List<DataParam>();

			// All parameters of the group hang below this URI: the RD resource name with the VD
			// resource name appended.
			Uri commonParentUri = new Uri(Resources.RD).CreateUriBasedSelf(Resources.VD);
			foreach(XElement child in groupElement.Elements()) {
				// A child without a Type attribute yields an empty string and, like any unknown
				// type, falls to the default case and adds nothing; a type listed twice adds its
				// parameters twice.
				string sType = XmlHelper.GetElementAttr(child, "Type", "");
				switch(sType) {
					case "VoltageData":
						result.AddRange(CreateVoltageData(_groupName, commonParentUri, phaseCount, circuitCount));
						break;
					case "CurrentData":
						result.AddRange(CreateCurrentData(_groupName, commonParentUri, phaseCount, circuitCount));
						break;
					case "InstantaneousActivePower":
						result.AddRange(CreateInstantaneousActivePower(_groupName, commonParentUri, phaseCount, circuitCount));
						break;
					case "InstantaneousReactivePower":
						result.AddRange(CreateInstantaneousReactivePower(_groupName, commonParentUri, phaseCount, circuitCount));
						break;
					case "InstantaneousApparentPower":
						result.AddRange(CreateInstantaneousApparentPower(_groupName, commonParentUri, phaseCount, circuitCount));
						break;
					case "PowerFactor":
						result.AddRange(CreatePowerFactor(_groupName, commonParentUri, phaseCount, circuitCount));
						break;
					case "MiscData":
						// Enum defaults to 0 when absent, and 0 selects both misc items.
						int amountEnum = XmlHelper.GetElementAttrInt(child, "Enum", 0, NumberStyles.Integer);
						result.AddRange(CreateMiscData(_groupName, commonParentUri, amountEnum));
						break;
					case "WaveformDistortion":
						// Both of these types add the voltage variant first and then the current
						// variant.
						result.AddRange(CreateVoltageWaveformDistortion(_groupName, commonParentUri, true));// 电压波形失真度
						result.AddRange(CreateVoltageWaveformDistortion(_groupName, commonParentUri, false));// 电流波形失真度
						break;
					case "HarmonicContent":
						result.AddRange(CreateVoltageHarmonicContent(_groupName, commonParentUri, true));// 电压谐波
						result.AddRange(CreateVoltageHarmonicContent(_groupName, commonParentUri, false));// 电流谐波
						break;
					default:
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// 对定义文档中创建的组进行了控件树显示节点的创建动作
		/// </summary>
		/// <param name="groupElement">groupElement是组级元素,如AlarmSet</param>
		/// <param name="rootNode">rootNode指的是需要添加节点的根节点</param>
		public void CreateTreeNode(XElement groupElement, ref TNode rootNode) {
			//计量参数
			if(!rootNode.ChildrenNodes.Exists(o => (o.Name == Resources.RD))) {
				// The RD node is created only when the root lacks one, so repeated calls share a
				// single RD node; each child sits one level below its parent.
				var rdNode = new TNode(Resources.RD, "", "", rootNode.Level + 1);
				rootNode.InsertNode(rdNode);
			}
			TNode rdTopNode = rootNode.ChildrenNodes.Find(o => (o.Name == Resources.RD));

			// Unlike the RD node, this node is inserted on every call; it is marked to show its
			// parameters in a data grid as real-time values.
			TNode parameterDataNode = new TNode("变量数据", "", "", rdTopNode.Level + 1);
			parameterDataNode.ConfigDispStyle = "Datagrid";
			parameterDataNode.ConfigType = "Realtime";
			rdTopNode.InsertNode(parameterDataNode);
		}

		#region 变量

		/// <summary>
		/// 创建电压变量类型的参数
		/// </summary>
		/// <param name="parentUri">电压变量类型参数所在的父子树Uri</param>
		/// <param name="phaseCount">三相设备</param>
		/// <param name="circuitCount">回路数不为0</param>
		private List<DataParam> CreateVoltageData(string groupName, Uri parentUri, int phaseCount, int circuitCount) {
			var result = new List<DataParam>();

			List<string> suffixNames = new List<string>();
			// Exactly one phase gives a single voltage item; any other count, including 0, gives
			// the three phase items A, B and C.
			if(phaseCount == 1) {
				suffixNames.Add(Resources.SV);
			} else {
				suffixNames.Add(Resources.AV);
				suffixNames.Add(Resources.BV);
				suffixNames.Add(Resources.CV);
			}
			for(int i = 0; i < suffixNames.Count; i++) {
				// The identifier rises by 0x100 per item, so the three phases get 0x02010100,
				// 0x02010200 and 0x02010300; each is a 2-byte value with one decimal, from 0 to
				// 999.9 V.
				var param = new NumericalDataParam(0x02010100 + 0x100 * i,
					2, AccessAuthority.ReadOnly, 10, true) {
					Min = 0,
					Max = 999.9,
					DefaultValue = 0 + "." + 0,
					DispValue = 0 + "." + 0,
					Format = "%.1f",
					Unit = "V",
					GroupTypeName = groupName,
					Uri = parentUri.CreateUriBasedSelf(suffixNames[i])
				};
				result.Add(param);
			}

			return result;
		}

		/// <summary>
		/// 创建电流变量类型的参数
		/// </summary>
		/// <param name="parentUri">电流变量类型参数所在的父子树Uri</param>
		/// <param name="circuitCount">回路数</param>
		private List<DataParam> CreateCurrentData(string groupName, Uri parentUri, int phaseCount, int circuitCount) {
			var result = new List<DataParam>();

			List<string> suffixNames = new List<string>();
			// Phase count takes precedence: more than one phase gives the A to C items whatever
			// the circuit count; one phase with several circuits gives one item per circuit,
			// numbered from 1; otherwise a single item.
			if(phaseCount > 1) {
				suffixNames.Add(Resources.AC);
				suffixNames.Add(Resources.BC);
				suffixNames.Add(Resources.CC);
			} else if(circuitCount > 1) {
				for(int i = 0; i < circuitCount; i++) {
					suffixNames.Add(string.Format(Resources.LC, i + 1));
				}
			} else {
				suffixNames.Add(Resources.SC);
			}
			for(int i = 0; i < suffixNames.Count; i++) {
				// With three circuits the identifiers are 0x02020100, 0x02020200 and 0x02020300;
				// values are 3 bytes with three decimals, between -799.999 and 799.999 A.
				var param = new NumericalDataParam(0x02020100 + 0x100 * i,
					3, AccessAuthority.ReadOnly, 1000, true) {
					Min = -799.999,
					Max = 799.999,
					DefaultValue = 0 + "." + 0 + 0 + 0,
					DispValue = 0 + "." + 0 + 0 + 0,
					Format = "%.3f",
					Unit = "A",
					GroupTypeName = groupName,
					Uri = parentUri.CreateUriBasedSelf(suffixNames[i]),
					HighBitDirection = true
				};
				result.Add(param);
			}

			return result;
		}

		/// <summary>
		/// 创建瞬时有功功率变量数据数组
		/// </summary>
		/// <param name="parentUri">瞬时有功功率变量数据数组所在父节点</param>
		private List<DataParam> CreateInstantaneousActivePower(string groupName, Uri parentUri, int phaseCount, int circuitCount) {
			var result = new List<DataParam>();

			List<string> suffixNames = new List<string>();
			// The total item comes before the per-phase or per-circuit items, so a three-phase
			// meter gets four items and a single-phase meter with two circuits gets three.
			if(phaseCount > 1) {
				suffixNames.Add(Resources.ITP);
				suffixNames.Add(Resources.AIP);
				suffixNames.Add(Resources.BIP);
				suffixNames.Add(Resources.CIP);
			} else if(circuitCount > 1) {
				suffixNames.Add(Resources.ITP);
				for(int i = 0; i < circuitCount; i++) {
					suffixNames.Add(string.Format(Resources.LIP, i+1));
				}
			} else {
				suffixNames.Add(Resources.IPP);
			}
			for(int i = 0; i < suffixNames.Count; i++) {
				// The base ends in 0000, so the total item at i = 0 is 0x02030000 and the first
				// phase or circuit follows at 0x02030100; values are 3 bytes with four decimals in
				// kW.
				var param = new NumericalDataParam(0x02030000 + 0x100 * i,
					3, AccessAuthority.ReadOnly, 10000, true) {
					Min = -79.9999,
					Max = 79.9999,
					DefaultValue = 0 + "." + 0 + 0 + 0 + 0,
					DispValue = 0 + "." + 0 + 0 + 0 + 0,
					Format = "%.4f",
					Unit = "kW",
					GroupTypeName = groupName,
					Uri = parentUri.CreateUriBasedSelf(suffixNames[i]),
					HighBitDirection = true
				};
				result.Add(param);
			}
			return result;
		}

		/// <summary>
		/// 创建瞬时无功功率变量数据数组
		/// </summary>
		/// <param name="parentUri">瞬时无功功率数组所在父节点</param>
		private List<DataParam> CreateInstantaneousReactivePower(string groupName, Uri parentUri, int phaseCount, int circuitCount) {
			var result = new List<DataParam>();

			List<string> suffixNames = new List<string>();
			// Same total-first layout as active power, from base 0x02040000, in kvar.
			if(phaseCount > 1) {
				suffixNames.Add(Resources.IVTP);
				suffixNames.Add(Resources.AIVP);
				suffixNames.Add(Resources.BIVP);
				suffixNames.Add(Resources.CIVP);
			} else if(circuitCount > 1) {
				suffixNames.Add(Resources.IVTP);
				for(int i = 0; i < circuitCount; i++) {
					suffixNames.Add(string.Format(Resources.LIPV, i + 1));
				}
			} else {
				suffixNames.Add(Resources.IVP);
			}
			for(int i = 0; i < suffixNames.Count; i++) {
				var param = new NumericalDataParam(0x02040000 + 0x100 * i,
					3, AccessAuthority.ReadOnly, 10000, true) {
					Min = -79.9999,
					Max = 79.9999,
					DefaultValue = 0 + "." + 0 + 0 + 0 + 0,
					DispValue = 0 + "." + 0 + 0 + 0 + 0,
					Format = "%.4f",
					Unit = "kvar",
					GroupTypeName = groupName,
					Uri = parentUri.CreateUriBasedSelf(suffixNames[i]),
					HighBitDirection = true
				};
				result.Add(param);
			}
			return result;
		}

		/// <summary>
		/// 创建瞬时视在功率变量数据数组
		/// </summary>
		/// <param name="parentUri">瞬时视在功率数组所在父节点</param>
		private List<DataParam> CreateInstantaneousApparentPower(string groupName, Uri parentUri, int phaseCount, int circuitCount) {
			var result = new List<DataParam>();

			List<string> suffixNames = new List<string>();
			// Same total-first layout again, from base 0x02050000, in kVA.
			if(phaseCount > 1) {
				suffixNames.Add(Resources.ISTP);
				suffixNames.Add(Resources.AISP);
				suffixNames.Add(Resources.BISP);
				suffixNames.Add(Resources.CISP);
			} else if(circuitCount > 1) {
				suffixNames.Add(Resources.ISTP);
				for(int i = 0; i < circuitCount; i++) {
					suffixNames.Add(string.Format(Resources.LISP, i + 1));
				}
			} else {
				suffixNames.Add(Resources.ISP);
			}
			for(int i = 0; i < suffixNames.Count; i++) {
				var param = new NumericalDataParam(0x02050000 + 0x100 * i,
					3, AccessAuthority.ReadOnly, 10000, true) {
					Min = -79.9999,
					Max = 79.9999,
					DefaultValue = 0 + "." + 0 + 0 + 0 + 0,
					DispValue = 0 + "." + 0 + 0 + 0 + 0,
					Format = "%.4f",
					Unit = "kVA",
					GroupTypeName = groupName,
					Uri = parentUri.CreateUriBasedSelf(suffixNames[i]),
					HighBitDirection = true
				};
				result.Add(param);
			}
			return result;
		}

		/// <summary>
		/// 创建功率因数变量数据数组
		/// </summary>
		/// <param name="parentUri">功率因数数组所在的父节点</param>
		private List<DataParam> CreatePowerFactor(string groupName, Uri parentUri, int phaseCount, int circuitCount) {
			var result = new List<DataParam>();

			List<string> suffixNames = new List<string>();
			if(phaseCount > 1) {
				suffixNames.Add(Resources.TPI);
				suffixNames.Add(Resources.API);
				suffixNames.Add(Resources.BPI);
				suffixNames.Add(Resources.CPI);
			} else if(circuitCount > 1) {
				suffixNames.Add(Resources.TPI);
				for(int i = 0; i < circuitCount; i++) {
					suffixNames.Add(string.Format(Resources.LPI, i + 1));
				}
			} else {
				suffixNames.Add(Resources.PI);
			}
			for(int i = 0; i < suffixNames.Count; i++) {
				// The total-first layout again, from base 0x02060000; power factors are 2-byte
				// values with three decimals and no unit, limited to -1 to 1.
				var param = new NumericalDataParam(0x02060000 + 0x100 * i,
					2, AccessAuthority.ReadOnly, 1000, true) {
					Min = -1,
					Max = 1,
					DefaultValue = 0 + "." + 0 + 0 + 0,
					DispValue = 0 + "." + 0 + 0 + 0,
					Format = "%.3f",
					Unit = "",
					GroupTypeName = groupName,
					Uri = parentUri.CreateUriBasedSelf(suffixNames[i]),
					HighBitDirection = true
				};
				result.Add(param);
			}

			return result;
		}

		/// <summary>
		/// 创建其他项参数数字类型的变量数组
		/// </summary>
		/// <param name="parentUri">其他项变量数据数组所在的父节点Uri</param>
		/// <param name="amountEnum">枚举信息根据XML中该项信息创建动态数组</param>
		private List<DataParam> CreateMiscData(string groupName, Uri parentUri, int amountEnum) {
			// Enum is read as two decimal digits, and a 1 in either place switches one item on:
			// Enum 10 gives "10" and only the Hz item, Enum 1 gives "01" and only the second item,
			// Enum 11 gives both.
			string sAmountEnum = amountEnum.ToString().PadLeft(2, '0');
			var result = new List<DataParam>();

			NumericalDataParam param;

			param = new NumericalDataParam(0x02800002, 2, AccessAuthority.ReadOnly, 100, true) {
				Min = 0,
				Max = 99.99,
				DefaultValue = 0 + "." + 0 + 0,
				DispValue = 0 + "." + 0 + 0,
				Format = "%.2f",
				Unit = "Hz",
				GroupTypeName = groupName,
				Uri = parentUri.CreateUriBasedSelf(Resources.NR)
			};
			// Enum 0 turns both items on; with more than two digits only the first two are
			// examined.
			if(sAmountEnum.Substring(0, 1).Equals("1") || amountEnum == 0) {
				result.Add(param);
			}

			// The second item is a 4-byte value up to 9999.9999, with a unit made of the YUAN
			// resource followed by /kWh.
			param = new NumericalDataParam(0x02800020, 4, AccessAuthority.ReadOnly, 10000, true) {
				Min = 0,
				Max = 9999.9999,
				DefaultValue = 0 + "." + 0 + 0,
				DispValue = 0 + "." + 0 + 0,
				Format = "%.4f",
				Unit = Resources.YUAN + "/kWh",
				GroupTypeName = groupName,
				Uri = parentUri.CreateUriBasedSelf(Resources.CP)
			};
			if(sAmountEnum.Substring(1, 1).Equals("1") || amountEnum == 0) {
				result.Add(param);
			}

			return result;
		}

		/// <summary>
		/// 创建电压波形失真度变量数组
		/// </summary>
		/// <param name="parentUri">电压波形失真度所在的父节点</param>
		/// <param name="votageOrCurrent">默认为true生成电压波形失真度；否则生成电流波形失真度</param>
		private List<DataParam> CreateVoltageWaveformDistortion(string groupName, Uri parentUri, bool votageOrCurrent = true) {
			var result = new List<DataParam>();

			var suffixNames = new List<string>();
			if(votageOrCurrent) {
				suffixNames = new List<string> { "A相电压波形失真度", "B相电压波形失真度", "C相电压波形失真度" };
			} else {
				suffixNames = new List<string> { "A相电流波形失真度", "B相电流波形失真度", "C相电流波形失真度" };
			}

			// The voltage and current variants differ only in their names and in this identifier.
			var identifier = votageOrCurrent ? 0x0208ff00 : 0x0209ff00;

			// One 6-byte packet holds the three 2-byte phase values.
			var param = new ByteMultiGroupDataParam(identifier, 6, AccessAuthority.ReadOnly, true) {
				GroupTypeName = groupName,
				Uri = parentUri.CreateUriBasedSelf(string.Format(votageOrCurrent ? "电压波形失真度" : "电流波形失真度"))
			};
			var k = 0;

			// keySeed is raised by 2 before each use, so the three sub-items get byte offsets 0, 2
			// and 4; k walks suffixNames in step with the loop.
			var keySeed = -2;
			foreach(var t in suffixNames) {
				var nParam = new NumericalDataParam(-1, 2, AccessAuthority.ReadOnly, 100, true) {
					Min = 0,
					Max = 99.99,
					DefaultValue = 0 + "." + 0 + 0,
					DispValue = 0 + "." + 0 + 0,
					Format = "%.2f",
					Unit = "%",
					GroupTypeName = groupName,
					Uri = param.Uri.CreateUriBasedSelf(suffixNames[k++])
				};
				// Each offset maps to a one-entry dictionary, keyed 0, that holds the sub-item.
				param.SubParams.Add(keySeed += 2, new Dictionary<int, DataParam> { { 0, nParam } });
			}

			result.Add(param);
			return result;
		}

		/// <summary>
		/// 创建电压谐波变量数组
		/// </summary>
		/// <param name="parentUri">创建数组所在的父节点</param>
		/// <param name="votageOrCurrent">默认为true生成电压谐波；否则生成电流谐波</param>
		private List<DataParam> CreateVoltageHarmonicContent(string groupName, Uri parentUri, bool votageOrCurrent = true) {
			var result = new List<DataParam>();

			List<string> suffixNames;
			List<int> identifiers;
			if(votageOrCurrent) {
				// The {0} placeholder takes the harmonic order in sub-item names; it is removed
				// together with the following character when the packet itself is named.
				suffixNames = new List<string> { "A相电压{0}次谐波含量", "B相电压{0}次谐波含量", "C相电压{0}次谐波含量" };
				identifiers = new List<int> { 0x020a01ff, 0x020a02ff, 0x020a03ff };
			} else {
				suffixNames = new List<string> { "A相电流{0}次谐波含量", "B相电流{0}次谐波含量", "C相电流{0}次谐波含量" };
				identifiers = new List<int> { 0x020b01ff, 0x020b02ff, 0x020b03ff };
			}
			var c = -1;

			for(var i = 0; i < suffixNames.Count; i++) {
				// One 42-byte packet per phase, holding 21 values of 2 bytes each.
				var param = new ByteMultiGroupDataParam(identifiers[i], 42, AccessAuthority.ReadOnly, true) {
					GroupTypeName = groupName,
					Uri = parentUri.CreateUriBasedSelf(string.Format(suffixNames[i].Replace("{0}次", "")))
				};
				var counts = 21;

				var keySeed = -2;
				// c starts at -1 and rises once per pass, so it equals i and picks the same phase
				// name template.
				c++;
				// Sub-items are numbered 1 to 21 in their names and placed at byte offsets 0, 2,
				// and so on up to 40.
				for(var difi = 0; difi < counts; difi++) {
					var nParam = new NumericalDataParam(-1, 2, AccessAuthority.ReadOnly, 100, true) {
						Min = 0,
						Max = 99.99,
						DefaultValue = 0 + "." + 0 + 0,
						DispValue = 0 + "." + 0 + 0,
						Format = "%.2f",
						Unit = "%",
						GroupTypeName = groupName,
						Uri = param.Uri.CreateUriBasedSelf(string.Format(suffixNames[c], difi + 1))
					};
					param.SubParams.Add(keySeed += 2, new Dictionary<int, DataParam> { { 0, nParam } });
				}
				result.Add(param);
			}
			return result;
		}

		#endregion
	}
}
