using Newtonsoft.Json;

namespace MicroCourse.Common
{
    /// <summary>
    /// One entry of MicroCourseInfo.VideoList. Duration is an int and RecordTime a preformatted
    /// string, the same types as SyncRequest's fields of those names.
    /// </summary>
    internal class VideoInfo
    {
        /// <summary>
        /// 视频名称
        /// </summary>
        [JsonProperty("videoName")]
        public string VideoName { get; set; }

        /// <summary>
        /// 视频地址
        /// </summary>
        [JsonProperty("video")]
        public string Video { get; set; }

        /// <summary>
        /// 封面图片
        /// </summary>
        [JsonProperty("cover")]
        public string Cover { get; set; }

        /// <summary>
        /// 录片时间
        /// </summary>
        [JsonProperty("recordTime")]
        public string RecordTime { get; set; }

        /// <summary>
        /// 视频时长
        /// </summary>
        [JsonProperty("duration")]
        public int Duration { get; set; }

    }
}
