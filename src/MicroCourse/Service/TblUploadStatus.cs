/*
 * Describes one row of upload progress for a single video, keyed by its file path, with the owner
 * and organisation, the file's size, hash and length, its teaching metadata and cover, the bytes
 * sent so far, timestamps, and whether the resource record has been saved. GetProcess turns the
 * byte counts into a percentage.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MicroCourse.Service
{
    public class TblUploadStatus
    {
        /// <summary>
        /// 主键为视频路径
        /// </summary>
        [Key]
        public string VideoPath { get; set; }

        public string UserId { get; set; }

        public string PublishId { get; set; }

        /// <summary>
        /// 机构Id
        /// </summary>
        public string OrgId { get; set; }

        public string Name { get; set; }
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public string Md5 { get; set; }
        public string TimeLength { get; set; }

        /// <summary>
        /// 学科Id
        /// </summary>
        public int SubjectId { get; set; }

        /// <summary>
        /// 学段Id
        /// </summary>
        public int PeriodId { get; set; }

        /// <summary>
        /// 教材Id
        /// </summary>
        public int BookId { get; set; }

        /// <summary>
        /// 章节Ids
        /// </summary>
        public string BookChapterIds { get; set; }

        /// <summary>
        /// 知识点系统Id
        /// </summary>
        public int KpSystemId { get; set; }

        /// <summary>
        /// 知识点Ids（逗号分隔）
        /// </summary>
        public string KnowledgePointIds { get; set; }

        /// <summary>
        /// 微课类型ID
        /// </summary>
        public int CategoryId { get; set; }

        /// <summary>
        /// 微课封面路径
        /// </summary>
        public string CoverPath { get; set; }

        /// <summary>
        /// 已经上传文件大小
        /// </summary>
        public long UploadedSize { get; set; }

        /// <summary>
        /// Defaults to local time when the object is built; UpdateTime has no default.
        /// </summary>
        public DateTime CreateTime { get; set; }=DateTime.Now;

        public DateTime UpdateTime { get; set; }

        public bool IsSavedResource { get; set; }

        /// <summary>
        /// Returns 0 for a zero FileSize instead of dividing by zero; otherwise 25,000,000 of
        /// 100,000,000 bytes gives 25. Casting to float before dividing keeps fractions that long
        /// division would drop.
        /// </summary>
        public float GetProcess()
        {
            if (FileSize == 0)
            {
                return 0;
            }
            return (float)UploadedSize / FileSize * 100;
        }
    }
}
