/*
 * Carries a resource's file-server details (organization and resource ids, size, code, file id,
 * playback and file paths, cover, length, page count, conversion state, name, type and extension).
 * It also carries the classification fields that MicroCourseInfo uses, under identical JSON keys
 * such as subjectId and bookChapterIds, plus sources, tags, summary, user and use scene. Every
 * member is a plain auto-property, and JsonProperty fixes each wire name as written, including the
 * all-lowercase resourceid.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MicroCourse.Common
{
    /// <summary>
    /// FileType "1", FileExtension "mp4" and UseScene 1 are sent unless overwritten; all other
    /// strings start null and ints start 0. Size, time length and page count are strings, so a size
    /// of 1048576 travels as "1048576" and must be parsed before any arithmetic. Unlike
    /// MicroCourseInfo, the four id lists have no initializer, so they stay null until assigned and
    /// must be created before items are added.
    /// </summary>
    internal class ResourceInfo
    {
        /// <summary>
        /// 组织Id
        /// </summary>
        [JsonProperty(PropertyName = "orgId")]
        public string OrgId { get; set; }

        /// <summary>
        /// 资源Id
        /// </summary>
        [JsonProperty(PropertyName = "resourceid")]
        public string Resourceid { get; set; }

        /// <summary>
        /// 资源大小
        /// </summary>
        [JsonProperty(PropertyName = "fileSize")]
        public string FileSize { get; set; }

        /// <summary>
        /// 视频唯一编码
        /// </summary>
        [JsonProperty(PropertyName = "fileCode")]
        public string FileCode { get; set; }

        /// <summary>
        /// 资源在文件服务器中的Id
        /// </summary>
        [JsonProperty(PropertyName = "fileId")]
        public string FileId { get; set; }

        /// <summary>
        /// 视频播放地址
        /// </summary>
        [JsonProperty(PropertyName = "downLoadUrl")]
        public string DownLoadUrl { get; set; }

        /// <summary>
        /// 资源地址
        /// </summary>
        [JsonProperty(PropertyName = "filePath")]
        public string FilePath { get; set; }

        /// <summary>
        /// 资源封面图
        /// </summary>
        [JsonProperty(PropertyName = "coverIcon")]
        public string CoverIcon { get; set; }

        /// <summary>
        /// 资源时长
        /// </summary>
        [JsonProperty(PropertyName = "timeLength")]
        public string TimeLength { get; set; }

        /// <summary>
        /// 资源页数
        /// </summary>
        [JsonProperty(PropertyName = "pageCount")]
        public string PageCount { get; set; }

        /// <summary>
        /// 视频转码状态
        /// </summary>
        [JsonProperty(PropertyName = "conversionType")]
        public string ConversionType { get; set; }

        /// <summary>
        /// 资源名称
        /// </summary>
        [JsonProperty(PropertyName = "fileName")]
        public string FileName { get; set; }

        /// <summary>
        /// 资源类别
        /// </summary>
        [JsonProperty(PropertyName = "fileType")]
        public string FileType { get; set; } = "1";

        /// <summary>
        /// 资源后缀
        /// </summary>
        [JsonProperty(PropertyName = "fileExtension")]
        public string FileExtension { get; set; } = "mp4";

        #region 功能字段
        /// <summary>
        /// 学科"subjectId": 1
        /// </summary>
        [JsonProperty(PropertyName = "subjectId")]
        public int SubjectId { get; set; }

        /// <summary>
        /// 学段"periodId": 1
        /// </summary>
        [JsonProperty(PropertyName = "periodId")]
        public int PeriodId { get; set; }

        /// <summary>
        /// 教材"bookId": 1
        /// </summary>
        [JsonProperty(PropertyName = "bookId")]
        public int BookId { get; set; }

        /// <summary>
        /// 章节"bookChapterIds": [1,2]
        /// </summary>
        [JsonProperty(PropertyName = "bookChapterIds")]
        public List<int> BookChapterIds { get; set; }

        /// <summary>
        /// 版本"kpSystemId": 1
        /// </summary>
        [JsonProperty(PropertyName = "kpSystemId")]
        public int KpSystemId { get; set; }

        /// <summary>
        /// 知识点"knowledgePointIds": [1,2]
        /// </summary>
        [JsonProperty(PropertyName = "knowledgePointIds")]
        public List<int> KnowledgePointIds { get; set; }

        /// <summary>
        /// 资源类别"categoryId": 1
        /// </summary>
        [JsonProperty(PropertyName = "categoryId")]
        public int CategoryId { get; set; }

        /// <summary>
        /// 资料来源
        /// </summary>
        [JsonProperty(PropertyName = "sourceIds")]
        public List<int> SourceIds { get; set; }

        /// <summary>
        /// 能力标签
        /// </summary>
        [JsonProperty(PropertyName = "tagIds")]
        public List<int> TagIds { get; set; }

        /// <summary>
        /// Free string with no doc comment. It stays null unless set, and Newtonsoft's default
        /// settings then write "summary": null.
        /// </summary>
        [JsonProperty(PropertyName = "summary")]
        public string Summary { get; set; }

        /// <summary>
        /// Kept as a string, as in MicroCourseInfo and SyncRequest, so user ids pass through
        /// without numeric conversion.
        /// </summary>
        [JsonProperty(PropertyName = "userId")]
        public string UserId { get; set; }

        /// <summary>
        /// 上传che调用场景（1-教室，2-连接课堂）
        /// </summary>
        [JsonProperty(PropertyName = "useScene")]
        public int UseScene { get; set; } = 1;
        #endregion
    }
}
