/*
 * Gives each plugin test a cleared program folder and its own upload server. The constructor wipes
 * what earlier tests left in shared places, starts the stub server and points the Config singleton
 * at it; Dispose stops the plugs StartPlug made, then the server. The helpers write the plugin's
 * inputs and read back its effects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using MicroCourse;
using MicroCourse.Service;
using Newtonsoft.Json;
using PC.Framework.Core;
using PC.Plugins.Utils;
using UploadServer;
using Xunit;

namespace MicroCourse.Tests
{
    /// <summary>
    /// The tests share files under the program folder and the static Config, FrameworkCore and
    /// FrameworkGlobal instances, so parallel runs would clear or repoint what another test is
    /// using.
    /// </summary>
    [CollectionDefinition("Program folder", DisableParallelization = true)]
    public class ProgramFolderCollection
    {
    }

    /// <summary>
    /// 每个测试：清空程序目录下的 data.json、上传数据库、视频和日志，进程内启动上传服务器替身并让配置指向它，结束时停止启动过的插件。
    /// </summary>
    [Collection("Program folder")]
    public abstract class PlugTestBase : IDisposable
    {
        private readonly List<MicroCoursePlug> _plugs = new List<MicroCoursePlug>();
        private readonly string _serverFolder = Path.Combine(Path.GetTempPath(), "MicroCourse.Tests", Guid.NewGuid().ToString("N"));
        private static readonly string LogDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "MicroCourseLog");

        protected UploadServerApp Server { get; }

        protected static string DataJsonPath => Path.Combine(Global.MicroVideoConfPath, "data.json");

        protected PlugTestBase()
        {
            DeleteDirectory(Global.MicroVideoConfPath);
            DeleteDirectory(Global.VideoPath);
            DeleteDirectory(LogDir);
            File.Delete(Global.GetUploadDbPath());
            // The queue belongs to the process-wide FrameworkCore, so exceptions from an earlier
            // test would otherwise break Assert.Single and Assert.Empty.
            FrameworkCore.Instance.ReportedExceptions.Clear();

            // Port 0 lets the system pick a free port; only after StartAsync does Urls hold the
            // bound address with the real port, so UploadHost is set afterwards.
            Server = new UploadServerApp("http://127.0.0.1:0", _serverFolder);
            Server.App.StartAsync().Wait();
            Config.Instance.AppSettings.Host.UploadHost = Server.App.Urls.First();
            // Config.Instance lives for the whole process, so each test sets these again; 1 means
            // 1 MB chunks, which the tests' file sizes count on.
            Config.Instance.AppSettings.MicroCourseUpload.ShardSize = 1;
            Config.Instance.User.OrganizationId = 1001;
        }

        public void Dispose()
        {
            foreach (var plug in _plugs)
            {
                plug.StopWorkAsync().Wait();
                FrameworkGlobal.Instance.Plugs.Remove(plug);
            }
            Server.App.StopAsync().Wait();
            DeleteDirectory(_serverFolder);
        }

        /// <summary>
        /// Returns once StartWorkAsync completes; the check that start sets off runs later, so
        /// tests wait for it.
        /// </summary>
        protected MicroCoursePlug StartPlug()
        {
            var plug = new MicroCoursePlug();
            _plugs.Add(plug);
            FrameworkGlobal.Instance.Plugs.Add(plug);
            plug.StartWorkAsync(new WorkParam()).Wait();
            return plug;
        }

        protected static void Send(string message)
        {
            // SendMessage raises the event on the caller's thread, so a Send inside
            // Server.Answering runs the plug's handler on the request thread before the answer is
            // written.
            FrameworkCore.Instance.SendMessage((int)MessageType.MonitorStartOrEnd, message);
        }

        protected static string WriteVideo(string fileName, int size)
        {
            var path = Path.Combine(Global.VideoPath, fileName);
            var bytes = new byte[size];
            // Random contents give each video its own md5, which the server uses as file name and
            // fileId, so equal videos would share one stored file.
            Random.Shared.NextBytes(bytes);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        protected static string Md5(string path)
        {
            return Convert.ToHexString(MD5.HashData(File.ReadAllBytes(path))).ToLowerInvariant();
        }

        protected static void WriteDataJson(string publishId, string userId, params (string Video, int Duration)[] videos)
        {
            Directory.CreateDirectory(Global.MicroVideoConfPath);
            File.WriteAllText(DataJsonPath, JsonConvert.SerializeObject(new
            {
                publishId,
                userId,
                status = "1",
                subjectId = 3,
                periodId = 2,
                bookId = 7,
                kpSystemId = 1,
                categoryId = 4,
                bookChapterIds = new[] { 11, 12 },
                knowledgePointIds = new[] { 21 },
                videoList = videos.Select(v => new { videoName = Path.GetFileNameWithoutExtension(v.Video), video = v.Video, cover = "", recordTime = "2026-12-01 08:00:00", duration = v.Duration })
            }));
        }

        protected static int DbRows()
        {
            using var dbContext = new UploadDbContext();
            return dbContext.TblUploadStatus.Count();
        }

        /// <summary>
        /// 插件日志中某段文字出现的次数
        /// </summary>
        protected static int CountLogged(string text)
        {
            if (!Directory.Exists(LogDir))
            {
                return 0;
            }
            return Directory.GetFiles(LogDir).Sum(file =>
            {
                using var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete));
                var log = reader.ReadToEnd();
                // Removing every occurrence shortens the log by count times length: "ab" in
                // "xabyab" leaves "xy", (6 - 2) / 2 = 2.
                return (log.Length - log.Replace(text, "").Length) / text.Length;
            });
        }

        /// <summary>
        /// Polls every 50 ms; if the condition never holds within the timeout (90 seconds by
        /// default), the assertion fails.
        /// </summary>
        protected static void WaitUntil(Func<bool> condition, int seconds = 90)
        {
            Assert.True(SpinWait.SpinUntil(() =>
            {
                if (condition())
                {
                    return true;
                }
                Thread.Sleep(50);
                return false;
            }, TimeSpan.FromSeconds(seconds)), "timed out waiting for a condition");
        }

        private static void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
    }
}
