using System;

namespace GARDERA.DRALAVIA.DLT645Config
{
    /// <summary>
    /// 配置参数的基类
    /// </summary>
    public abstract class DataParam
    {
        /// <summary>
        /// 参数Uri
        /// </summary>
        public DRALAVIA.EasyConfig.Uri Uri { get; set; }

        /// <summary>
        /// 参数标识
        /// </summary>
        public int Indentifier { get; set; }

        /// <summary>
        /// 参数长度
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// 访问权限
        /// </summary>
        public DRALAVIA.EasyConfig.AccessAuthority Authority { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 显示值
        /// </summary>
        public string DispValue { get; set; }

        /// <summary>
        /// 默认值
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// 备注信息
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 是否有BCD码
        /// </summary>
        public bool NeedBcd { get; protected set; }

        /// <summary>
        /// 组属性名称
        /// </summary>
        public string GroupTypeName { get; set; }

        /// <summary>
        /// 是否需要权限控制
        /// </summary>
        public bool NeedAuthority { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="indentifier"></param>
        /// <param name="length"></param>
        /// <param name="authority"></param>
        /// <param name="needBcd"></param>
        protected DataParam(int indentifier, int length, DRALAVIA.EasyConfig.AccessAuthority authority, bool needBcd)
        {
            // Remark starts as an empty string rather than null, so readers can use it without a
            // null check.
            Indentifier = indentifier;
            Length = length;
            Authority = authority;
            NeedBcd = needBcd;
            // This overload always turns authority control off; use the other overload to turn it
            // on.
            NeedAuthority = false;
            Remark = "";
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="indentifier"></param>
        /// <param name="length"></param>
        /// <param name="authority"></param>
        /// <param name="needBcd"></param>
        /// <param name="needAuthority">是否需要权限控制</param>
        protected DataParam(int indentifier, int length, DRALAVIA.EasyConfig.AccessAuthority authority, bool needBcd, bool needAuthority)
        {
            // Same as the shorter overload except that NeedAuthority comes from the caller.
            Indentifier = indentifier;
            Length = length;
            Authority = authority;
            NeedBcd = needBcd;
            NeedAuthority = needAuthority;
            Remark = "";
        }

        /// <summary>
        /// 设置简单属性的值
        /// </summary>
        /// <param name="val"></param>
        public virtual void SetSimpleValue(long val)
        {

        }

        /// <summary>
        /// 获取简单属性的值
        /// </summary>
        /// <returns></returns>
        public virtual long GetSimpleValue()
        {
            // The base class holds no simple value, so it always reports zero and ignores
            // SetSimpleValue; subclasses that store a value override both.
            return 0;
        }
    }
}
