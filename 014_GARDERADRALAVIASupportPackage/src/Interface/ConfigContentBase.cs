using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    /// <summary>
    /// 定值项基类
    /// </summary>
    public abstract class ConfigContentBase
    {
        /// <summary>
        /// 定值项类型
        /// </summary>
        public ConfigContentType Type;
        /// <summary>
        /// 定值项名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 定值项名称1
        /// </summary>
        public string Name_En { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Desc { get; set; }
        /// <summary>
        /// 对应寄存器信息
        /// </summary>
        public RegisterBase Reg { get; set; }
        /// <summary>
        /// 折线图子节点
        /// </summary>
        public List<ConfigContentBase> ChildrenLst { get; set; }
        /// <summary>
        /// 是否不显示
        /// </summary>
        public byte Hide { get; set; }
        /// <summary>
        /// 关联命令
        /// </summary>
        public string Command { get; set; }
        /// <summary>
        /// 显示路径
        /// </summary>
        public string DisplayPath { get; set; }
        /// <summary>
        /// 优先级，展开时优先级>0的节点
        /// </summary>
        public int Priority { get; set; }
        /// <summary>
        /// ChildrenLst stays null with this constructor, so Clone in subclasses throws until it is
        /// set.
        /// </summary>
        public ConfigContentBase()
        {
            DisplayPath = "";
            Priority = 0;
        }
        /// <summary>
        /// Keeps the given register and child list as passed rather than copying them.
        /// </summary>
        public ConfigContentBase(string name, string nameEn, string desc, RegisterBase reg, List<ConfigContentBase> childrenLst, byte hide, string cmd)
        {
            Name = name;
            Name_En = nameEn;
            Desc = desc;
            Reg = reg;
            ChildrenLst = childrenLst;
            Hide = hide;
            // DisplayPath starts empty instead of null.
            Command = cmd;
            DisplayPath = "";
            Priority = 0;
        }

        /// <summary>
        /// 克隆一个定值项
        /// </summary>
        /// <returns></returns>
        public abstract ConfigContentBase Clone();

        /// <summary>
        /// 以从设备读取的字节流设置定制项的值
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public abstract bool SetValue(byte[] data);

        /// <summary>
        /// 获取定值项的值字符串
        /// </summary>
        /// <returns></returns>
        public abstract string GetValStr();
    }
}
