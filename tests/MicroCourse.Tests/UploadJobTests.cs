/*
 * Runs uploads end to end against the in-process stub server: a full upload with cleanup, End
 * mid-upload then a resuming Tick, a Tick skipped during an upload, and a token revoked before the
 * resource is saved. The tests act inside Server.Answering, which runs on the request thread after
 * the server stored a chunk and before the plugin gets the answer, so sending End or Tick there
 * and waiting holds the plugin on that request. File sizes are chosen against the 1 MB chunks.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using MicroCourse.Service;
using Microsoft.AspNetCore.Http;
using PC.Framework.Core;
using Xunit;

namespace MicroCourse.Tests
{
    public class UploadJobTests : PlugTestBase
    {
        private const int MB = 1024 * 1024;

        [Fact]
        public void Start_UploadsTheListedVideosAndCleansUp()
        {
            // 2 MB + 500,000 bytes makes three chunks starting at 0, MB and 2 MB; the 300,000-byte
            // video fits in one.
            var longVideo = WriteVideo("long.mp4", 2 * MB + 500_000);
            var shortVideo = WriteVideo("short.mp4", 300_000);
            var md5s = new[] { Md5(longVideo), Md5(shortVideo) };
            WriteDataJson("publish-1", "teacher-1", (longVideo, 61), (shortVideo, 12), (Path.Combine(Path.GetDirectoryName(longVideo), "missing.mp4"), 5));
            MicroCoursePlug plug = null;
            string extInfoDuringUpload = null;
            // ??= keeps the first value that is not null; other routes give null and leave it
            // unset, so it records ExtInfo as seen during the first chunk request.
            Server.Answering += (request, answer) => extInfoDuringUpload ??= request.Path.Value.EndsWith("tchVideo") ? plug.GetRunningInfo().ExtInfo : null;

            plug = StartPlug();
            WaitUntil(() => plug.GetRunningInfo().ExtInfo == "False");

            Assert.Equal("True", extInfoDuringUpload);
            Assert.All(md5s, md5 => Assert.True(Server.IsWhole(md5)));
            // Resources come from a dictionary with no defined order, so they are sorted by file
            // name before matching the md5s.
            var resources = Server.Resources.OrderBy(r => (string)r["fileName"]).ToList();
            Assert.Equal(new[] { "long.mp4", "short.mp4" }, resources.Select(r => (string)r["fileName"]));
            Assert.Equal(md5s, resources.Select(r => (string)r["fileId"]));
            Assert.Equal(new[] { "61", "12" }, resources.Select(r => (string)r["timeLength"]));
            Assert.All(resources, r =>
            {
                Assert.Equal("teacher-1", (string)r["userId"]);
                Assert.Equal("1001", (string)r["orgId"]);
                Assert.Equal(3, (int)r["subjectId"]);
                Assert.Equal(2, (int)r["periodId"]);
            });
            Assert.Equal(resources.Select(r => (string)r["resourceId"]).OrderBy(id => id), Server.MiniCourse("publish-1").OrderBy(id => id));
            Assert.False(File.Exists(longVideo));
            Assert.False(File.Exists(shortVideo));
            Assert.False(File.Exists(DataJsonPath));
            Assert.Equal(0, DbRows());
        }

        [Fact]
        public void End_StopsTheUpload_AndTickResumesFromTheServerSize()
        {
            // 3 MB + 500,000 bytes makes four chunks starting at 0, MB, 2 MB and 3 MB.
            var video = WriteVideo("long.mp4", 3 * MB + 500_000);
            var md5 = Md5(video);
            WriteDataJson("publish-2", "teacher-2", (video, 90));
            // If the field is renamed, GetField returns null and GetValue below throws.
            var stopField = typeof(MicroCourseUploadMgr).GetField("_isStopUpload", BindingFlags.NonPublic | BindingFlags.Instance);
            var chunkStarts = new ConcurrentQueue<long>();
            MicroCoursePlug plug = null;
            Server.Answering += (request, answer) =>
            {
                if (!request.Path.Value.EndsWith("tchVideo"))
                {
                    return;
                }
                chunkStarts.Enqueue(request.GetTypedHeaders().Range.Ranges.First().From.Value);
                if (chunkStarts.Count == 1)
                {
                    Send("End");
                    // Holds the first chunk's answer until the stop flag is set, so End takes
                    // effect before the plugin sees that answer.
                    WaitUntil(() => (bool)stopField.GetValue(plug.MicroCourseUpload));
                    //上传中的Tick被跳过，不清除停止标记
                    Send("Tick");
                    WaitUntil(() => CountLogged("避免重复处理") == 1);
                }
            };

            plug = StartPlug();
            WaitUntil(() => CountLogged("StartUpload:: 停止下载") == 1);
            WaitUntil(() => plug.GetRunningInfo().ExtInfo == "False" && !plug.MicroCourseUpload.IsUploading);

            // Only the first chunk was kept: StoredSize falls back to the .part file, which holds
            // MB bytes.
            Assert.Equal(MB, Server.StoredSize(md5));
            Assert.True(File.Exists(video));
            Assert.Equal(1, DbRows());

            Send("Tick");
            WaitUntil(() => DbRows() == 0 && plug.GetRunningInfo().ExtInfo == "False");

            // After the Tick the upload restarts at MB, the size the server already had, and no
            // chunk is sent twice.
            Assert.Equal(new long[] { 0, MB, 2 * MB, 3 * MB }, chunkStarts);
            Assert.True(Server.IsWhole(md5));
            Assert.Single(Server.MiniCourse("publish-2"));
            Assert.False(File.Exists(video));
        }

        [Fact]
        public void TickDuringTheUpload_IsSkippedAndTheUploadCompletes()
        {
            var video = WriteVideo("long.mp4", 2 * MB + 500_000);
            var md5 = Md5(video);
            WriteDataJson("publish-4", "teacher-4", (video, 45));
            var chunks = 0;
            Server.Answering += (request, answer) =>
            {
                if (request.Path.Value.EndsWith("tchVideo") && Interlocked.Increment(ref chunks) == 1)
                {
                    Send("Tick");
                    //跳过时记“避免重复处理”，否则第二次检查会再读数据库
                    WaitUntil(() => CountLogged("避免重复处理") + CountLogged("GetDbData::") == 2);
                }
            };

            var plug = StartPlug();
            // The start's check logs GetDbData once and the Tick adds one line, either the skip or
            // a second GetDbData; the assertion below requires the skip.
            WaitUntil(() => CountLogged("避免重复处理") + CountLogged("GetDbData::") == 2);
            WaitUntil(() => DbRows() == 0 && plug.GetRunningInfo().ExtInfo == "False" && !plug.MicroCourseUpload.IsUploading);

            Assert.Equal(1, CountLogged("避免重复处理"));
            Assert.Empty(FrameworkCore.Instance.ReportedExceptions);
            Assert.Equal(3, chunks);
            Assert.True(Server.IsWhole(md5));
            Assert.Single(Server.MiniCourse("publish-4"));
        }

        [Fact]
        public void TokenRevokedBeforeSaveOrUpdateResource_IsRefreshedAndTheUploadCompletes()
        {
            var video = WriteVideo("video.mp4", MB + 500_000);
            WriteDataJson("publish-3", "teacher-3", (video, 30));
            Server.Answering += (request, answer) =>
            {
                // The server adds fileId only once the file is whole, here the second chunk's
                // answer, so tokens are revoked just before saveOrUpdateResource, which then gets
                // 4001.
                if (request.Path.Value.EndsWith("tchVideo") && answer["data"]?["fileId"] != null)
                {
                    Server.RevokeTokens();
                }
            };

            var plug = StartPlug();
            WaitUntil(() => plug.GetRunningInfo().ExtInfo == "False");

            // One resource and one mini-course entry mean the save went through with a token
            // fetched after the revocation.
            Assert.Single(Server.Resources);
            Assert.Single(Server.MiniCourse("publish-3"));
            Assert.False(File.Exists(video));
            Assert.Equal(0, DbRows());
        }
    }
}
