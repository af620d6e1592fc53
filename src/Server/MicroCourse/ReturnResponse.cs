/*
 * Uses the same errcode/errmsg envelope as CheckResponse, but leaves the data payload as an
 * untyped JObject, so each caller reads its own fields by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MicroCourse.Service
{
    public class ReturnResponse
    {
        [JsonProperty(PropertyName = "errcode")]
        public int ErrCode { get; set; }

        [JsonProperty(PropertyName = "errmsg")]
        public string ErrMsg { get; set; }

        /// <summary>
        /// Null when the reply has no data field.
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public JObject Data { get; set; }

        /// <summary>
        /// 验证返回结果
        /// </summary>
        /// <returns></returns>
        public bool ValidateResult(out string errMsg)
        {
            errMsg = string.Empty;
            // Only 0 passes; every other code returns false with ErrMsg.
            if (ErrCode == 0)
            {
                return true;
            }
            else
            {
                errMsg = ErrMsg;
                return false;
            }
        }
    }
}
