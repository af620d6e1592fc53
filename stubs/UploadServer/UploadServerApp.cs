// 上传服务器替身（stubs/UploadServer）：代替微课上传服务器的登录 jwt、分片上传、资源保存和添加到微课，
// 文件存在一个文件夹里（未完成的为 <md5>.part，完整的为 <md5>，fileId 即 md5），令牌、资源和微课只在内存中。
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace UploadServer
{
    public class UploadServerApp
    {
        private readonly object _lock = new object();
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly Dictionary<string, JsonObject> _resources = new Dictionary<string, JsonObject>();
        private readonly Dictionary<string, List<string>> _miniCourses = new Dictionary<string, List<string>>();

        public string Folder { get; }

        public WebApplication App { get; }

        /// <summary>
        /// 应答写出之前触发，可修改应答（测试用来在某个请求时动作）
        /// </summary>
        public event Action<HttpRequest, JsonObject> Answering;

        public UploadServerApp(string url, string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            App = builder.Build();
            App.Urls.Add(url);
            App.MapGet("/api/micro-course/teacher/jwt/getByUserId", (HttpRequest request) => Answer(request, GetJwt(request)));
            App.MapPost("/res-file/getChunkedFileSize", (HttpRequest request) => Answer(request, Unauthorized(request) ?? Ok(FileData(request, request.Query["md5"]))));
            App.MapPost("/res-file/uploadResume/tch/tchVideo", async (HttpRequest request) => Answer(request, Unauthorized(request) ?? await UploadResume(request)));
            App.MapPost("/api/resource/teachresource/saveOrUpdateResource", async (HttpRequest request) => Answer(request, Unauthorized(request) ?? SaveOrUpdateResource(JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()).AsObject())));
            App.MapGet("/api/record/resource/iclass/addMiniCourse", (HttpRequest request) => Answer(request, Unauthorized(request) ?? AddMiniCourse(request.Query["publishId"], request.Query["resourceId"])));
        }

        #region 测试读取
        /// <summary>
        /// 已存的字节数，没有时为-1
        /// </summary>
        public long StoredSize(string md5)
        {
            var path = Path.Combine(Folder, md5);
            return File.Exists(path) ? new FileInfo(path).Length : File.Exists(path + ".part") ? new FileInfo(path + ".part").Length : -1;
        }

        public bool IsWhole(string md5)
        {
            return File.Exists(Path.Combine(Folder, md5));
        }

        public List<JsonObject> Resources
        {
            get { lock (_lock) { return _resources.Values.ToList(); } }
        }

        public List<string> MiniCourse(string publishId)
        {
            lock (_lock)
            {
                return _miniCourses.TryGetValue(publishId, out var list) ? list.ToList() : new List<string>();
            }
        }

        /// <summary>
        /// 作废已发的令牌
        /// </summary>
        public void RevokeTokens()
        {
            lock (_lock)
            {
                _tokens.Clear();
            }
        }
        #endregion

        private IResult Answer(HttpRequest request, JsonObject answer)
        {
            Answering?.Invoke(request, answer);
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {request.Method} {request.Path}{request.QueryString} -> {answer["errcode"]} {answer["errmsg"]}");
            return Results.Text(answer.ToJsonString(), "application/json");
        }

        private static JsonObject Ok(JsonNode data)
        {
            return new JsonObject { ["errcode"] = 0, ["errmsg"] = "", ["data"] = data };
        }

        private static JsonObject Refuse(int errcode, string errmsg)
        {
            return new JsonObject { ["errcode"] = errcode, ["errmsg"] = errmsg, ["data"] = null };
        }

        private JsonObject GetJwt(HttpRequest request)
        {
            string userId = request.Query["userId"];
            if (string.IsNullOrEmpty(userId))
            {
                return Refuse(1, "userId为空");
            }
            var token = Guid.NewGuid().ToString("N");
            lock (_lock)
            {
                _tokens.Add(token);
            }
            return Ok(token);
        }

        private JsonObject Unauthorized(HttpRequest request)
        {
            lock (_lock)
            {
                return _tokens.Contains(request.Headers.Authorization.ToString().Trim()) ? null : Refuse(4001, "token无效");
            }
        }

        private JsonObject FileData(HttpRequest request, string md5)
        {
            var data = new JsonObject { ["fileSize"] = StoredSize(md5) };
            if (IsWhole(md5))
            {
                data["fileId"] = md5;
                data["filePath"] = "/tchVideo/" + md5;
                data["fileUrl"] = $"{request.Scheme}://{request.Host}/tchVideo/{md5}";
            }
            return data;
        }

        private async Task<JsonObject> UploadResume(HttpRequest request)
        {
            string md5 = request.Query["md5"];
            var fileSize = long.Parse(request.Query["fileSize"]);
            var range = request.GetTypedHeaders().Range?.Ranges.FirstOrDefault();
            var file = (await request.ReadFormAsync()).Files["file"];
            if (range?.From == null || range.To == null || file == null)
            {
                return Refuse(1, "缺少Range或file");
            }
            lock (_lock)
            {
                var part = Path.Combine(Folder, md5 + ".part");
                var stored = File.Exists(part) ? new FileInfo(part).Length : 0;
                if (IsWhole(md5) || range.From != stored || range.To >= fileSize)
                {
                    return Refuse(1, $"分片位置不对，已存{StoredSize(md5)}字节");
                }
                if (file.Length != range.To - range.From + 1)
                {
                    return Refuse(1, "分片长度与Range不符");
                }
                using (var stream = new FileStream(part, FileMode.Append))
                {
                    file.CopyTo(stream);
                }
                if (range.To + 1 == fileSize)
                {
                    string fileMd5;
                    using (var stream = File.OpenRead(part))
                    {
                        fileMd5 = Convert.ToHexString(MD5.HashData(stream)).ToLowerInvariant();
                    }
                    if (fileMd5 != md5)
                    {
                        File.Delete(part);
                        return Refuse(1, "文件md5不符");
                    }
                    File.Move(part, Path.Combine(Folder, md5));
                }
                return Ok(FileData(request, md5));
            }
        }

        private JsonObject SaveOrUpdateResource(JsonObject resource)
        {
            var fileId = resource["fileId"]?.ToString();
            if (string.IsNullOrEmpty(fileId) || !IsWhole(fileId))
            {
                return Refuse(1, "文件不存在: " + fileId);
            }
            var resourceId = Guid.NewGuid().ToString("N");
            resource["resourceId"] = resourceId;
            lock (_lock)
            {
                _resources[resourceId] = resource;
            }
            return Ok(new JsonObject { ["resourceId"] = resourceId });
        }

        private JsonObject AddMiniCourse(string publishId, string resourceId)
        {
            lock (_lock)
            {
                if (string.IsNullOrEmpty(publishId) || string.IsNullOrEmpty(resourceId) || !_resources.ContainsKey(resourceId))
                {
                    return Refuse(1, "资源不存在: " + resourceId);
                }
                if (!_miniCourses.TryGetValue(publishId, out var list))
                {
                    _miniCourses[publishId] = list = new List<string>();
                }
                list.Add(resourceId);
                return Ok(null);
            }
        }
    }
}
