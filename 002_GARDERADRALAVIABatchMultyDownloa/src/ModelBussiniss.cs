/*
 * Turns one device's spreadsheet cell values into register writes for a device model.
 * CreateRegisterParam first validates and removes the SN and ID cells, and returns null if either
 * is missing or invalid. It then requires the IP, IP_LENGTH and IP_PORT cells to be all present or
 * all absent, and all filled or all empty; filled ones are validated and merged into one write
 * block. The remaining cells go through TransferToRegisterParam, which looks each code up in the
 * model and encodes its text with ValueCreator and ConvertHelper. The caller's list is changed in
 * place, and the address block and an optional ID2 write are appended at the end.
 */
using GARDERA.DRALAVIA.BatchMultyDownload;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace GARDERA.DRALAVIA.BatchMultyDownload
{
    internal static class ModelBussiniss
    {
        public static List<RegisterParam> CreateRegisterParam(DeviceModel model, List<CellMessage> batchMultyParams)
        {
            // 负责验证参数 和 将 Excel读入的文本值转换为 Modbus 寄存器真实值
            // 分开写主要是为了验证和解析部分可以对到 4G卡 和 350工程师站软件的开发中

            // 有效性判断 （必要性判断 - 序列号 && id 取值准确性）
            var sn = batchMultyParams.FirstOrDefault(o => o.RegisterCode.Equals("SN"));
            // SN must parse as a long and have at most 10 characters, the length of "4294967295";
            // "12345678901" fails on length.
            if (sn == null || !long.TryParse(sn.CellValue, out var snUlong) || sn.CellValue.Length > "4294967295".Length) return null;
            // Removing SN keeps it out of the conversion below, so it is checked but never
            // written.
            batchMultyParams.Remove(sn);

            var id = batchMultyParams.FirstOrDefault(o => o.RegisterCode.Equals("ID"));
            // ID must fit in a byte, 0 to 255; "300" makes the method return null.
            if (id == null || !byte.TryParse(id.CellValue, out var commId)) return null;
            var commIdStr = id.CellValue;
            batchMultyParams.Remove(id);

            var domainAndPort = batchMultyParams.FirstOrDefault(o => o.RegisterCode.Equals("IP"));
            var ipLength = batchMultyParams.FirstOrDefault(o => o.RegisterCode.Equals("IP_LENGTH"));
            var port = batchMultyParams.FirstOrDefault(o => o.RegisterCode.Equals("IP_PORT"));
            var ipList = new List<CellMessage>() { domainAndPort, ipLength, port };
            var addrRegisters = new List<RegisterParam>();
            // If all three address cells are absent this block is skipped; if only some are absent
            // it throws.
            if (ipList.Any(o => o != null))
            {
                if (ipList.Any(o => o == null)) throw new InvalidOperationException("IP,域名长度，端口必须同时设置或不设置");
                // When all three cells are present but every value is empty, they stay in the list
                // and TransferToRegisterParam skips them, so no address is written.
                if (ipList.Any(o => !String.IsNullOrEmpty(o.CellValue)))
                {
                    // 有一个为空，又有一个不为空 ==》 出错
                    if (ipList.Any(o => String.IsNullOrEmpty(o.CellValue))) throw new InvalidOperationException("IP,域名长度，端口必须同时设置或不设置");

                    // Throws NullReferenceException with a message if any of the three values is
                    // invalid, before any conversion happens.
                    VerifyIpParams(domainAndPort.CellValue, ipLength.CellValue, port.CellValue);

                    // TransferToRegisterParam
                    addrRegisters = TransferToRegisterParam(ipList, model, commIdStr);

                    // 地址连读 （地址首个寄存器字节长度 != 域名长度 ， 会造成存储出错。）
                    var combineAddr = CombinAddr(addrRegisters);
                    // The three writes become one block starting at IP's address, holding IP,
                    // IP_LENGTH and IP_PORT data in that order. With Init350's sizes that is 25 +
                    // 1 + 1 = 27 words.
                    addrRegisters = new List<RegisterParam> { combineAddr };
                    // Removed so the general conversion below does not write them a second time.
                    ipList.ForEach(o=> batchMultyParams.Remove(o));
                }
            }
            // 第二通信ID （id2） 为可没可有 
            var id2 = batchMultyParams.FirstOrDefault(o => o.RegisterCode.Equals("ID2"));
            // A filled ID2 is taken out so that it is converted last, after the address block; an
            // empty one stays in the list and is skipped.
            if (id2 != null && !string.IsNullOrEmpty(id2.CellValue)) batchMultyParams.Remove(id2);

            var ret = TransferToRegisterParam(batchMultyParams, model, commIdStr);
            if ((addrRegisters.Count > 0)) ret.AddRange(addrRegisters);
            if (id2 != null && !string.IsNullOrEmpty(id2.CellValue)) ret.AddRange(TransferToRegisterParam(new List<CellMessage>() { id2 }, model, commIdStr));
            return ret;

        }

        /// <summary>
        /// 将excel读入的文本值转换为 Modbus 寄存器真实值
        /// </summary>
        /// <param name="batchMultyParams"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static List<RegisterParam> TransferToRegisterParam(List<CellMessage> batchMultyParams, DeviceModel model, string id)
        {
            var registerParams = new List<RegisterParam>();
            foreach (var settings in batchMultyParams)
            {

                // Empty cells produce no write at all.
                if (string.IsNullOrEmpty(settings.CellValue)) continue;
                var temp = model.Registers.FirstOrDefault(r => r.RegisterCode.Equals(settings.RegisterCode));
                // An unknown code aborts the whole device with an exception rather than being
                // skipped.
                if (temp == null) throw new NullReferenceException($"点表存在未识别的寄存器编号：{settings.RegisterCode}");
                var registerParam = new RegisterParam
                {
                    Data = ValueCreator(settings.CellValue, temp.RegisterCount, temp.RegisterType, temp.Mag),
                    StartAddress = temp.Address,
                    RegisterType = temp.RegisterType
                };
                registerParams.Add(registerParam);
            }
            return registerParams;
        }
        /// <summary>
        /// 将 string 类型的值 转换为 对应寄存器类型的值
        /// </summary>
        /// <param name="cellValue"></param>
        /// <param name="length"></param>
        /// <param name="registerType"></param>
        /// <param name="mag"></param>
        /// <returns></returns>
        private static ushort[] ValueCreator(string cellValue, int length, string registerType, int mag)
        {
            // RegisterCount is in 16-bit registers, so doubling gives bytes; 2 registers give 4
            // bytes and come back as 2 words.
            length *= 2;
            if (registerType.Equals("NUMERIC"))
            {
                long result;
                if (mag > 0)
                {
                    // Text is read as a double and scaled, then Convert.ToInt64 rounds to nearest
                    // with halves going to even; "1.25" with Mag 100 gives 125.
                    var tempValue = Convert.ToDouble(cellValue);
                    tempValue *= mag;
                    result = Convert.ToInt64(tempValue);
                }
                else
                {
                    // Text that is not a whole number, such as "1.5", makes Convert.ToInt64 throw
                    // FormatException.
                    result = Convert.ToInt64(cellValue);
                }
                // isBcd is left false, so the number is written as plain binary.
                return ConvertHelper.GenerateIntArray(result, length);
            }

            if (registerType.Equals("STRING"))
            {
                // Text with more bytes than the register space makes GenerateAscii throw.
                return ConvertHelper.GenerateAscii(cellValue, length);
            }

            if (registerType.Equals("FLOAT"))
            {
                // The register count is ignored for FLOAT: the result is always 2 words. Text that
                // does not parse returns null Data.
                if (!float.TryParse(cellValue, out var result)) return null;
                return ConvertHelper.GenerateFloat(result);
            }
            // Any other RegisterType also leaves Data null.
            return null;
        }

        /// <summary>
        /// 将相邻地址寄存器数据 进行连读设置
        /// </summary>
        /// <param name="registers"></param>
        /// <returns></returns>
        private static RegisterParam CombinAddr(List<RegisterParam> registers)
        {
            // The block starts at the first register's address, and the later entries' own
            // addresses are dropped; an empty list throws here.
            var startAddress = registers[0].StartAddress;
            var data = new List<ushort>();
            registers.ForEach(o => { data.AddRange(o.Data.ToList()); });

            RegisterParam concatAddrs = new RegisterParam
            {
                Data = data.ToArray(),
                StartAddress = startAddress,
                RegisterType = registers[0].RegisterType
            };
            return concatAddrs;
        }


        private static void VerifyIpParams(string ip, string ipLength, string port)
        {
            // Throws NullReferenceException with a message; the caller does not catch it.
            if (!VerifyIP(ip)) throw new NullReferenceException("IP设置错误!");

            int ipLen = -1;
            // The length must parse and lie between 0 and 50 inclusive.
            if (!(Int32.TryParse(ipLength, System.Globalization.NumberStyles.Number, null, out ipLen)
                && (ipLen >= 0 && ipLen <= 50))) throw new NullReferenceException("ip长度错误");

            int portNum = -1;
            // The port must parse and lie between 0 and 65535 inclusive.
            if (!Int32.TryParse(port, System.Globalization.NumberStyles.Number, null, out portNum)
                || (portNum < 0 || portNum > 65535)) throw new NullReferenceException("port端口错误");
        }
        private static bool VerifyIP(string content)
        {
            string pattern = @"^([0-9]|[0-9][0-9]|[01][0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[0-9][0-9]|[01][0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
            Regex regex = new Regex(pattern);
            bool valid = false;
            // Null, empty or whitespace-only text is rejected before the regex runs.
            if (string.IsNullOrWhiteSpace(content))
            {
                valid = false;
            }
            else
            {
                valid = regex.IsMatch(content);
            }
            return valid;
        }
    }
}
