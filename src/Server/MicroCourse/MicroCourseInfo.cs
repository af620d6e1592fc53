/*
 * Describes a micro-course for JSON: who published it, its subject, period, book, knowledge-point
 * system and category ids, the chapter and knowledge-point ids it covers, and its list of
 * VideoInfo entries. Each JsonProperty attribute fixes the camelCase key used on the wire.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MicroCourse.Common
{
    /// <summary>
    /// The three lists start empty rather than null, so a new instance serializes them as [] and
    /// callers can Add without a null check. The int ids default to 0, and Status and the string
    /// ids default to null, when not set.
    /// </summary>
    internal class MicroCourseInfo
    {
        #region 功能字段

        /// <summary>
        /// 资源id
        /// </summary>
        [JsonProperty("publishId")]
        public string PublishId { get; set; }

        /// <summary>
        /// 用户id
        /// </summary>
        [JsonProperty("userId")]
        public string UserId { get; set; }

        /// <summary>
        /// 状态（一期传1）
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// 学科
        /// </summary>
        [JsonProperty("subjectId")]
        public int SubjectId { get; set; }

        /// <summary>
        /// 学段
        /// </summary>
        [JsonProperty("periodId")]
        public int PeriodId { get; set; }

        /// <summary>
        /// 教材id
        /// </summary>
        [JsonProperty("bookId")]
        public int BookId { get; set; }

        /// <summary>
        /// 知识点体系
        /// </summary>
        [JsonProperty("kpSystemId")]
        public int KpSystemId { get; set; }

        /// <summary>
        /// 教材资源类别
        /// </summary>
        [JsonProperty("categoryId")]
        public int CategoryId { get; set; }

        /// <summary>
        /// 章节id
        /// </summary>
        [JsonProperty("bookChapterIds")]
        public List<int> BookChapterIds { get; set; } = new List<int>();

        /// <summary>
        /// 知识点id
        /// </summary>
        [JsonProperty("knowledgePointIds")]
        public List<int> KnowledgePointIds { get; set; } = new List<int>();

        /// <summary>
        /// 视频列表
        /// </summary>
        [JsonProperty("videoList")]
        public List<VideoInfo> VideoList { get; set; } = new List<VideoInfo>();
        #endregion
    }
}
