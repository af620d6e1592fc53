/*
 * Maps the reply to an upload check: an errcode/errmsg envelope around CheckData, which reports
 * upload status, total shard count, missing and failed shard indexes, and the MD5s and sizes of
 * the original and merged video. ValidateResult turns the envelope into a flag and a message
 * without looking at Data.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MicroCourse.Service
{
    public class CheckResponse
    {
        [JsonProperty(PropertyName = "errcode")]
        public int ErrCode { get; set; }

        [JsonProperty(PropertyName = "errmsg")]
        public string ErrMsg { get; set; }

        [JsonProperty(PropertyName = "data")]
        public CheckData Data { get; set; }

        /// <summary>
        /// 验证返回结果
        /// </summary>
        /// <returns></returns>
        public bool ValidateResult(out string errMsg)
        {
            // An out parameter must be assigned on every path, so it starts empty and stays empty
            // on success.
            errMsg = string.Empty;
            // Only exactly 0 succeeds; any other code, negative included, fails.
            if (ErrCode == 0)
            {
                return true;
            }
            else
            {
                // Passed through unchanged, so it is null if the reply had no errmsg field.
                errMsg = ErrMsg;
                return false;
            }
        }
    }

    /// <summary>
    /// Shard count, sizes and MD5s stay strings as sent, so numeric use needs parsing first. Both
    /// shard lists, and Data itself, have no initializer, so they are null rather than empty when
    /// their fields are missing.
    /// </summary>
    public class CheckData
    {
        /// <summary>
        /// 上传id
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string UploadId { get; set; }

        /// <summary>
        /// 上传状态（0:初始化 1:上传中 2:上传完成 3:上传失败）
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }
        /// <summary>
        /// 总分片数
        /// </summary>
        [JsonProperty(PropertyName = "totalShard")]
        public string TotalShard { get; set; }

        /// <summary>
        /// 遗漏分片下标
        /// </summary>
        [JsonProperty(PropertyName = "absentShard")]
        public List<int> AbsentShard { get; set; }

        /// <summary>
        /// 错误分片下标
        /// </summary>
        [JsonProperty(PropertyName = "errorShard")]
        public List<int> ErrorShard { get; set; }

        /// <summary>
        /// 原视频md5
        /// </summary>
        [JsonProperty(PropertyName = "originalMd5")]
        public string OriginalMd5 { get; set; }

        /// <summary>
        /// 合并后视频MD5
        /// </summary>
        [JsonProperty(PropertyName = "mergeMd5")]
        public string MergeMd5 { get; set; }

        /// <summary>
        /// 合并后文件大小
        /// </summary>
        [JsonProperty(PropertyName = "mergeSize")]
        public string MergeSize { get; set; }

        /// <summary>
        /// 原视频大小
        /// </summary>
        [JsonProperty(PropertyName = "originalSize")]
        public string OriginalSize { get; set; }
    }
}
