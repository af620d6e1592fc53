// 宿主程序替身（stubs/PC.Framework）：代替宿主框架的日志，写到程序目录下 Log/<LoggerDir>/。
using System;
using System.IO;

namespace PC.Framework.Core.Log
{
    public abstract class LogBase
    {
        private readonly object _lock = new object();

        protected abstract string LoggerDir { get; }

        public void Debug(string message)
        {
            Write("DEBUG", message);
        }

        public void Error(string message)
        {
            Write("ERROR", message);
        }

        private void Write(string level, string message)
        {
            var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", LoggerDir);
            lock (_lock)
            {
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + ".log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}");
            }
        }
    }
}
