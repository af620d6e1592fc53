// 宿主程序替身（stubs/PC.Framework）：代替宿主框架的消息和异常上报，只含插件调用到的成员。
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Threading;
using PC.Framework.Core.Log;
using PC.Framework.Core.Utils;

namespace PC.Framework.Core
{
    /// <summary>
    /// 框架消息
    /// </summary>
    public class FrameworkMessage
    {
        public int Type { get; set; }

        public string Message { get; set; }
    }

    public class FrameworkMessageChangedEventArgs : EventArgs
    {
        public FrameworkMessage Message { get; set; }
    }

    public class FrameworkCore
    {
        public static FrameworkCore Instance { get; } = new FrameworkCore();

        /// <summary>
        /// 框架消息变化事件
        /// </summary>
        public event EventHandler<FrameworkMessageChangedEventArgs> FrameworkMessageChanged;

        /// <summary>
        /// 插件上报的异常
        /// </summary>
        public ConcurrentQueue<Exception> ReportedExceptions { get; } = new ConcurrentQueue<Exception>();

        /// <summary>
        /// 宿主发送框架消息
        /// </summary>
        public void SendMessage(int type, string message)
        {
            FrameworkMessageChanged?.Invoke(this, new FrameworkMessageChangedEventArgs { Message = new FrameworkMessage { Type = type, Message = message } });
        }

        /// <summary>
        /// 上报异常
        /// </summary>
        public void ReportException(object sender, Exception ex)
        {
            Singleton<FrameworkLog>.Instance.Error($"{sender?.GetType().Name} ReportException: {ex}");
            ReportedExceptions.Enqueue(ex);
        }
    }

    public class FrameworkGlobal
    {
        public static FrameworkGlobal Instance { get; } = new FrameworkGlobal();

        /// <summary>
        /// 已加载的插件
        /// </summary>
        public List<PluginBase> Plugs { get; } = new List<PluginBase>();

        /// <summary>
        /// 宿主主界面的调度器，由宿主设置
        /// </summary>
        public Dispatcher MainDispatcher { get; set; }
    }

    internal class FrameworkLog : LogBase
    {
        protected override string LoggerDir => "FrameworkLog";
    }
}
