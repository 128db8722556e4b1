/*
 * Carries a CommState to handlers of a communication-state event; the constructor sets it once and
 * outside code can only read it.
 */
using System;


namespace GARDERA.DRALAVIA.EasyConfig
{  
    /// <summary>表示通信状态发生变化的事件参数</summary>
    public class CommStateChangedEventArgs : EventArgs
    {
        /// <summary>获取当前的通信状态</summary>
        public CommState State { get; private set; }

        /// <summary>初始化</summary>
        /// <param name="state">通信状态</param>
        public CommStateChangedEventArgs(CommState state)
        {
            State = state;
        }
    }
}
