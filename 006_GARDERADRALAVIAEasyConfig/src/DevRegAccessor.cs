/*
 * Reads and writes device configuration values by register id. Each id is resolved to
 * configuration resources in the device's function groups and to a Modbus register layout queried
 * from the device's support package. Writing a whole Value stores it in a per-device buffer keyed
 * by register id, then parses it into every matching resource. Writing a single byte first patches
 * that byte inside the buffered register value. Other properties, such as state, multiplicator,
 * enum candidates or bit lists, are set on the resources by reflection and followed by a change
 * notification when the type offers one. The offline subclass works on the editing configuration
 * only; the online subclass can also read registers from the device and send buffered registers
 * back through its communication service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Holds the shared register logic. Subclasses supply the buffer and the resource search, and
    /// the static factories pick the subclass from the device kind.
    /// </summary>
    public abstract class DevRegAccessor : IRegisterAccessor
    {
        /// <summary>
        /// Every layout, dictionary and data-format query goes through this service, scoped by
        /// _packageId.
        /// </summary>
        private readonly IDeviceSupportPackageBusiness _packageBusiness;
        private readonly string _packageId;

        /// <summary>
        /// Maps a register id to the whole register value last written through this accessor. It is
        /// read as a fallback for Value, as the base for byte edits, and as the source for
        /// WriteToDev.
        /// </summary>
        protected abstract IDictionary<string, object> RegBuffer { get; }

        /// <summary>
        /// Only the online accessor acts on readFromDev; the offline one always answers from the
        /// resources and the buffer.
        /// </summary>
        public abstract object GetRegProperty(string regId,
            string propertyName, bool readFromDev = false);
        public abstract object GetRegByteProperty(string regId,
            string propertyName, int byteIndex, bool readFromDev = false);

        public abstract void SetRegProperty(string regId,
            string propertyName, object value);
        public abstract void SetRegByteProperty(string regId,
            string propertyName, int byteIndex, object value);

        /// <summary>
        /// The online version reads quantity words starting at the register's address. The offline
        /// version returns an empty array.
        /// </summary>
        public abstract ushort[] ReadFromDev(string regId, ushort quantity);
        /// <summary>
        /// The online version sends only ids that have a buffered value. The offline version does
        /// nothing.
        /// </summary>
        public abstract void WriteToDev(IList<string> regIds);

        /// <summary>
        /// Returns the first resource in search order whose id matches, or null.
        /// </summary>
        protected abstract IDeviceResource FindRegById(string regId);
        /// <summary>
        /// Returns every matching resource, including nested sub-configs and command parameters, so
        /// one register id can update several resources.
        /// </summary>
        protected abstract List<IDeviceResource> FindAllRegsById(string regId);

        /// <summary>
        /// Both factories pass the device's support package id to the base constructor through the
        /// subclass.
        /// </summary>
        public static DevRegAccessor BuildDevRegAccessor(OfflineDevice offlineDevice)
        {
            return new OfflineDevRegAccessor(offlineDevice);
        }

        public static DevRegAccessor BuildDevRegAccessor(OnlineDevice onlineDevice)
        {
            return new OnlineDevRegAccessor(onlineDevice);
        }

        protected DevRegAccessor(string supportPackageId)
        {
            // The package service is obtained once per accessor and reused for all queries.
            _packageBusiness = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
            _packageId = supportPackageId;
        }

        public string PackageId
        {
            get { return _packageId; }
        }

        protected ModbusReg BuildModbusRegFromUri(Uri uri)
        {
            return _packageBusiness.QueryModbusRegByConfigUri(_packageId, uri);
        }

        /// <summary>
        /// Returns the register layout for the id. Callers fill its Data words and then parse it
        /// into a resource or a value.
        /// </summary>
        protected ModbusReg BuildModbusRegFromId(string regId)
        {
            return _packageBusiness.QueryModbusRegById(_packageId, regId);
        }

        /// <summary>
        /// Returns null when the first matching register is not a GroupConfig or has no sub-config
        /// with that Index.
        /// </summary>
        protected IDeviceResource FindRegByte(string regId, int byteIndex)
        {
            IDeviceResource regObj = FindRegById(regId);
            return FindByteUnderReg(regObj, byteIndex);
        }

        /// <summary>
        /// Gathers the byte resource under every register carrying this id and skips registers
        /// without one, so a byte edit reaches each of them.
        /// </summary>
        protected IList<IDeviceResource> FindAllRegBytes(string regId, int byteIndex)
        {
            List<IDeviceResource> resources = new List<IDeviceResource>();

            List<IDeviceResource> regObjs = FindAllRegsById(regId);
           
            foreach (IDeviceResource regObj in regObjs)
            {
                IDeviceResource resource = FindByteUnderReg(regObj, byteIndex);
                if (resource != null)
                {
                    resources.Add(resource);
                }
            }

            return resources;
        }

        /// <summary>
        /// Only a GroupConfig can contain bytes. The first sub-config whose runtime type has an
        /// Index property equal to byteIndex is returned. Index must hold an int for the cast to
        /// succeed. A non-group register, or no matching Index, gives null.
        /// </summary>
        private IDeviceResource FindByteUnderReg(IDeviceResource regObj, int byteIndex)
        {
            GroupConfig group;
            if (regObj is GroupConfig)
            {
                group = (GroupConfig)regObj;
                foreach (ParameterConfig subConfig in group.SubConfigs)
                {
                    PropertyInfo property = subConfig.GetType().GetProperty("Index");
                    if (property != null)
                    {
                        int index = (int)property.GetValue(subConfig, null);
                        if (byteIndex == index)
                        {
                            return subConfig;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the property from the first matching resource. The buffer is consulted only when
        /// that gives null.
        /// </summary>
        protected object GetRegPropertyValue(string regId,
            string propertyName)
        {
            IDeviceResource regObj = FindRegById(regId);
            object value = GetResourcePropertyValue(regObj, propertyName);
            if (value != null)
            {
                return value;
            }

            // The fallback applies only to Value. It covers both the case where no resource
            // carries the id and the case where an enum's text matched no candidate.
            if (RegBuffer.ContainsKey(regId) && propertyName == "Value")
            {
                return RegBuffer[regId];
            }

            return null;
        }

        protected object GetRegBytePropertyValue(string regId,
            string propertyName, int byteIndex)
        {
            IDeviceResource regObj = FindRegByte(regId, byteIndex);
            return GetResourcePropertyValue(regObj, propertyName);
        }

        /// <summary>
        /// Returns null for a null resource, so a missing register or byte reads as null rather
        /// than failing.
        /// </summary>
        private object GetResourcePropertyValue(IDeviceResource res, string propertyName)
        {
            if (res != null)
            {
                if (propertyName == "Value")
                {
                    // Enum configs keep the chosen candidate's text in Value, so reading Value
                    // returns the numeric key of that text instead.
                    if (res is EnumerableConfig)
                    {
                        EnumerableConfig config = (EnumerableConfig)res;
                        return GetEnumerableConfigValue(config.Candidates, config.Value);
                    }
                    if (res is ExtendEnumerableConfig)
                    {
                        ExtendEnumerableConfig config = (ExtendEnumerableConfig)res;
                        return GetEnumerableConfigValue(config.Candidates, config.Value);
                    }
                }

                // Any other name must be a public property on the resource's runtime type, because
                // the lookup is by reflection with no null check on the result.
                PropertyInfo property = res.GetType().GetProperty(propertyName);
                return property.GetValue(res, null);
            }

            return null;
        }

        protected void SetRegPropertyValue(string regId, 
            string propertyName, object value)
        {
            // Collects all matching resources first, so every one of them receives the same
            // update.
            List<IDeviceResource> resources = FindAllRegsById(regId);
            if (propertyName == "Value")
            {
                // The raw value is buffered before the resources are updated, so GetRegProperty's
                // fallback and WriteToDev see it even when no resource matches.
                RegBuffer[regId] = value;
            }

            SetResourcePropertyValue(regId, resources, propertyName, value);
        }

        protected void SetRegBytePropertyValue(string regId,
            string propertyName, int byteIndex, object value)
        {
            // Byte values bypass the whole-register buffer write in SetRegPropertyValue;
            // SetRegByteValue updates the buffer itself after patching the byte.
            IList<IDeviceResource> resources = FindAllRegBytes(regId, byteIndex);
            if (propertyName == "Value")
            {
                foreach (IDeviceResource res in resources)
                {
                    // (byte)value unboxes, so value must be a boxed byte. Each pass re-reads the
                    // buffer that the previous pass wrote, so repeated resources patch the same
                    // byte again to the same result.
                    this.SetRegByteValue(res as ParameterConfig,
                        regId, byteIndex, (byte)value);
                }
            }
            else
            {
                SetResourcePropertyValue(regId, resources, propertyName, value);
            }
        }

        private void SetResourcePropertyValue(string regId,
            IList<IDeviceResource> resources, string propertyName, object value)
        {
            foreach (IDeviceResource res in resources)
            {
                if (propertyName == "Value")
                {
                    // Value and Defalut go through the register layout, so the raw value is parsed
                    // into the resource's own representation.
                    this.SetRegValue(res as DeviceFunction, regId, value);
                }
                else if (propertyName == "Defalut")
                {
                    this.SetRegDefaultValue(res as DeviceFunction, regId, value);
                }
                else if (propertyName == "Mag")
                {
                    SetObjectProperty(res, "Multiplicator", value);
                }
                else if (propertyName == "Valid")
                {
                    // Any non-zero Valid value enables the resource; 0 disables it.
                    ConfigableState configState = Convert.ToInt32(value) == 0
                        ? ConfigableState.Disable : ConfigableState.Enable;
                    SetObjectProperty(res, "State", configState);
                }
                else if (propertyName == "Hide")
                {
                    // For Hide, 0 gives Enable and any non-zero value gives Hidden. Valid and Hide
                    // both write State, so whichever is set last wins.
                    ConfigableState configState = Convert.ToInt32(value) == 0
                        ? ConfigableState.Enable : ConfigableState.Hidden;
                    SetObjectProperty(res, "State", configState);
                }
                else if (propertyName == "IsNormallyOpen")
                {
                    bool isNormallyOpen = !(Convert.ToInt32(value) == 0);
                    SetObjectProperty(res, "IsNormallyOpen", isNormallyOpen);
                }
                else if (propertyName == "ValidEnum" || propertyName == "InvalidEnum")
                {
                    // value must be an IList<long> of keys. ValidEnum re-adds each key with its
                    // text from the package's full dictionary for this resource's URI; InvalidEnum
                    // removes the keys. The edit works on a new dictionary, which is then assigned
                    // back so the setter and the notification run. Example: candidates {0,1} with
                    // ValidEnum [2], where 2 is in the package dictionary, give {0,1,2}.
                    if (res is EnumerableConfig || res is ExtendEnumerableConfig)
                    {
                        Dictionary<long, string> dict = new Dictionary<long, string>(
                            this.GetPropertyValue<Dictionary<long, string>>(res, "Candidates"));
                        ModifyDictProperty(dict, GetRelatedDict(res.Uri),
                            (IList<long>)value, propertyName == "ValidEnum");
                        SetObjectProperty(res, "Candidates", dict);
                    }
                }
                else if (propertyName == "ValidBit" || propertyName == "InvalidBit")
                {
                    // Same add or remove rule as the enum case, applied to the BitFunction map of
                    // a StateConfig.
                    if (res is StateConfig)
                    {
                        Dictionary<long, string> dict = new Dictionary<long, string>(
                            this.GetPropertyValue<Dictionary<long, string>>(res, "BitFunction"));
                        ModifyDictProperty(dict, GetRelatedDict(res.Uri),
                            (IList<long>)value, propertyName == "ValidBit");
                        SetObjectProperty(res, "BitFunction", dict);
                    }
                    // A DigitalOutput stands for one bit. Its State changes only if its BitIndex
                    // is in the list; other outputs keep their state.
                    if (res is DigitalOutput)
                    {
                        SetDigitalOutputValidState((DigitalOutput)res,
                            (IList<long>)value, propertyName == "ValidBit");
                    }
                }
                else if (propertyName == "RegDataType")
                {
                    // The value is turned into a data format by the package service and assigned
                    // to the Format of the layout found by the resource's URI. Nothing is set if
                    // the URI resolves to no layout.
                    ModbusReg modbusReg = BuildModbusRegFromUri(res.Uri);
                    if (modbusReg != null)
                    {
                        modbusReg.Format = _packageBusiness.ConvertVarTypeToDataFormat(value);
                    }
                }
                else
                {
                    // Any other name is set directly by reflection and must be a writable public
                    // property whose type accepts value.
                    SetObjectProperty(res, propertyName, value);
                }
            }
        }

        /// <summary>
        /// Sets a property by reflection. If the type has a public NotifyPropertyChanged method, it
        /// is then called with the property name, so listeners learn of the change.
        /// </summary>
        private void SetObjectProperty(object obj, string propertyName, object value)
        {
            Type type = obj.GetType();
            PropertyInfo property = type.GetProperty(propertyName);
            property.SetValue(obj, value, null);

            MethodInfo method = type.GetMethod("NotifyPropertyChanged");
            if (method != null)
            {
                method.Invoke(obj, new object[] { propertyName });
            }
        }

        /// <summary>
        /// Reverse lookup: returns the first key, in the dictionary's enumeration order, whose text
        /// equals configValue, or null if none does. Example: {0:"Off",1:"On"} with "On" gives 1.
        /// </summary>
        private long? GetEnumerableConfigValue(IDictionary<long, string> enumDict, string configValue)
        {
            foreach (long key in enumDict.Keys)
            {
                if (enumDict[key] == configValue)
                {
                    return key;
                }
            }

            return null;
        }
        
        private Dictionary<long, string> GetRelatedDict(Uri uri)
        {
            return _packageBusiness.QueryDictByConfigUri(_packageId, uri);
        }

        /// <summary>
        /// Stores regValue in a layout for regId, then parses the layout's words into function.
        /// This is how a raw register value becomes a resource's typed value. The buffer is not
        /// touched here.
        /// </summary>
        protected void SetRegValue(DeviceFunction function, string regId, object regValue)
        {
            ModbusReg modbusReg = BuildModbusRegFromId(regId);
            StoreRegData(function, modbusReg, regValue);

            ModbusRegParser parser = new ModbusRegParser(_packageId);
            parser.ParseRegData(modbusReg, function);
        }

        /// <summary>
        /// Patches one byte of a register and keeps the rest of the register as it was. The base
        /// comes from the buffered value when there is one, otherwise from the resources' current
        /// values.
        /// </summary>
        private void SetRegByteValue(ParameterConfig config, string regId,
            int byteIndex, byte value)
        {
            ModbusReg modbusReg = BuildModbusRegFromId(regId);

            ModbusRegBuilder builder = new ModbusRegBuilder(_packageId);
            if (RegBuffer.ContainsKey(regId))
            {
                modbusReg.StoreRegData(RegBuffer[regId]);
            }
            else
            {
                // Seeded from the whole register (all its bytes), not from this one byte.
                builder.FillInRegData(FindRegById(regId) as ParameterConfig ?? config, modbusReg);
            }

            // Byte 0 is the low byte of the last word, and byte numbers rise towards the first
            // word, two per word. Example: with two words, byte 0 is the low byte of Data[1] and
            // byte 3 is the high byte of Data[0].
            int position = modbusReg.Data.Count - 1 - byteIndex / 2;
            if (byteIndex % 2 == 0)
            {
                // For an even index, the high byte is kept (x/256*256) and value becomes the low
                // byte, so 0x1234 with value 0xAB becomes 0x12AB.
                modbusReg.Data[position] = (ushort)(modbusReg.Data[position] / 256 * 256 + value);
            }
            else
            {
                // For an odd index, value becomes the high byte and the low byte (x%256) is kept,
                // so 0x1234 with 0xAB becomes 0xAB34.
                modbusReg.Data[position] = (ushort)(value * 256 + modbusReg.Data[position] % 256);
            }
            // The patched words are parsed back into a whole register value and buffered, so later
            // byte edits and WriteToDev build on this one.
            RegBuffer[regId] = modbusReg.ParseRegData();

            ModbusRegParser parser = new ModbusRegParser(_packageId);
            parser.ParseRegData(modbusReg, config);
        }

        /// <summary>
        /// A DigitalOutput's default is applied as its value. A ParameterConfig's default goes into
        /// DefaultValue only.
        /// </summary>
        private void SetRegDefaultValue(DeviceFunction function, string regId, object regValue)
        {
            if (function is DigitalOutput)
            {
                this.SetRegValue(function, regId, regValue);
            }

            if (function is ParameterConfig)
            {
                ParameterConfig config = (ParameterConfig)function;
                // The parse runs on the clone, and only the clone's resulting Value is copied into
                // DefaultValue, so the live config's Value is left as it was.
                ParameterConfig tempConfig = config.Clone();
                tempConfig.Relocate(null);
                SetRegValue(tempConfig, regId, regValue);
                config.DefaultValue = tempConfig.Value;
            }
        }

        /// <summary>
        /// Date-time structs need per-field packing; every other value is stored by the layout
        /// itself.
        /// </summary>
        private void StoreRegData(DeviceFunction function, ModbusReg modbusReg, object regValue)
        {
            if (function is StructConfig)
            {
                StructConfig structConfig = (StructConfig)function;
                if (structConfig.StructType == "DATETIME" ||
                    structConfig.StructType == "DATETIMENOMS" ||
                    structConfig.StructType == "DATETIMENOMIN")
                {
                    // Fields are packed two per word, high byte first: year minus 2000 with month,
                    // day with hour, and minute with second. For example, Min 30 and Sec 15 give
                    // 30*256+15 = 7695. The layout must have at least three words, and
                    // milliseconds fill a fourth word only when there is one.
                    modbusReg.Data[0] = (ushort)((this.GetPropertyValue<int>(regValue, "Year") - 2000) * 256 +
                        this.GetPropertyValue<int>(regValue, "Month"));
                    modbusReg.Data[1] = (ushort)(this.GetPropertyValue<int>(regValue, "Day") * 256 +
                        this.GetPropertyValue<int>(regValue, "Hour"));
                    modbusReg.Data[2] = (ushort)(this.GetPropertyValue<int>(regValue, "Min") * 256 +
                        this.GetPropertyValue<int>(regValue, "Sec"));
                    if (modbusReg.Data.Count == 4)
                    {
                        modbusReg.Data[3] = (ushort)this.GetPropertyValue<int>(regValue, "MSec");
                    }

                    return;
                }
            }

            modbusReg.StoreRegData(regValue);
        }

        /// <summary>
        /// Reads a public property by reflection and casts it. The property must exist and hold a
        /// T.
        /// </summary>
        private T GetPropertyValue<T>(object obj, string propertyName)
        {
            Type type = obj.GetType();
            return (T)type.GetProperty(propertyName).GetValue(obj, null);
        }

        private Dictionary<long, string> BuildDictProperty(IDictionary<long, string> regObjDict,
            IDictionary<long, string> originalDict, IList<long> keys, bool isValid)
        {
            Dictionary<long, string> dict = new Dictionary<long, string>(regObjDict);

            if (isValid)
            {
                foreach (long key in keys)
                {
                    if (originalDict.ContainsKey(key))
                    {
                        dict[key] = originalDict[key];
                    }
                }
            }
            else
            {
                foreach (long key in keys)
                {
                    dict.Remove(key);
                }
            }

            return dict;
        }

        /// <summary>
        /// Edits regObjDict in place. When isValid is true, each key found in originalDict is added
        /// or overwritten with its original text, and keys absent there are skipped. Otherwise each
        /// key is removed, and keys not present are ignored.
        /// </summary>
        private void ModifyDictProperty(IDictionary<long, string> regObjDict,
            IDictionary<long, string> originalDict, IList<long> keys, bool isValid)
        {
            if (isValid)
            {
                foreach (long key in keys)
                {
                    if (originalDict.ContainsKey(key))
                    {
                        regObjDict[key] = originalDict[key];
                    }
                }
            }
            else
            {
                foreach (long key in keys)
                {
                    regObjDict.Remove(key);
                }
            }
        }

        private bool GetDigitalOutputCoilType(DigitalOutput digitalOutput, IList<long> validBits)
        {
            return validBits.Contains(digitalOutput.BitIndex);
        }

        private ConfigableState GetDigitalOutputValidState(DigitalOutput digitalOutput, IList<long> validBits)
        {
            if (!validBits.Contains(digitalOutput.BitIndex))
            {
                return ConfigableState.Disable;
            }

            return ConfigableState.Enable;
        }

        private void SetDigitalOutputValidState(DigitalOutput digitalOutput,
            IList<long> bits, bool isValid)
        {
            if (bits.Contains(digitalOutput.BitIndex))
            {
                SetObjectProperty(digitalOutput, "State", isValid
                    ? ConfigableState.Enable : ConfigableState.Disable);
            }
        }

        /// <summary>
        /// Within each group, parameter configs are searched first, then data items, then control
        /// items, and the first hit across all groups is returned. Which hit is found first depends
        /// on the enumeration order of configGroups.
        /// </summary>
        protected IDeviceResource FindRegById<T>(IEnumerable<T> configGroups,
            string regId) where T : IDeviceFunctionGroup
        {
            foreach (T group in configGroups)
            {
                ParamConfigGroup paramConfigGroup = group as ParamConfigGroup;
                if (paramConfigGroup != null)
                {
                    IDeviceResource resource = FindRegById(paramConfigGroup.ParameterConfigData, regId);
                    if (resource != null)
                    {
                        return resource;
                    }
                }

                IDataItemCollection dataItemCollection = group as IDataItemCollection;
                if (dataItemCollection != null)
                {
                    IDeviceResource resource = FindRegById(dataItemCollection.DataItemCollection, regId);
                    if (resource != null)
                    {
                        return resource;
                    }
                }

                DeviceControlGroup deviceControlGroup = group as DeviceControlGroup;
                if (deviceControlGroup != null)
                {
                    IDeviceResource resource = FindRegById(deviceControlGroup, regId);
                    if (resource != null)
                    {
                        return resource;
                    }
                }
            }

            return null;
        }

        private ParameterConfig FindRegById(IList<ParameterConfig> configGroup, string regId)
        {
            foreach (ParameterConfig parameterConfig in configGroup)
            {
                ParameterConfig resource = FindRegById(parameterConfig, regId);
                if (resource != null)
                {
                    return resource;
                }
            }

            return null;
        }

        /// <summary>
        /// Searches depth first. A GroupConfig whose own id matches is returned before any of its
        /// sub-configs is examined.
        /// </summary>
        private ParameterConfig FindRegById(ParameterConfig config, string regId)
        {
            if (RegIdBelongsDeviceResource(regId, config))
            {
                return config;
            }

            GroupConfig group = config as GroupConfig;
            if (group != null)
            {
                foreach (ParameterConfig subConfig in group.SubConfigs)
                {
                    ParameterConfig resource = FindRegById(subConfig, regId);
                    if (resource != null)
                    {
                        return resource;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Digital outputs are checked before commands. For a WriteParameterCommand, its parameter
        /// tree is searched before the command itself is tested.
        /// </summary>
        private IDeviceResource FindRegById(DeviceControlGroup group, string regId)
        {
            foreach (var digitalOutput in group.DigitalOutputData)
            {
                if (RegIdBelongsDeviceResource(regId, digitalOutput))
                {
                    return digitalOutput;
                }
            }

            foreach (var command in group.DeviceControlCommandData)
            {
                if (command is WriteParameterCommand)
                {
                    ParameterConfig resource = FindRegById(
                        ((WriteParameterCommand)command).CommandParameter, regId);
                    if (resource != null)
                    {
                        return resource;
                    }
                }

                if (RegIdBelongsDeviceResource(regId, command))
                {
                    return command;
                }
            }

            return null;
        }

        /// <summary>
        /// A ParameterConfig matches on the last segment of its URI. A DigitalOutput matches on the
        /// segment before the last, so all bit outputs of one register share its id. Any other
        /// resource type never matches.
        /// </summary>
        private bool RegIdBelongsDeviceResource(string regId, IDeviceResource resource)
        {
            if (resource is ParameterConfig)
            {
                return resource.Uri.Segments.Last() == regId;
            }

            if (resource is DigitalOutput)
            {
                string[] segments = resource.Uri.Segments;
                return segments.Length >= 2 && segments[segments.Length - 2] == regId;
            }

            return false;
        }

        /// <summary>
        /// Unlike FindRegById, this collects every match from every group into one list, in the
        /// same group order.
        /// </summary>
        protected List<IDeviceResource> FindAllRegsById<T>(IEnumerable<T> configGroups,
            string regId) where T : IDeviceFunctionGroup
        {
            List<IDeviceResource> deviceResources = new List<IDeviceResource>();

            foreach (T group in configGroups)
            {
                ParamConfigGroup paramConfigGroup = group as ParamConfigGroup;
                if (paramConfigGroup != null)
                {
                    this.FindAllRegsById<ParameterConfig>(
                        paramConfigGroup.ParameterConfigData, regId, deviceResources);
                }

                IDataItemCollection dataItemCollection = group as IDataItemCollection;
                if (dataItemCollection != null)
                {
                    this.FindAllRegsById<ParameterConfig>(
                        dataItemCollection.DataItemCollection, regId, deviceResources);
                }

                DeviceControlGroup deviceControlGroup = group as DeviceControlGroup;
                if (deviceControlGroup != null)
                {
                    this.FindAllRegsById<DigitalOutput>(
                        deviceControlGroup.DigitalOutputData, regId, deviceResources);
                    this.FindAllRegsById<DeviceControlCommand>(
                        deviceControlGroup.DeviceControlCommandData, regId, deviceResources);
                }
            }

            return deviceResources;
        }

        /// <summary>
        /// A resource can be added and then also searched: a matching GroupConfig is added and its
        /// sub-configs are still visited, so a group and its children can both be returned.
        /// </summary>
        private void FindAllRegsById<T>(IList<T> functionGroup,
            string regId, IList<IDeviceResource> deviceResources) where T : IDeviceResource
        {
            foreach (var obj in functionGroup)
            {
                IDeviceResource resource = obj;
                if (RegIdBelongsDeviceResource(regId, resource))
                {
                    deviceResources.Add(resource);
                }

                if (resource is WriteParameterCommand)
                {
                    WriteParameterCommand command = (WriteParameterCommand)resource;
                    // A WriteParameterCommand's parameter is wrapped in a one-element list so the
                    // same recursion can search it.
                    this.FindAllRegsById(
                        new List<ParameterConfig> { command.CommandParameter },
                        regId, deviceResources);
                }

                if (resource is GroupConfig)
                {
                    GroupConfig group = (GroupConfig)resource;
                    this.FindAllRegsById(group.SubConfigs,
                        regId, deviceResources);
                }
            }
        }
    }

    /// <summary>
    /// Works only on the configuration being edited, with no device connection.
    /// </summary>
    class OfflineDevRegAccessor : DevRegAccessor
    {
        private readonly OfflineDevice _offlineDevice;

        public OfflineDevRegAccessor(OfflineDevice device)
            : base(device.ModelInfo.SupportPackageId)
        {
            _offlineDevice = device;
        }

        protected override IDictionary<string, object> RegBuffer
        {
            // Writes land in the offline device's own data buffer.
            get { return _offlineDevice.DeviceDataBuffer; }
        }

        public override object GetRegProperty(string regId, 
            string propertyName, bool readFromDev = false)
        {
            return GetRegPropertyValue(regId, propertyName);
        }

        public override object GetRegByteProperty(string regId,
            string propertyName, int byteIndex, bool readFromDev = false)
        {
            return GetRegBytePropertyValue(regId, propertyName, byteIndex);
        }

        public override void SetRegProperty(string regId,
            string propertyName, object value)
        {
            SetRegPropertyValue(regId, propertyName, value);
        }

        public override void SetRegByteProperty(string regId,
            string propertyName, int byteIndex, object value)
        {
            SetRegBytePropertyValue(regId, propertyName, byteIndex, value);
        }

        public override ushort[] ReadFromDev(string regId, ushort quantity)
        {
            return new ushort[0];
        }

        public override void WriteToDev(IList<string> regIds)
        {
            
        }

        protected override IDeviceResource FindRegById(string regId)
        {
            // Resources are searched in the editing configuration's values.
            return FindRegById(_offlineDevice.EditingConfigDict.Values, regId);
        }

        protected override List<IDeviceResource> FindAllRegsById(string regId)
        {
            return FindAllRegsById(_offlineDevice.EditingConfigDict.Values, regId);
        }
    }

    /// <summary>
    /// Works on a connected device's function groups and can reach the device through its
    /// communication service.
    /// </summary>
    class OnlineDevRegAccessor : DevRegAccessor
    {
        private readonly OnlineDevice _onlineDevice;

        public OnlineDevRegAccessor(OnlineDevice device)
            : base(device.ModelInfo.SupportPackageId)
        {
            _onlineDevice = device;
        }

        protected override IDictionary<string, object> RegBuffer
        {
            get { return _onlineDevice.DeviceDataBuffer; }
        }

        public override object GetRegProperty(string regId,
            string propertyName, bool readFromDev = false)
        {
            // With readFromDev set, propertyName is ignored. The register is read from the device
            // as many words as its layout has, then parsed into a raw value.
            if (readFromDev)
            {
                ModbusReg modbusReg = BuildModbusRegFromId(regId);
                ushort[] regData = ReadFromDev(regId, (ushort)modbusReg.Data.Count);
                modbusReg.StoreWords(regData);
                object value = modbusReg.ParseRegData();

                // A numerical config converts the raw value by parsing it into a clone, so the
                // live config is not changed by a read. Any other resource gets the raw value.
                NumericalConfig configObj = FindRegById(regId) as NumericalConfig;
                if (configObj != null)
                {
                    ParameterConfig tempConfig = configObj.Clone();
                    tempConfig.Relocate(null);
                    SetRegValue(tempConfig, regId, value);
                    return tempConfig.Value;
                }

                return value;
            }

            return GetRegPropertyValue(regId, propertyName);
        }

        public override object GetRegByteProperty(string regId,
            string propertyName, int byteIndex, bool readFromDev = false)
        {
            if (readFromDev)
            {
                ModbusReg modbusReg = BuildModbusRegFromId(regId);
                ushort[] regData = ReadFromDev(regId, (ushort)modbusReg.Data.Count);
                modbusReg.StoreWords(regData);
                object value = modbusReg.ParseRegData();

                // A ByteConfig converts the read value through a clone, as for numerical configs.
                // Otherwise the byte is cut straight out of the words read.
                ByteConfig byteConfig = FindRegByte(regId, byteIndex) as ByteConfig;
                if (byteConfig != null)
                {
                    ParameterConfig tempConfig = byteConfig.Clone();
                    tempConfig.Relocate(null);
                    SetRegValue(tempConfig, regId, value);
                    return tempConfig.Value;
                }

                // Uses the same byte numbering as SetRegByteValue. Example: with two words, byte 1
                // is regData[1]/256. An index past the words read returns 0.
                if (byteIndex < regData.Length * 2)
                {
                    int position = regData.Length - 1 -byteIndex / 2;
                    return byteIndex % 2 == 0 ? regData[position] % 256 : regData[position] / 256;
                }

                return 0;
            }

            return GetRegBytePropertyValue(regId, propertyName, byteIndex);
        }

        public override void SetRegProperty(string regId, 
            string propertyName, object value)
        {
            SetRegPropertyValue(regId, propertyName, value);
        }

        public override void SetRegByteProperty(string regId,
            string propertyName, int byteIndex, object value)
        {
            SetRegBytePropertyValue(regId, propertyName, byteIndex, value);
        }

        public override ushort[] ReadFromDev(string regId, ushort quantity)
        {
            ModbusReg modbusReg = BuildModbusRegFromId(regId);
            // Without a communication service, the layout's own words are returned and quantity is
            // ignored.
            CommService commService = _onlineDevice.Device.DevCommService;
            if (commService != null)
            {
                return commService.RegCommService.ReadRegisters(modbusReg.RegType,
                    modbusReg.StartAddress, quantity);
            }

            return modbusReg.Data.ToArray();
        }

        /// <summary>
        /// Only ids with a buffered value are sent. Each buffered value is written into its layout,
        /// and ModbusRegBuilder.MergeRegs combines the layouts before writing. Nothing is sent when
        /// there is no communication service.
        /// </summary>
        public override void WriteToDev(IList<string> regIds)
        {
            List<ModbusReg> regs = new List<ModbusReg>();
            foreach (string regId in regIds)
            {
                if (RegBuffer.ContainsKey(regId))
                {
                    ModbusReg modbusReg = BuildModbusRegFromId(regId);
                    modbusReg.StoreRegData(RegBuffer[regId]);
                    regs.Add(modbusReg);
                }
            }

            List<ModbusReg> modbusRegs = ModbusRegBuilder.MergeRegs(regs);

            CommService commService = _onlineDevice.Device.DevCommService;
            if (commService != null)
            {
                foreach (ModbusReg modbusReg in modbusRegs)
                {
                    commService.RegCommService.WriteRegisters(modbusReg);
                }
            }
        }

        protected override IDeviceResource FindRegById(string regId)
        {
            // Resources are searched in the online device's function groups.
            return FindRegById(_onlineDevice.FunctionGroupDict.Values, regId);
        }

        protected override List<IDeviceResource> FindAllRegsById(string regId)
        {
            return FindAllRegsById(_onlineDevice.FunctionGroupDict.Values, regId);
        }
    }
}
