/*
 * Plugs the micro-course uploader into the host framework: starting creates an upload manager,
 * subscribes to its status and to framework messages, and schedules a first check five seconds
 * later on a background thread. Monitor messages then drive the manager: End stops uploading on a
 * worker task and Tick runs another check. Upload state is published through RunningInfo.ExtInfo,
 * and repair restarts the plugin only when RunningInfo is not running normally.
 */
using MicroCourse.Common;
using MicroCourse.Log;
using MicroCourse.Service;
using PC.Framework.Core;
using PC.Framework.Core.Utils;
using PC.Plugins.Utils;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace MicroCourse
{
    public class MicroCoursePlug : PluginBase
    {
        internal RunningInfo RunningInfo { get;private set; } = RunningInfo.Empty(nameof(MicroCoursePlug));

        public override IPlugInfo PlugInfo { get; protected set; } = new MicroCoursePlugInfo();

        private IMicroCourseUpload _microCourseUploadMgr;

        /// <summary>
        /// 微课上传
        /// </summary>
        public IMicroCourseUpload MicroCourseUpload => _microCourseUploadMgr;

        public override async Task StartWorkAsync(WorkParam param)
        {
            // A new manager is created on each start, including restarts from RepairWorkAsync.
            _microCourseUploadMgr=new MicroCourseUploadMgr();
            _microCourseUploadMgr.UploadStatusChanged += UploadStatusChanged;

            FrameworkCore.Instance.FrameworkMessageChanged += FrameworkMessageChanged;

            DelayStartItems();

            RunningInfo.SetDefault();
            await Task.CompletedTask;
        }

        public override async Task RepairWorkAsync(WorkParam param)
        {
            if (RunningInfo.IsNormalRunning)
            {
                return;
            }
            await StopWorkAsync();
            await StartWorkAsync(param);
        }

        public override async Task StopWorkAsync()
        {
            // Unsubscribing stops Tick and End messages from reaching the manager once the plugin
            // is stopped.
            FrameworkCore.Instance.FrameworkMessageChanged -= FrameworkMessageChanged;

            RunningInfo.SetEmpty();
            await Task.CompletedTask;
        }

        public override RunningInfo GetRunningInfo()
        {
            return RunningInfo;
        }

        private void FrameworkMessageChanged(object sender, FrameworkMessageChangedEventArgs e)
        {
            try
            {
                if (e.Message.Type == (int)MessageType.MonitorStartOrEnd)
                {
                    Singleton<MicroCourseLog>.Instance.Debug("MicroCoursePlug::FrameworkMessageChanged Receive:" + e.Message.Message);
                    // Enum.Parse throws on text that is not a MonitorStatus name or number; the
                    // catch below logs and reports that.
                    var message = Enum.Parse<MonitorStatus>(e.Message.Message);
                    if (message == MonitorStatus.End)
                    {
                        // StopUpload runs on a pool thread so the message handler returns without
                        // waiting for it.
                        Task.Run(()=> 
                        {
                            _microCourseUploadMgr.StopUpload();
                        });
                    }
                    else if (message == MonitorStatus.Tick)
                    {
                        // The Tick check runs synchronously on whichever thread raised the
                        // framework message.
                        _microCourseUploadMgr.CheckMicroCourse(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Singleton<MicroCourseLog>.Instance.Error($"MicroCoursePlug::FrameworkMessageChanged error:{ex}");
                FrameworkCore.Instance.ReportException(this,new MicroCourseException(MicroCourseExceptionType.MicroCourseFrameworkMessageChangedException,ex));
            }
        }
        
        private void UploadStatusChanged(bool isUploading)
        {
            Singleton<MicroCourseLog>.Instance.Debug("MicroCoursePlug::UploadStatusChanged 微课上传结果: "+isUploading.ToString());
            // ExtInfo carries the bool as text, so readers see "True" or "False".
            RunningInfo.ExtInfo = isUploading.ToString();
        }

        private void DelayStartItems()
        {
            Thread thread = new Thread(() =>
            {
                Singleton<MicroCourseLog>.Instance.Debug("MicroCoursePlug::延时启动 触发微课上传检查");
                // The first check waits five seconds off the starting thread; IsBackground keeps
                // this thread from holding the process open.
                Thread.Sleep(5000);
                _microCourseUploadMgr.CheckMicroCourse(false);
            })
            {
                IsBackground=true
            };
            thread.Start();
        }

        private void CheckDiskSpace()
        {
            // CleaningDetectionSize is treated as megabytes: 5120 gives 5120 × 1024 × 1024 =
            // 5,368,709,120 bytes, and the 1024L literals keep the multiplication in long so it
            // does not overflow int.
            long limitSize = Config.Instance.AppSettings.CleaningDetectionSize * 1024L * 1024L;
            if (FloderHelper.GetDirectoryLength(new DirectoryInfo(Global.VideoPath)) + FloderHelper.GetDirectoryLength(new DirectoryInfo(Global.UploadFilesPath)) > limitSize)
            {
                FrameworkGlobal.Instance.MainDispatcher.Invoke(() =>
                {
                    // The result is not read, so either button only dismisses the prompt.
                    System.Windows.MessageBox.Show("检测到电脑程序缓存垃圾已超过5G,是否进行清理?", "提示", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.Cancel);
                });
            }
        }
    }

    internal class MicroCoursePlugInfo : IPlugInfo
    {
        /// <summary>
        /// ID and Name come from the Key and Value of the Plug_PC_MicroCourse entry.
        /// </summary>
        public string ID { get; internal set; }=PluginsDefine.Plug_PC_MicroCourse.Key;
        public string Name { get; internal set; } = PluginsDefine.Plug_PC_MicroCourse.Value;

    }
}
