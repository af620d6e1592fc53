// 宿主程序替身（stubs/PC.Framework）：代替宿主的配置，读取程序目录下 Config/appsettings.json 和 Config/user.json。
using System;
using System.IO;
using Newtonsoft.Json;

namespace PC.Framework.Core
{
    public class Config
    {
        public static Config Instance { get; } = new Config();

        public AppSettings AppSettings { get; set; }

        public UserInfo User { get; set; }

        private Config()
        {
            AppSettings = Read<AppSettings>("appsettings.json");
            User = Read<UserInfo>("user.json");
        }

        private static T Read<T>(string fileName) where T : new()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", fileName);
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : new T();
        }
    }

    public class AppSettings
    {
        public HostSettings Host { get; set; } = new HostSettings();

        public MicroCourseUploadSettings MicroCourseUpload { get; set; } = new MicroCourseUploadSettings();

        /// <summary>
        /// 缓存清理检测大小（MB）
        /// </summary>
        public int CleaningDetectionSize { get; set; } = 5120;
    }

    public class HostSettings
    {
        /// <summary>
        /// 上传服务地址
        /// </summary>
        public string UploadHost { get; set; }
    }

    public class MicroCourseUploadSettings
    {
        /// <summary>
        /// 分片大小（MB）
        /// </summary>
        public int ShardSize { get; set; } = 1;
    }

    public class UserInfo
    {
        /// <summary>
        /// 机构Id
        /// </summary>
        public long OrganizationId { get; set; }
    }
}
