// 宿主程序替身（stubs/PC.Framework）：代替加载插件的宿主框架，只含插件调用到的成员。
using System.Threading.Tasks;

namespace PC.Framework.Core
{
    /// <summary>
    /// 插件基类，宿主加载插件后调用其启动、修复、停止
    /// </summary>
    public abstract class PluginBase
    {
        public abstract IPlugInfo PlugInfo { get; protected set; }

        public abstract Task StartWorkAsync(WorkParam param);

        public abstract Task RepairWorkAsync(WorkParam param);

        public abstract Task StopWorkAsync();

        public abstract RunningInfo GetRunningInfo();
    }

    /// <summary>
    /// 插件信息
    /// </summary>
    public interface IPlugInfo
    {
        string ID { get; }

        string Name { get; }
    }

    /// <summary>
    /// 插件启动参数
    /// </summary>
    public class WorkParam
    {
    }

    /// <summary>
    /// 插件运行状态
    /// </summary>
    public class RunningInfo
    {
        public string Name { get; private set; }

        public bool IsNormalRunning { get; private set; }

        /// <summary>
        /// 扩展信息
        /// </summary>
        public string ExtInfo { get; set; }

        public static RunningInfo Empty(string name)
        {
            return new RunningInfo { Name = name };
        }

        public void SetDefault()
        {
            IsNormalRunning = true;
        }

        public void SetEmpty()
        {
            IsNormalRunning = false;
        }
    }
}
