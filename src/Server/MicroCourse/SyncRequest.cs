/*
 * Request body describing one recorded video: the owning user and organization, display and
 * original file names, duration, file size, MD5, publish id, record time and record scene.
 * Newtonsoft writes each property under the key given in its JsonProperty attribute.
 */
using Newtonsoft.Json;

namespace MicroCourse.Service
{
    /// <summary>
    /// Only RecordScene has a default (1). Every other property starts null or 0 and goes out that
    /// way if left unset. FileSize is a long, so sizes above int's 2,147,483,647 still fit, while
    /// RecordTime is passed as a string rather than a date type.
    /// </summary>
    public class SyncRequest
    {
        /// <summary>
        /// 用户id
        /// </summary>
        [JsonProperty(PropertyName = "userId")]
        public string UserId { get; set; }

        /// <summary>
        /// 组织id
        /// </summary>
        [JsonProperty(PropertyName = "orgId")]
        public string OrgId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// 原文件名称
        /// </summary>
        [JsonProperty(PropertyName = "fileOriginName")]
        public string FileOriginName { get; set; }

        /// <summary>
        /// 时长
        /// </summary>
        [JsonProperty(PropertyName = "duration")]
        public int Duration { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        [JsonProperty(PropertyName = "fileSize")]
        public long FileSize { get; set; }

        /// <summary>
        /// 文件MD5
        /// </summary>
        [JsonProperty(PropertyName = "md5")]
        public string Md5 { get; set; }

        /// <summary>
        /// 返回的上传ID
        /// </summary>
        [JsonProperty(PropertyName = "publishId")]
        public string PublishId { get; set; }

        /// <summary>
        /// 录制时间
        /// </summary>
        [JsonProperty(PropertyName = "recordTime")]
        public string RecordTime { get; set; }

        /// <summary>
        /// 录制场景（1-教室，2-连接课堂）
        /// </summary>
        [JsonProperty(PropertyName = "recordScene")]
        public int RecordScene { get; set; } = 1;
    }
}
