/*
 * Covers the plugin's paths that end without a finished upload: a monitor message that is no
 * MonitorStatus, refused server calls, a refused addMiniCourse that a later Tick retries, and stop
 * then repair. Refusals are made inside Server.Answering, which runs after the stub server has
 * done a request's work, so only the errcode and errmsg the plugin reads change.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MicroCourse.Common;
using PC.Framework.Core;
using Xunit;

namespace MicroCourse.Tests
{
    public class PlugErrorPathTests : PlugTestBase
    {
        [Fact]
        public void MonitorMessageThatIsNoMonitorStatus_IsReportedAndStartsNoCheck()
        {
            var requests = 0;
            Server.Answering += (request, answer) => Interlocked.Increment(ref requests);
            StartPlug();

            // "Paused" is none of the MonitorStatus names Start, End or Tick.
            Send("Paused");

            var reported = Assert.IsType<MicroCourseException>(Assert.Single(FrameworkCore.Instance.ReportedExceptions));
            Assert.Equal(MicroCourseExceptionType.MicroCourseFrameworkMessageChangedException, reported.ExceptionType);
            // Answering fires for every route, so zero requests means no HTTP call at all; the
            // single GetDbData and check entry come from starting the plug, and with no data.json
            // written that check is expected to call nothing.
            WaitUntil(() => CountLogged("GetDbData::") == 1);
            Assert.Equal(1, CountLogged("CheckMicroCourse:: 触发微课上传入口."));
            Assert.Equal(0, requests);
        }

        [Theory]
        [InlineData("/api/micro-course/teacher/jwt/getByUserId", "GetJwtByUserId:: 获取Jwt失败")]
        [InlineData("/res-file/uploadResume/tch/tchVideo", "UploadChunked:: 接口调用失败")]
        public void RefusedCall_EndsTheUploadAndKeepsTheRow(string refusedPath, string loggedRefusal)
        {
            // With ShardSize 1 this 1,500,000-byte file goes up as two chunks, bytes 0 to
            // 1,048,575 and 1,048,576 to 1,499,999.
            var video = WriteVideo("video.mp4", 1_500_000);
            var md5 = Md5(video);
            WriteDataJson("publish-5", "teacher-5", (video, 20));
            Server.Answering += (request, answer) =>
            {
                if (request.Path.Value == refusedPath)
                {
                    answer["errcode"] = 1;
                    answer["errmsg"] = "refused";
                }
            };

            var plug = StartPlug();
            WaitUntil(() => CountLogged(loggedRefusal) == 1);
            WaitUntil(() => plug.GetRunningInfo().ExtInfo == "False");

            // In the upload case the server appends the first chunk before its answer is
            // rewritten, so a 1,048,576-byte .part may remain; only a whole file is ruled out.
            Assert.False(Server.IsWhole(md5));
            Assert.Empty(Server.Resources);
            Assert.True(File.Exists(video));
            Assert.Equal(1, DbRows());
        }

        [Fact]
        public void RefusedAddMiniCourse_KeepsTheVideoAndTheRow_AndTheNextTickAddsIt()
        {
            var video = WriteVideo("video.mp4", 500_000);
            WriteDataJson("publish-6", "teacher-6", (video, 20));
            var refused = 0;
            Server.Answering += (request, answer) =>
            {
                // The counter refuses only the first addMiniCourse answer; at the end, two means
                // one call per check.
                if (request.Path.Value.EndsWith("addMiniCourse") && Interlocked.Increment(ref refused) == 1)
                {
                    answer["errcode"] = 1;
                    answer["errmsg"] = "refused";
                }
            };

            var plug = StartPlug();
            WaitUntil(() => CountLogged("AddMiniCourse:: 接口调用失败") == 1);
            // Waiting for IsUploading to clear too keeps the next Tick from being skipped as a
            // repeat of a check still running.
            WaitUntil(() => plug.GetRunningInfo().ExtInfo == "False" && !plug.MicroCourseUpload.IsUploading);

            Assert.True(File.Exists(video));
            Assert.Equal(1, DbRows());

            //文件已在服务器上：再次保存资源并添加到微课，状态回到False
            Send("Tick");
            WaitUntil(() => DbRows() == 0 && plug.GetRunningInfo().ExtInfo == "False" && !plug.MicroCourseUpload.IsUploading);
            Assert.Equal(2, refused);
        }

        [Fact]
        public async Task StopAndRepair_FollowRunningInfo_AndATickAfterStopDoesNothing()
        {
            var plug = StartPlug();
            Assert.True(plug.GetRunningInfo().IsNormalRunning);

            await plug.StopWorkAsync();
            Assert.False(plug.GetRunningInfo().IsNormalRunning);
            Send("Tick");

            await plug.RepairWorkAsync(new WorkParam());
            Assert.True(plug.GetRunningInfo().IsNormalRunning);

            //两次启动的延时检查都会执行（后一次可能因前一次正在处理而跳过），停止后的Tick不会
            WaitUntil(() => CountLogged("GetDbData::") + CountLogged("避免重复处理") == 2);
            // One entry log per start, from StartPlug and from RepairWorkAsync, and none from the
            // Tick sent while stopped.
            Assert.Equal(2, CountLogged("CheckMicroCourse:: 触发微课上传入口."));
        }
    }
}
