/*
 * Builds per-device MQTT transport settings from batches of register-code/value cells. FromData
 * has to run first: it resolves the model, validates each batch's SN and ID, and fills
 * RemoteAddress, RemotePort, DevIdentify and ParamSettings. GenerateCommSetting then reads that
 * state and clones one shared client template per device, giving each copy its own GUID client id
 * and topics built from the device's serial number.
 */
using GARDERA.ZENRIREX.Modbus;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace GARDERA.DRALAVIA.BatchMultyDownload
{
    public class BatchMultyDownloadSetting
    {
        public string RemoteAddress { get; set; }
       
        public ushort RemotePort { get; set; }

        public byte[] DevIdentify { get; set; }

        public List<DeviceMultyInfo> ParamSettings { get; set; }

        public string DeviceModelName { get; private set; }

        /// <summary>
        /// Returns false with errMsg on an unknown model, a repeated SN or a missing or unparsable
        /// ID. ParamSettings is reset at the start, so after a false return it still holds the
        /// devices accepted before the failing batch. Batches without a valid SN are skipped
        /// silently rather than rejected.
        /// </summary>
        public bool FromData(string remoteAddress, ushort port, string modelName, Dictionary<int, Dictionary<string, string>> batchDictionaries, out string errMsg, byte[] devIdentify = null)
        {
            errMsg = "";
            RemoteAddress = remoteAddress;
            RemotePort = port;
            ParamSettings = new List<DeviceMultyInfo>();
            // A null argument falls back to this fixed four-byte identifier, which every device's
            // Rc350MqttSettings then receives.
            DevIdentify = devIdentify?? new byte[4] { 0x00, 0x00, 0x01, 0x01 };
            var model = DeviceModelFactory.GetInstance().GetModel(modelName);
            if (model == null)
            {
                errMsg = "没有匹配的设备类型";
                return false;
            }
            DeviceModelName = modelName;
            var sns = new List<ulong?>();
            // Each inner dictionary becomes a list of cells, so register codes within one batch
            // are already unique. The outer key only orders the iteration and is not stored.
            var batchMultyDic = batchDictionaries.ToDictionary(b => b.Key, b => b.Value.Select(o => new CellMessage { RegisterCode = o.Key, CellValue = o.Value }).ToList());
            foreach (var st in batchMultyDic)
            {
                var batchMultyParams = st.Value.ToList();
                var sn = GetSn(batchMultyParams);
                if (!sn.HasValue)
                {
                    continue;
                }
                // Two batches that both carry SN "1234" produce one accepted device and then a
                // false return naming 1234.
                if (sns.Contains(sn))
                {
                    errMsg = $"参数配置重复{ sn }";
                    return false;
                }
                var id = GetId(batchMultyParams);
                if (id == null)
                {
                    errMsg = $"序列号:{ sn }的设备ID为空";
                    return false;
                }
                sns.Add(sn);
                var paramSetting = new DeviceMultyInfo
                {
                    Model = model,
                    ParamSettings = st.Value.ToList(),
                    CommId = id.Value,
                    SerialNumber = sn.Value
                };
                ParamSettings.Add(paramSetting);
            }
            return true;
        }

        public static Dictionary<string, List<string>> GetDeviceModels()
        {
            return DeviceModelFactory.GetInstance().ListModelInfos();
        }

        /// <summary>
        /// Depends on a successful FromData. If ParamSettings was never assigned, the foreach
        /// throws NullReferenceException.
        /// </summary>
        internal List<TransportMasterSetting> GenerateCommSetting(BatchMultyCommSetting commSetting)
        {
            var commclientSet = new ClientSettings(RemoteAddress, RemotePort, commSetting.SoftwareClientId);
            commclientSet.TopicPrefix = commSetting.TopicPrefix;
            commclientSet.UserName = commSetting.UserName;
            commclientSet.Password = commSetting.Password;
            commclientSet.SslEnabled = commSetting.SslEnabled;
            commclientSet.ConnectionTimeout = commSetting.ConnectionTimeout;
            commclientSet.PublishTimeout = commSetting.PublishTimeout;
            commclientSet.ReceiveTimeout = commSetting.ReceiveTimeout;
            commclientSet.KeepAlivePeriod = commSetting.KeepAlivePeriod;
            var transportSettings = new List<TransportMasterSetting>();
            foreach (var info in ParamSettings)
            {
                var clientId = Guid.NewGuid().ToString();
                // Copying per device keeps the ClientId assignment below from changing the shared
                // template. Only what XmlSerializer can round-trip survives into the copy.
                var commclientSetTmp = DeepCopyByXml(commclientSet);
                commclientSetTmp.ClientId = clientId;
                // The model's topic strings are format patterns. A pattern such as "dev/{0}/up"
                // with serial number 1234 yields "dev/1234/up".
                var rcSetting = new Rc350MqttSettings(String.Format(info.Model.PubTopic, info.SerialNumber), String.Format(info.Model.SubTopic, info.SerialNumber), DevIdentify, true, 0);
                rcSetting.DeviceSerialNumber = info.SerialNumber.ToString();
                var transSetting = new TransportMasterSetting
                {
                    CommClient = new RcMqtt350MultiClient(commclientSetTmp, rcSetting),
                    RegisterParams = ModelBussiniss.CreateRegisterParam(info.Model, info.ParamSettings),
                    CommId = info.CommId,
                    SerialNumber = info.SerialNumber
                };
                transportSettings.Add(transSetting);
            }
            return transportSettings;
        }

        private ulong? GetSn(List<CellMessage> batchMultyParams)
        {
            // The match is exact and case-sensitive, so a cell coded "sn" is not treated as the
            // serial number.
            var snStr = batchMultyParams.FirstOrDefault(o => o.RegisterCode.Equals("SN"));
            // The trimmed value must parse as ulong and be at most 10 characters. " 0123456789 "
            // is accepted, while an 11-digit value is rejected, and FromData then skips that whole
            // batch.
            if (snStr != null && ulong.TryParse(snStr.CellValue.Trim(), out ulong sn) && snStr.CellValue.Trim().Length <= 10)
            {
                // Removes the SN cell from FromData's working copy only; ParamSettings keeps it,
                // because CreateRegisterParam checks and strips SN and ID itself.
                batchMultyParams.Remove(snStr);
                return sn;
            }
            return null;
        }

        private byte? GetId(List<CellMessage> batchMultyParams)
        {
            var snStr = batchMultyParams.FirstOrDefault(o => o.RegisterCode.Equals("ID"));
            // Only 0–255 parse. A value like "256" makes FromData fail with the empty-ID message,
            // even though the cell exists.
            if (snStr != null && byte.TryParse(snStr.CellValue, out byte id))
            {
                batchMultyParams.Remove(snStr);
                return id;
            }
            return null;
        }

        /// <summary>
        /// 利用反射实现对象的深拷贝（利用Field）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        static T DeepCopyByReflect<T>(T obj)
        {
            //如果是字符串或值类型则直接返回
            if (obj is string || obj.GetType().IsValueType) return obj;

            // Throws if the runtime type has no parameterless constructor.
            object retval = Activator.CreateInstance(obj.GetType());
            FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance
                                        | BindingFlags.Static | BindingFlags.Public);

            foreach (FieldInfo field in fields)
            {
                try
                {
                    // A null field value makes the recursive GetType call throw, and the empty
                    // catch leaves that field at its default. Any other failing field is left the
                    // same way.
                    field.SetValue(retval, DeepCopyByReflect(field.GetValue(obj)));
                }
                catch
                {

                }
            }
            return (T)retval;
        }

        /// <summary>
        /// 通过DataContract序列化实现
        /// 
        /// ISerializable, [Serializable]
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        static T DeepCopyByBin<T>(T obj)
        {
            object retval;
            using (MemoryStream ms = new MemoryStream())
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                //序列化成流
                serializer.WriteObject(ms, obj);
                // Rewinds after writing; without it ReadObject would start at the end of the
                // stream and find nothing.
                ms.Seek(0, SeekOrigin.Begin);
                //反序列化成对象
                retval = serializer.ReadObject(ms);
                //关闭Stream 回收内存
                ms.Close();
            }
            return (T)retval;
        }

        /// <summary>
        /// 通过XML序列化实现
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        static T DeepCopyByXml<T>(T obj)
        {
            object retval;
            using (MemoryStream ms = new MemoryStream())
            {               
                // The serializer is built for the static type T. XmlSerializer requires that type
                // to have a public parameterless constructor.
                XmlSerializer xml = new XmlSerializer(typeof(T));
                xml.Serialize(ms, obj);
                ms.Seek(0, SeekOrigin.Begin);
                retval = xml.Deserialize(ms);
                ms.Close();
            }
            return (T)retval;
        }
    }
}
