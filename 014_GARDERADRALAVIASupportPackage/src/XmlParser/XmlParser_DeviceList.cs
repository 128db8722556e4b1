/*
 * Loads and saves the device support list XML. Parse turns each root child into a DeviceSupport,
 * maps its Name through OemConfig, reads protocol versions from a ProtocolInfo child and reads
 * option segments from an OptionInfo child. Save goes the other way, rebuilding every Device
 * element from DevLstInfo with GenerateProtocolXle and GenerateOptionInfoXle. DevLstInfo is the
 * shared state: Parse clears and refills it, and callers edit it before Save.
 */
using AdvancedConfigManager;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    public class XmlParser_DeviceList : XmlFileBase
    {
        public DeviceSupportList DevLstInfo { get; set; }

        /// <summary>
        /// 构
        /// </summary>
        public XmlParser_DeviceList()
        {
            this.DevLstInfo = new DeviceSupportList();
        }

        protected override bool Parse(XDocument xmlDoc)
        {
            if (xmlDoc == null)
            {
                return false;
            }

            // Clearing first makes a repeated Parse replace the list rather than append to it.
            DevLstInfo.DevLst.Clear();
            DeviceSupport dev;
            OptionSeg optSeg;

            foreach (var xeDevice in xmlDoc.Root.Elements())
            {
                dev = new DeviceSupport();

                // Element names are not checked here; every root child counts as a device.
                dev.DevType = OemConfig.ObtainMappingDevType(GetAttr_t(xeDevice, "Name"));

                // Children other than ProtocolInfo and OptionInfo are ignored. A second
                // ProtocolInfo replaces the versions of the first, since a fresh list is assigned
                // each time.
                foreach (var xeInfo in xeDevice.Elements())
                {
                    if (xeInfo.Name == "ProtocolInfo")
                    {
                        dev.VersionLst = new List<ProtocolVersion>();
                        ParseVersionLst(xeInfo, dev.VersionLst);
                    }
                    else if (xeInfo.Name == "OptionInfo")
                    {
                        dev.OnlineOptionMatchCmd = GetAttr_t(xeInfo, "OnlineOptionMatchCommand");
                        //可选项信息
                        foreach (var _OptSeg in xeInfo.Elements())
                        {
                            optSeg = ParseOptionSegXElement(_OptSeg);
                            // Segments for which ParseOptionSegXElement returns null are left out.
                            if (optSeg != null)
                            {
                                dev.OptionLst.Add(optSeg);
                            }
                        }
                    }
                }

                DevLstInfo.DevLst.Add(dev);
            }

            return true;
        }

        /// <summary>
        /// Runs only when the element has children. Every child, whatever its element name, becomes
        /// one ProtocolVersion built from its Version and Type attributes, with Extra stored as
        /// read.
        /// </summary>
        private void ParseVersionLst(XElement devXle, List<ProtocolVersion> verLst)
        {
            if (devXle.HasElements)
            {
                if (verLst == null)
                {
                    verLst = new List<ProtocolVersion>();
                }
                ProtocolVersion protocol;
                foreach (var proXe in devXle.Elements())
                {
                    protocol = new ProtocolVersion(GetAttr_t(proXe, "Version"), this.ConvertProtocolType(GetAttr_t(proXe, "Type")));
                    protocol.VerExtra = GetAttr_t(proXe, "Extra");
                    verLst.Add(protocol);
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole root from DevLstInfo while keeping the root element of the existing
        /// file. It returns true after a successful write; any exception is swallowed and false is returned.
        /// </summary>
        public override bool Save()
        {
            try
            {
                // The file at xmlPath must already exist; otherwise XDocument.Load throws and the
                // catch turns that into false.
                var xDoc = XDocument.Load(xmlPath);
                if (xDoc == null)
                {
                    return false;
                }
                // RemoveAll drops the root's attributes as well as its children, so only the
                // root's name carries over.
                xDoc.Root.RemoveAll();
                XElement devElem;
                foreach (var dev in DevLstInfo.DevLst)
                {
                    // DevType is written as DeviceSupport holds it, whereas Parse maps the Name
                    // through OemConfig when reading.
                    devElem = new XElement("Device", new XAttribute("Name", dev.DevType));
                    devElem.Add(GenerateProtocolXle(dev));
                    devElem.Add(GenerateOptionInfoXle(dev));
                    xDoc.Root.Add(devElem);
                }

                xDoc.Save(xmlPath);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Creates one Protocol element per version, with Type converted back to text; LINQ to XML
        /// skips null content, so Extra is omitted when VerExtra is null.
        /// </summary>
        private XElement GenerateProtocolXle(DeviceSupport devSupport)
        {
            XElement proNode = new XElement("ProtocolInfo");
            XElement vProNode;
            foreach (var ver in devSupport.VersionLst)
            {
                vProNode = new XElement("Protocol",
                    new XAttribute("Type", this.ConvertToProtocolStr(ver.VerType)),
                    new XAttribute("Version", ver.VerName),
                    ver.VerExtra == null ? null : new XAttribute("Extra", ver.VerExtra)
                    );
                proNode.Add(vProNode);
            }
            return proNode;
        }

        private XElement GenerateOptionInfoXle(DeviceSupport devSupport)
        {
            // The OnlineOptionMatchCommand attribute, like each segment's Name and Desc below, is
            // left out when null, while Optional is always written.
            XElement xleOption = new XElement("OptionInfo", devSupport.OnlineOptionMatchCmd == null ? null : new XAttribute("OnlineOptionMatchCommand", devSupport.OnlineOptionMatchCmd));
            XElement xleOptSeg;
            XElement xleOpt;
            foreach (var optSeg in devSupport.OptionLst)
            {
                xleOptSeg = new XElement("OptionSeg",
                    optSeg.Name == null ? null : new XAttribute("Name", optSeg.Name),
                    new XAttribute("Optional", optSeg.IsOptional),
                    optSeg.Desc == null ? null : new XAttribute("Desc", optSeg.Desc));

                foreach (var opt in optSeg.OptCmdLst)
                {
                    xleOpt = null;
                    // Command is written on an Opt only when opt.Cmd has non-whitespace text.
                    if (string.IsNullOrWhiteSpace(opt.Cmd))
                    {
                        xleOpt = new XElement("Opt",
                            new XAttribute("Key", opt.Key),
                            new XAttribute("Value", opt.Value)
                            );
                    }
                    else
                    {
                        xleOpt = new XElement("Opt",
                            new XAttribute("Key", opt.Key),
                            new XAttribute("Value", opt.Value),
                            new XAttribute("Command", opt.Cmd)
                            );
                    }

                    xleOptSeg.Add(xleOpt);
                }

                // A DeselectOpt child is added only when the segment has a non-blank deselect
                // command.
                if (!string.IsNullOrWhiteSpace(optSeg.DeselectCmd))
                {
                    xleOptSeg.Add(new XElement("DeselectOpt",
                        new XAttribute("Command", optSeg.DeselectCmd)));
                }

                xleOption.Add(xleOptSeg);
            }
            return xleOption;
        }
    }
}
