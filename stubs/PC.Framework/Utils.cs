// 宿主程序替身（stubs/PC.Framework）：代替宿主框架的工具类和插件定义，只含插件调用到的成员。
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PC.Framework.Core.Utils
{
    public static class Singleton<T> where T : class, new()
    {
        private static readonly Lazy<T> _instance = new Lazy<T>(() => new T());

        public static T Instance => _instance.Value;
    }

    public static class FloderHelper
    {
        /// <summary>
        /// 文件夹下所有文件的大小之和
        /// </summary>
        public static long GetDirectoryLength(DirectoryInfo directory)
        {
            if (!directory.Exists)
            {
                return 0;
            }
            return directory.EnumerateFiles("*", SearchOption.AllDirectories).Sum(file => file.Length);
        }
    }
}

namespace PC.Plugins.Utils
{
    public enum MessageType
    {
        /// <summary>
        /// 监控开始或结束
        /// </summary>
        MonitorStartOrEnd = 1
    }

    public enum MonitorStatus
    {
        Start,
        End,
        Tick
    }

    public static class PluginsDefine
    {
        public static readonly KeyValuePair<string, string> Plug_PC_MicroCourse = new KeyValuePair<string, string>("Plug_PC_MicroCourse", "微课上传");
    }
}
