using System;
using IxvaRix.Base.Properties;

namespace IxvaRix.Base.Entity
{
    /// <summary>
    /// 服务器返回信息
    /// </summary>
    [Serializable]
    public class ServiceErrorCode
    {
        /// <summary>
        /// 一个成功的状态
        /// </summary>
        public static ServiceErrorCode ServiceOk = new ServiceErrorCode(ErrorCodeType.Ok, 0, Resources.ServiceOk, ServiceErrorCodeType.Ok);

        /// <summary>
        /// 构造函数
        /// </summary>
        public ServiceErrorCode()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message">消息</param>
        public ServiceErrorCode(String message)
            : this(ErrorCodeType.Customized, 0xFFFF, message, ServiceErrorCodeType.Warn)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="exception">异常信息</param>
        public ServiceErrorCode(Exception exception)
            : this(ErrorCodeType.Customized, 0xFFFF, exception.Message, ServiceErrorCodeType.Warn)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="type">状态类型</param>
        /// <param name="errorCode">错误码</param>
        /// <param name="message">消息</param>
        /// <param name="level">等级</param>
        public ServiceErrorCode(ErrorCodeType type, uint errorCode, String message, ServiceErrorCodeType level = ServiceErrorCodeType.Error)
        {
            Type = type;
            // The stored code is the Type value plus errorCode, so the same errorCode gives
            // different codes for different types.
            ErrorCode = (uint)Type + errorCode;
            Message = message;
            Level = level;
        }

        /// <summary>
        /// 错定码
        /// </summary>
        public UInt32 ErrorCode { get; set; }

        /// <summary>
        /// 本地模块错误信息类型
        /// </summary>
        public ErrorCodeType Type { get; set; }

        /// <summary>
        /// 消息
        /// </summary>
        public String Message { get; set; }

        /// <summary>
        /// 消息级别
        /// </summary>
        public ServiceErrorCodeType Level { get; set; }

        /// <summary>
        /// 重写对象的"=="操作
        /// </summary>
        /// <param name="obj">被比较对象</param>
        /// <returns>比较结果</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var p = obj as ServiceErrorCode;
            if ((Object)p == null)
            {
                return false;
            }

            // Same value equality as the typed overload: equal ErrorCode and Type.
            return Equals(p);
        }

        /// <summary>
        /// 重写对象的"=="操作
        /// </summary>
        /// <param name="other">被比较对象</param>
        /// <returns>比较结果</returns>
        public bool Equals(ServiceErrorCode other)
        {
            if ((Object)other == null)
            {
                return false;
            }

            // Message and Level are not compared; two codes with equal ErrorCode and Type are
            // equal.
            return ErrorCode == other.ErrorCode && Type == other.Type;
        }

        /// <summary>
        /// 重写要素
        /// </summary>
        /// <returns>比较结果</returns>
        public override int GetHashCode()
        {
            int hashCode = (int)ErrorCode;
            hashCode = (hashCode * 397) ^ (int)Type;
            return hashCode;
        }

        /// <summary>
        /// 重载对象的"=="操作
        /// </summary>
        /// <param name="left">左比较对象</param>
        /// <param name="right">右比较对象</param>
        /// <returns>比较结果</returns>
        public static bool operator ==(ServiceErrorCode left, ServiceErrorCode right)
        {
            // Casts to Object compare references and avoid calling this operator again.
            if ((Object)left == (Object)right)
            {
                return true;
            }

            if ((Object)left == null || (Object)right == null)
            {
                return false;
            }

            return left.ErrorCode == right.ErrorCode && left.Type == right.Type;
        }

        /// <summary>
        /// 重载对象的"=="操作
        /// </summary>
        /// <param name="left">左比较对象</param>
        /// <param name="right">右比较对象</param>
        /// <returns>比较结果</returns>
        public static bool operator !=(ServiceErrorCode left, ServiceErrorCode right)
        {
            return !(left == right);
        }

        /// <summary>
        /// 转化字符串
        /// </summary>
        /// <returns>转化结果</returns>
        public override String ToString()
        {
            return Message;
        }
    }
}
