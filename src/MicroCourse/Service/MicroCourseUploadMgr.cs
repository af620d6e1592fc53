/*
 * Uploads recorded micro-course videos to an upload host in resumable byte ranges, then registers
 * each finished file as a resource and attaches it to a course. CheckMicroCourse is the entry
 * point: it reads a JSON config file, builds view models for new videos and for unfinished tasks
 * kept in a local database, then either opens a window for the user to choose or hands everything
 * to StartUpload. StartUpload hashes each video, records it as a database task, and
 * StartUploadChunked asks the server how many bytes it holds before posting the rest. Every
 * request carries the JWT held in Token, which is refetched when the task's user changes or a
 * reply's error code lies between 4000 and 5000. The flags, the JWT and the three view-model lists
 * are shared by the entry task, the upload task and the window.
 */
using Microsoft.EntityFrameworkCore;
using MicroCourse.Common;
using MicroCourse.Log;
using MicroCourse.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PC.Framework.Core;
using PC.Framework.Core.Utils;
using PC.Plugins.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MicroCourse.Service
{
    /// <summary>
    /// 微课文件上传
    /// </summary>
    internal class MicroCourseUploadMgr : IMicroCourseUpload, IDisposable
    {
        /// <summary>
        /// Created on the UI dispatcher by OpenUploadWindow and set back to null when the window
        /// raises CloseProcessWindow, so the next open builds a fresh window.
        /// </summary>
        private MainWindow _mainWindow;
        /// <summary>
        /// Parsed recorder config, filled by the retry loop in CheckMicroCourse and reset to null
        /// by InitData before each check.
        /// </summary>
        private MicroCourseInfo _microVideoInfo;
        /// <summary>
        /// User whose JWT is currently in Token; CheckToken compares each task's user id against it
        /// to decide whether a new JWT is needed.
        /// </summary>
        private string _userId;
        /// <summary>
        /// Set by CheckMicroCourse and again by StartUpload; the upload task clears it in its
        /// finally block, and CheckMicroCourse clears it after waiting on _uploadTask. IsUploading
        /// exposes it.
        /// </summary>
        private bool _isRuning;
        /// <summary>
        /// Videos from the current config that wait for the user to pick them in the window;
        /// ConfirmUpload moves them into _processModelList.
        /// </summary>
        private readonly List<MicroCourseViewModel> _selectModelList;
        /// <summary>
        /// Items being uploaded; the chunk loop writes their Process value, and
        /// RemoveCompleteProcessModel drops the ones that reach 100.
        /// </summary>
        private readonly List<MicroCourseViewModel> _processModelList;
        /// <summary>
        /// Unfinished database tasks found while a config file also exists; ConfirmUpload appends
        /// them after the newly selected videos.
        /// </summary>
        private readonly List<MicroCourseViewModel> _cachedProcessModelList;
        /// <summary>
        /// When true, and the process list is empty after a run, StartUpload issues a system
        /// shutdown with a 60-second delay.
        /// </summary>
        private bool _isAutoShutdown;
        /// <summary>
        /// Checked before every chunk. StopUpload and Dispose set it; the finally block of
        /// CheckMicroCourse clears it so a later check can upload again.
        /// </summary>
        private bool _isStopUpload;
        /// <summary>
        /// Last task started by StartUpload; CheckMicroCourse waits on it before it allows another
        /// check.
        /// </summary>
        private Task _uploadTask;

        #region user32.dll 的操作
        /// <summary>
        /// Win32 lookup of a top-level window by class name or title; it returns the window handle,
        /// or zero when no window matches.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Win32 call that queues a message to a window's thread and returns without waiting for
        /// the message to be handled.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PostMessage", CharSet = CharSet.Auto)]
        public static extern int PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Standard Win32 message that asks a window to close.
        /// </summary>
        public const int WM_CLOSE = 0x0010; //协助进程关闭   
        #endregion

        /// <summary>
        /// The lists are readonly and created once. Later code clears and refills them rather than
        /// replacing them, so the window that was handed these lists keeps seeing their current
        /// contents.
        /// </summary>
        public MicroCourseUploadMgr()
        {
            _selectModelList = new List<MicroCourseViewModel>();
            _processModelList = new List<MicroCourseViewModel>();
            _cachedProcessModelList = new List<MicroCourseViewModel>();
        }

        #region 接口调用
        /// <summary>
        /// 获取Jwt
        /// </summary>
        private void GetJwtByUserId()
        {
            // The GET blocks on .Result. Any network or parse error goes to the catch, which logs
            // and reports it but leaves Token as it was.
            try
            {
                using HttpClient httpClient = new HttpClient { Timeout = new TimeSpan(0, 3, 0) };
                // The user id is appended to the query as it is, with no encoding step.
                string url = Config.Instance.AppSettings.Host.UploadHost + Global.API_GETBYUSERID + "?userId=" + _userId;
                string resultStr = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
                Singleton<MicroCourseLog>.Instance.Debug("GetJwtByUserId:: 接口返回参数：\r\n" + resultStr);

                dynamic resultObj = JsonConvert.DeserializeObject<JObject>(resultStr);
                // Success requires errcode to be the string "0". A reply with no body or no
                // errcode also counts as failure and empties Token, and callers read an empty
                // Token as "no valid login".
                if (!"0".Equals(resultObj?["errcode"]?.ToString()))
                {
                    Token = string.Empty;
                    Singleton<MicroCourseLog>.Instance.Error($"GetJwtByUserId:: 获取Jwt失败，errmsg={resultObj?["errmsg"]}");
                    return;
                }
                // The data field is the token string itself, not an object that wraps it.
                var token = resultObj?["data"].ToString();
                if (string.IsNullOrEmpty(token))
                {
                    Token = string.Empty;
                    Singleton<MicroCourseLog>.Instance.Error($"GetJwtByUserId:: 接口调用成功，但Token数据为空");
                    return;
                }
                // Token is only ever written here; every other request reads it for its
                // Authorization header.
                Token = token;
                Singleton<MicroCourseLog>.Instance.Debug($"GetJwtByUserId:: 接口调用成功");
            }
            catch (Exception ex)
            {
                Singleton<MicroCourseLog>.Instance.Error($"GetJwtByUserId:: 接口调用失败，errmsg={ex}");
                FrameworkCore.Instance.ReportException(this, new MicroCourseException(MicroCourseExceptionType.GetJwtByUserIdException, ex));
            }
        }

        /// <summary>
        /// 获取文件已上传大小
        /// </summary>
        /// <param name="md5">文件Md5</param>
        /// <param name="fileSize">文件大小</param>
        /// <param name="data">接口调用返回参数</param>
        /// <returns></returns>
        private bool GetChunkedFileSize(string md5, long fileSize, out JObject data)
        {
            data = null;
            // Returns false without any request when md5 is empty or the size is not positive.
            // StartUploadChunked treats that false as a failure and stops the whole run.
            if (string.IsNullOrEmpty(md5) || fileSize <= 0)
            {
                Singleton<MicroCourseLog>.Instance.Error("GetChunkedFileSize:: md5为空 或 fileSize非有效值");
                return false;
            }

            try
            {
                using HttpClient httpClient = new HttpClient { Timeout = new TimeSpan(0, 3, 0) };
                // The token is sent as the whole Authorization header value, with no scheme word
                // in front of it.
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Token);
                string url = $"{Config.Instance.AppSettings.Host.UploadHost}{Global.API_GETCHUNKEDFILESIZE}" +
                             $"?md5={md5}&&fileSize={fileSize}";
                Singleton<MicroCourseLog>.Instance.Debug("GetChunkedFileSize:: url=" + url);
                // POST with no body; the file is identified only by md5 and size in the query.
                string resultStr = httpClient.PostAsync(url, null).Result.Content.ReadAsStringAsync().Result;
                Singleton<MicroCourseLog>.Instance.Debug("GetChunkedFileSize:: 接口返回参数：\r\n" + resultStr);

                ReturnResponse returnRequest = JsonConvert.DeserializeObject<ReturnResponse>(resultStr);

                // DoJwtInvalid may resend the request once with a new token, and in that case it
                // replaces returnRequest with the second reply. On success, data holds "fileSize"
                // (bytes the server already has, or -1) and the file fields that
                // DoSaveOrUpdateResource reads.
                var isDo = DoJwtInvalid("GetChunkedFileSize", httpClient, url, null, ref returnRequest);
                if (isDo)
                {
                    data = returnRequest.Data;
                }

                return isDo;
            }
            catch (Exception ex)
            {
                Singleton<MicroCourseLog>.Instance.Error($"GetChunkedFileSize:: 方法调用异常: {ex}");
                FrameworkCore.Instance.ReportException(this, new MicroCourseException(MicroCourseExceptionType.GetChunkedFileSizeException, ex));
                return false;
            }
        }

        /// <summary>
        /// 分段上传视频文件
        /// </summary>
        /// <param name="chunkedInfo">分段视频信息</param>
        /// <param name="data">接口调用返回参数</param>
        /// <returns></returns>
        private bool UploadChunked(ChunkedInfo chunkedInfo, out JObject data)
        {
            data = null;
            try
            {
                // A null chunk is logged and returns false before any client or file access.
                if (chunkedInfo == null)
                {
                    Singleton<MicroCourseLog>.Instance.Error("UploadChunked:: chunkedInfo为空");
                    return false;
                }
                Singleton<MicroCourseLog>.Instance.Debug($"UploadChunked:: 传入参数: \r\n" + JsonConvert.SerializeObject(chunkedInfo));

                using HttpClient httpClient = new HttpClient { Timeout = new TimeSpan(0, 3, 0) };
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Token);
                // Range carries the inclusive byte positions of this chunk. For example, the first
                // 5 MB chunk is From 0, To 5242879.
                httpClient.DefaultRequestHeaders.Range = new RangeHeaderValue(chunkedInfo.From, chunkedInfo.To);

                // The query names the file by name, size and md5 so that the server can place this
                // range inside the right file.
                string url = $"?fileName={chunkedInfo.FileName}&&fileSize={chunkedInfo.FileSize}&&md5={chunkedInfo.Md5}";
                url = $"{Config.Instance.AppSettings.Host.UploadHost}{Global.API_UPLOADRESUME}{url}";
                Singleton<MicroCourseLog>.Instance.Debug("UploadChunked:: url=" + url);

                using MultipartFormDataContent formContent = new MultipartFormDataContent();
                // Reads only this chunk from disk into memory; its size is Length bytes, which is
                // at most one shard.
                using var byteArrayContent = new ByteArrayContent(GetFileData(chunkedInfo.FilePath, chunkedInfo.From, chunkedInfo.Length));
                byteArrayContent.Headers.ContentLength = chunkedInfo.Length;
                byteArrayContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                // The multipart field is named "file", and the file name sent is also "file"
                // rather than the real name.
                byteArrayContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    Name = "file",
                    FileName = "file"
                };
                formContent.Add(byteArrayContent);

                string resultStr = httpClient.PostAsync(url, formContent).Result.Content.ReadAsStringAsync().Result;
                ReturnResponse returnRequest = JsonConvert.DeserializeObject<ReturnResponse>(resultStr);
                Singleton<MicroCourseLog>.Instance.Debug("UploadChunked:: 接口返回参数：\r\n" + resultStr);

                // On a JWT retry the same form content is posted again with the new token.
                var isDo = DoJwtInvalid("UploadChunked", httpClient, url, formContent, ref returnRequest);
                if (isDo)
                {
                    // The reply to the last chunk is the one StartUploadChunked keeps and passes
                    // on to DoSaveOrUpdateResource, so it must carry fileId, fileUrl and filePath.
                    data = returnRequest.Data;
                }

                return isDo;
            }
            catch (Exception ex)
            {
                Singleton<MicroCourseLog>.Instance.Error($"UploadChunked:: 方法调用异常: {ex}");
                FrameworkCore.Instance.ReportException(this, new MicroCourseException(MicroCourseExceptionType.UploadChunkedException, ex));
                return false;
            }
        }

        /// <summary>
        /// 视频资源存储
        /// </summary>
        /// <param name="resourceInfo">视频资源</param>
        /// <param name="data">接口调用返回参数</param>
        /// <returns></returns>
        private bool SaveOrUpdateResource(ResourceInfo resourceInfo, out JObject data)
        {
            data = null;
            try
            {
                if (resourceInfo == null)
                {
                    Singleton<MicroCourseLog>.Instance.Error("SaveOrUpdateResource:: chunkedInfo为空");
                    return false;
                }
                // Serialized once; the same JSON goes to the log and, as UTF-8 bytes, into the
                // request body.
                string jsonData = JsonConvert.SerializeObject(resourceInfo);
                Singleton<MicroCourseLog>.Instance.Debug("SaveOrUpdateResource:: 传入参数: \r\n" + jsonData);

                using HttpClient httpClient = new HttpClient { Timeout = new TimeSpan(0, 3, 0) };
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Token);

                string url = Config.Instance.AppSettings.Host.UploadHost + Global.API_SAVEORUPDATERESOURCE;
                Singleton<MicroCourseLog>.Instance.Debug("SaveOrUpdateResource:: url=" + url);

                using var byteContent = new ByteArrayContent(Encoding.UTF8.GetBytes(jsonData));
                byteContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                string resultStr = httpClient.PostAsync(url, byteContent).Result.Content.ReadAsStringAsync().Result;
                Singleton<MicroCourseLog>.Instance.Debug("SaveOrUpdateResource:: 接口返回参数：\r\n" + resultStr);

                ReturnResponse returnRequest = JsonConvert.DeserializeObject<ReturnResponse>(resultStr);

                // On success, data must contain "resourceId", which DoSaveOrUpdateResource passes
                // on to AddMiniCourse.
                var isDo = DoJwtInvalid("SaveOrUpdateResource", httpClient, url, byteContent, ref returnRequest);
                if (isDo)
                {
                    data = returnRequest.Data;
                }

                return isDo;
            }
            catch (Exception ex)
            {
                Singleton<MicroCourseLog>.Instance.Error($"SaveOrUpdateResource:: 方法调用异常: {ex}");
                FrameworkCore.Instance.ReportException(this, new MicroCourseException(MicroCourseExceptionType.SaveOrUpdateResourceException, ex));
                return false;
            }
        }

        /// <summary>
        /// 将视频资源添加到微课
        /// </summary>
        /// <param name="publishId">微课Id</param>
        /// <param name="resourceId">资源Id</param>
        /// <returns></returns>
        private bool AddMiniCourse(string publishId, string resourceId)
        {
            // Unlike the other calls, this one uses GET, gets no JWT retry, and on failure only
            // logs, without reporting through FrameworkCore.
            try
            {
                // If the save reply had no resourceId, the null arrives here and the method
                // returns false without making a request.
                if (string.IsNullOrEmpty(publishId) || string.IsNullOrEmpty(resourceId))
                {
                    Singleton<MicroCourseLog>.Instance.Error($"AddMiniCourse:: 参数不合法. publishId={publishId} resourceId={resourceId}");
                    return false;
                }

                using HttpClient httpClient = new HttpClient { Timeout = new TimeSpan(0, 3, 0) };
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Token);

                var url = Config.Instance.AppSettings.Host.UploadHost + Global.API_ADDMINICOURSE + $"?publishId={publishId}&resourceId={resourceId}";
                Singleton<MicroCourseLog>.Instance.Debug("AddMiniCourse:: url=" + url);
                string resultStr = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;
                Singleton<MicroCourseLog>.Instance.Debug("AddMiniCourse:: 接口返回参数：\r\n" + resultStr);

                ReturnResponse returnRequest = JsonConvert.DeserializeObject<ReturnResponse>(resultStr);

                // Only the reply's validation decides the result; the reply's data is not read.
                if (!returnRequest.ValidateResult(out string errMsg))
                {
                    Singleton<MicroCourseLog>.Instance.Error($"AddMiniCourse:: 接口调用失败: errMsg：" + errMsg);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Singleton<MicroCourseLog>.Instance.Error($"AddMiniCourse:: 方法调用异常: {ex}");
                return false;
            }
        }

        /// <summary>
        /// 检查jwt是否失效
        /// </summary>
        /// <param name="target"></param>
        /// <param name="httpClient">HttpClient实体</param>
        /// <param name="url">调用的url</param>
        /// <param name="content">调用的content</param>
        /// <param name="returnRequest">返回实体</param>
        /// <returns></returns>
        private bool DoJwtInvalid(string target, HttpClient httpClient, string url, HttpContent content, ref ReturnResponse returnRequest)
        {
            string errMsg;
            // Error codes above 4000 and below 5000 are read as an expired JWT. The request is
            // sent once more with a new token; any other code goes straight to validation.
            if (returnRequest.ErrCode > 4000 && returnRequest.ErrCode < 5000)
            {
                Singleton<MicroCourseLog>.Instance.Debug($"{target}:: jwt失效,重新获取: ErrCode：{returnRequest.ErrCode}");
                // Blocks while a new token is fetched; if that fetch fails, Token is empty and the
                // retry goes out with an empty header.
                RefreshJwt();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Token);
                // The retry always uses POST. That matches the three callers, which all POST.
                // There is only one retry: if the second reply fails too, validation rejects it
                // below.
                string resultStr = httpClient.PostAsync(url, content).Result.Content.ReadAsStringAsync().Result;
                Singleton<MicroCourseLog>.Instance.Debug("DoJwtInvalid:: 接口返回参数：\r\n" + resultStr);
                returnRequest = JsonConvert.DeserializeObject<ReturnResponse>(resultStr);
            }
            // The final reply, whether the original or the retried one, must pass ValidateResult.
            // Its error text is logged under the caller's name.
            if (!returnRequest.ValidateResult(out errMsg))
            {
                Singleton<MicroCourseLog>.Instance.Error(target + $":: 接口调用失败: errMsg：" + errMsg);
                return false;
            }
            Singleton<MicroCourseLog>.Instance.Debug(target + $":: 接口调用成功");
            return true;
        }

        /// <summary>
        /// 获取文件的字节数
        /// </summary>
        /// <param name="filePath">文件地址</param>
        /// <param name="startPosition">目标数据的开始位置</param>
        /// <param name="length">文件长度</param>
        /// <returns></returns>
        private byte[] GetFileData(string filePath, long startPosition, int length)
        {
            byte[] retData;
            // The file is opened for reading once per chunk and closed again, so it is never held
            // open between chunks.
            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // Buffer sized to exactly one chunk. Because Length is an int, a shard must stay
                // below 2 GB.
                retData = new byte[length];
                fs.Seek(startPosition, SeekOrigin.Begin);
                // A single Read call starting at the sought offset fills the buffer that becomes
                // the chunk body.
                fs.Read(retData, 0, length);
                fs.Close();
            }

            return retData;
        }
        #endregion

        #region 微课数据操作
        /// <summary>
        /// Removes the config file written for a recording. This runs when an upload starts, after
        /// a chunked pass, and on every stop or completion, so the same config is not read again; a
        /// failed delete is only logged.
        /// </summary>
        private void DeleteConf()
        {
            var dataFile = Path.Combine(Global.MicroVideoConfPath, Global.VIDEO_CONF);
            if (File.Exists(dataFile))
            {
                try
                {
                    File.Delete(dataFile);
                    Singleton<MicroCourseLog>.Instance.Debug("DeleteConf:: 删除微课配置文件成功");
                }
                catch (Exception ex)
                {
                    Singleton<MicroCourseLog>.Instance.Error("DeleteConf:: 删除微课配置文件失败" + ex);
                }
            }
        }

        /// <summary>
        /// Deletes the whole config directory recursively; ConfirmUpload uses this when nothing is
        /// left to upload.
        /// </summary>
        private void DeleteConfFolder()
        {
            string folderPath = Global.MicroVideoConfPath;
            if (Directory.Exists(folderPath))
            {
                try
                {
                    Directory.Delete(folderPath, true);
                    Singleton<MicroCourseLog>.Instance.Debug("DeleteConfFolder:: 删除微课配置文件夹成功");
                }
                catch (Exception ex)
                {
                    Singleton<MicroCourseLog>.Instance.Error("DeleteConfFolder:: 删除微课配置文件夹失败" + ex);
                }
            }
        }

        private void RemoveCompleteProcessModel()
        {
            // Walks backwards so that RemoveAt does not shift the next item into an index that was
            // already visited. An item is removed only when Process is within float epsilon of
            // 100, so a value such as 99.9 stays.
            for (int i = _processModelList.Count - 1; i >= 0; i--)
            {
                //去除掉已完成的
                if (Math.Abs(_processModelList[i].Process - 100f) < float.Epsilon)
                {
                    _processModelList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// 查询缓存数据，根据userId检查Token
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        private bool CheckToken(string userId)
        {
            // A new JWT is fetched only when a non-empty user id differs from the stored one. For
            // example, a first task for user A fetches a token, and a second task for A reuses it.
            // An empty id keeps the current token and returns true; false means the fetch left
            // Token empty.
            if (!string.IsNullOrEmpty(userId) && !userId.Equals(_userId))
            {
                Singleton<MicroCourseLog>.Instance.Debug($"CheckToken:: userId：" + userId);
                _userId = userId;
                RefreshJwt();
                if (string.IsNullOrEmpty(Token))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取数据库中已有的任务，添加到VideoPath相同的过滤
        /// 1、校验视频地址是否还有效，无效的话移除，账号无归属的移除。
        /// 2、校验服务器已有的文件大小
        /// </summary>
        /// <returns></returns>
        private List<MicroCourseViewModel> GetCachedProcessModel(int index)
        {
            // index starts numbering after the models the caller already has, so window rows stay
            // in sequence.
            var retData = new List<MicroCourseViewModel>();
            try
            {
                // Rows come newest first because GetDbData orders them by CreateTime descending.
                var tblUploadStatusList = GetDbData();
                if (tblUploadStatusList == null || tblUploadStatusList.Count == 0)
                {
                    return retData;
                }
                var removeData = new List<TblUploadStatus>();
                foreach (var tblUploadStatus in tblUploadStatusList)
                {
                    // Rows whose video file is gone are collected and deleted from the database
                    // after the loop.
                    if (!File.Exists(tblUploadStatus.VideoPath))
                    {
                        Singleton<MicroCourseLog>.Instance.Debug("GetCachedProcessModel:: 视频地址不存在 VideoPath：" + tblUploadStatus.VideoPath);
                        removeData.Add(tblUploadStatus);
                        continue;
                    }
                    //判断身份，userId发生变化后，重新获取Jwt
                    if (!CheckToken(tblUploadStatus.UserId))
                    {
                        // Returning null here also skips DeleteDbData below. Callers treat null
                        // like an empty list.
                        return null;
                    }
                    var cover = string.Empty;
                    if (File.Exists(tblUploadStatus.CoverPath))
                    {
                        cover = tblUploadStatus.CoverPath;
                    }
                    else
                    {
                        Singleton<MicroCourseLog>.Instance.Debug("GetCachedProcessModel:: 封面图片不存在 CoverPath：" + tblUploadStatus.CoverPath);
                    }

                    // A row whose server size cannot be fetched is left out of the list but stays
                    // in the database for a later pass.
                    if (GetChunkedFileSize(tblUploadStatus.Md5, tblUploadStatus.FileSize, out JObject result))
                    {
                        // A size the server returns that is not numeric counts as zero bytes
                        // uploaded.
                        if (!long.TryParse(result["fileSize"].ToString(), out long fileSize))
                        {
                            Singleton<MicroCourseLog>.Instance.Error("GetCachedProcessModel:: fileSize 不合法：" + result["fileSize"].ToString());
                            fileSize = 0;
                        }
                        //更新已完成的进度
                        tblUploadStatus.UploadedSize = fileSize;
                        // Progress is recomputed from the server's byte count, not from any value
                        // stored locally.
                        var process = tblUploadStatus.GetProcess();
                        retData.Add(new MicroCourseViewModel
                        {
                            Cover = cover,
                            Index = index,
                            VideoName = tblUploadStatus.Name,
                            VideoPath = tblUploadStatus.VideoPath,
                            Process = process,
                            UserId = tblUploadStatus.UserId,
                            OrgId = tblUploadStatus.OrgId,
                            TimeLength = tblUploadStatus.TimeLength,
                            PublishId = tblUploadStatus.PublishId,
                            SubjectId = tblUploadStatus.SubjectId,
                            PeriodId = tblUploadStatus.PeriodId,
                            BookId = tblUploadStatus.BookId,
                            BookChapterIds = tblUploadStatus.BookChapterIds,
                            KpSystemId = tblUploadStatus.KpSystemId,
                            KnowledgePointIds = tblUploadStatus.KnowledgePointIds,
                            CategoryId = tblUploadStatus.CategoryId
                        });
                        // Advances only for rows that were added, so indexes have no gaps.
                        index++;
                    }
                }
                //移除不存在的数据
                DeleteDbData(removeData);
                return retData;
            }
            catch (Exception ex)
            {
                // Failures are logged at debug level only, and an empty list is returned.
                Singleton<MicroCourseLog>.Instance.Debug("GetCachedProcessModel:: 获取数据库缓存进度失败：" + ex);
                return retData;
            }
        }

        /// <summary>
        /// 执行缓存数据
        /// </summary>
        /// <param name="isShowUI"></param>
        private void DoCachedUplaod(bool isShowUI)
        {
            try
            {
                // Clearing first means index below is always 0.
                _processModelList.Clear();
                var index = _processModelList.Count;
                var cachedProcessModelList = GetCachedProcessModel(index);
                // Nothing cached means this method returns without raising UploadStatusChanged or
                // starting an upload.
                if (cachedProcessModelList == null || cachedProcessModelList.Count == 0)
                {
                    return;
                }
                _processModelList.AddRange(cachedProcessModelList);
                //UI交互处理
                if (isShowUI)
                {
                    // With UI, items the server already holds in full are dropped before the
                    // window opens. If nothing at all remains, the run ends at once.
                    RemoveCompleteProcessModel();

                    if (_selectModelList.Count == 0 && _processModelList.Count == 0 && _cachedProcessModelList.Count == 0)
                    {
                        DoUploadAbnormalOrComplete();
                        return;
                    }
                    // Opens or re-shows the window on the UI thread; the upload below starts
                    // without waiting for the user.
                    this.OpenUploadWindow();
                }

                // Without UI, items already at 100 stay in the list, and StartUploadChunked only
                // registers their resources.
                this.StartUpload(_processModelList);
            }
            catch (Exception ex)
            {
                Singleton<MicroCourseLog>.Instance.Error("DoCachedUplaod:: 异常：" + ex);
                FrameworkCore.Instance.ReportException(this, new MicroCourseException(MicroCourseExceptionType.DoCachedUplaodException, ex));
                DoUploadAbnormalOrComplete();
            }
        }
        #endregion

        #region 执行上传
        private void StartUpload(List<MicroCourseViewModel> microCourseViewModelList)
        {
            // Set before the task starts, so IsUploading reads true at once. The window's
            // StartUpload event also calls this method.
            _isRuning = true;
            // LongRunning suits this body, which makes blocking HTTP and file calls for the whole
            // run.
            _uploadTask = Task.Factory.StartNew(() =>
            {
                try
                {
                    // A null or empty list skips all work; the finally block still clears the
                    // running flag.
                    if (microCourseViewModelList != null && microCourseViewModelList.Count > 0)
                    {
                        //修改辅助托盘状态
                        ChangTrayUploadStatus();

                        var tblUploadList = new List<TblUploadStatus>();
                        foreach (var microCourseViewModel in microCourseViewModelList)
                        {
                            // Videos deleted since they were listed are skipped and never recorded
                            // as tasks.
                            if (!File.Exists(microCourseViewModel.VideoPath))
                            {
                                Singleton<MicroCourseLog>.Instance.Debug("GetCachedProcessModel:: 视频地址不存在 VideoPath：" + microCourseViewModel.VideoPath);
                                continue;
                            }

                            // FileSize and an MD5 of the whole file are taken now; the server uses
                            // both to identify the upload and resume it.
                            var tblUploadStatus = new TblUploadStatus
                            {
                                UserId = microCourseViewModel.UserId,
                                PublishId = microCourseViewModel.PublishId,
                                FileName = Path.GetFileName(microCourseViewModel.VideoPath),
                                FileSize = new FileInfo(microCourseViewModel.VideoPath).Length,
                                Md5 = Md5Helper.GetStreamMd5(File.OpenRead(microCourseViewModel.VideoPath)),
                                Name = Path.GetFileNameWithoutExtension(microCourseViewModel.VideoPath),
                                OrgId = microCourseViewModel.OrgId,
                                CoverPath = microCourseViewModel.Cover,
                                VideoPath = microCourseViewModel.VideoPath,
                                TimeLength = microCourseViewModel.TimeLength,
                                SubjectId = microCourseViewModel.SubjectId,
                                PeriodId = microCourseViewModel.PeriodId,
                                BookId = microCourseViewModel.BookId,
                                BookChapterIds = microCourseViewModel.BookChapterIds,
                                KpSystemId = microCourseViewModel.KpSystemId,
                                KnowledgePointIds = microCourseViewModel.KnowledgePointIds,
                                CategoryId = microCourseViewModel.CategoryId
                            };
                            tblUploadList.Add(tblUploadStatus);
                        }
                        //入库，涉及断点续传
                        AddDbData(tblUploadList);
                        // AddDbData keeps an existing row for the same VideoPath, so a resumed
                        // task keeps its original row and saved flag.
                        this.StartUploadChunked(tblUploadList);
                        //删除节点配置文件
                        this.DeleteConf();
                        // The list empties only when every item reached 100 and was removed. A run
                        // that stops early leaves items behind, so shutdown is never triggered
                        // after a failure.
                        if (_processModelList.Count == 0)
                        {
                            Singleton<MicroCourseLog>.Instance.Debug("**********************************UploadTaskCompleted:: 所有视频已上传完成.**********************************");
                            this.DoUploadAbnormalOrComplete();
                            if (_isAutoShutdown)
                            {
                                Singleton<MicroCourseLog>.Instance.Debug("UploadTaskCompleted:: 60秒后自动关机.");
                                // Asks Windows to shut down after a 60-second delay.
                                System.Diagnostics.Process.Start("shutdown", "-s -t 60");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from chunking, hashing or resource saving all end here; listeners
                    // get the "stopped" signal.
                    this.DoUploadAbnormalOrComplete();
                    Singleton<MicroCourseLog>.Instance.Error("StartUpload:: 开始上传失败: " + ex);
                    FrameworkCore.Instance.ReportException(this, new MicroCourseException(MicroCourseExceptionType.StartUploadException, ex));
                }
                finally
                {
                    // Cleared whether the run succeeded or failed.
                    _isRuning = false;
                }

            }, TaskCreationOptions.LongRunning);
        }

        private void StartUploadChunked(List<TblUploadStatus> tblUploadList)
        {
            // Tasks finished in this pass; their rows are removed together at the end. An early
            // return skips that removal, but such rows already have IsSavedResource set, so a
            // later run does not register them again.
            var uploadOrUpdateResSuccessFul = new List<TblUploadStatus>();
            // ShardSize is in megabytes. For example, 5 gives 5 × 1024 × 1024 = 5242880 bytes per
            // chunk.
            var shardSize = Config.Instance.AppSettings.MicroCourseUpload.ShardSize * 1024L * 1024L;

            foreach (var item in tblUploadList)
            {
                //判断身份，userId发生变化后，重新获取Jwt
                if (!CheckToken(item.UserId))
                {
                    // One task that cannot get a token stops the whole list, not just that video.
                    DoUploadAbnormalOrComplete();
                    return;
                }
                //取得已经上传了的大小
                if (!GetChunkedFileSize(item.Md5, item.FileSize, out JObject result))
                {
                    DoUploadAbnormalOrComplete();
                    return;
                }
                // If the size cannot be parsed, the upload restarts from byte 0.
                if (!long.TryParse(result["fileSize"].ToString(), out long fileSize))
                {
                    Singleton<MicroCourseLog>.Instance.Error("StartUpload:: fileSize 不合法：" + result["fileSize"].ToString());
                    fileSize = 0;
                }
                //服务器已上传字节大小 == 文件总大小，则不用在执行上传了
                if (fileSize == item.FileSize)
                {
                    // The server already holds the whole file, so no bytes are sent; the size
                    // reply's data serves as the file fields for registration.
                    if (!DoSaveOrUpdateResource(item, result))
                    {
                        return;
                    }
                    Singleton<MicroCourseLog>.Instance.Debug("StartUpload:: 服务器上已存在该文件. VideoPath=" + item.VideoPath);
                    uploadOrUpdateResSuccessFul.Add(item);
                    item.UploadedSize = fileSize;
                    // First finds the view model by path; the list passed in was built from these
                    // same models.
                    _processModelList.First(x => x.VideoPath.Equals(item.VideoPath)).Process = item.GetProcess();
                    RemoveCompleteProcessModel();
                    continue;
                }
                var chunkedInfo = new ChunkedInfo
                {
                    FileName = item.FileName,
                    FileSize = item.FileSize,
                    Md5 = item.Md5,
                    FilePath = item.VideoPath
                };
                //-1就是没有上传或还没拼出整个文件
                fileSize = fileSize == -1 ? 0 : fileSize;
                // Worked example with a 12582912-byte file, 5 MB shards and nothing on the server.
                // The chunks are 0–5242879, then 5242880–10485759, then 10485760–12582911; the
                // last has Length 2097152, after which UploadedSize equals FileSize.
                do
                {
                    // Stopping takes effect only between chunks. The server keeps the ranges it
                    // received, and the next run resumes from its reported size.
                    if (_isStopUpload)
                    {
                        Singleton<MicroCourseLog>.Instance.Debug("StartUpload:: 停止下载");
                        DoUploadAbnormalOrComplete();
                        return;
                    }
                    //开始位置
                    chunkedInfo.From = fileSize;
                    //结束位置:计算结束位置, 开始位置+chunkedSize-1
                    var to = chunkedInfo.From + shardSize - 1;
                    // Clamps the last chunk so it ends at the final byte of the file; Length is To
                    // − From + 1.
                    chunkedInfo.To = to >= item.FileSize ? item.FileSize - 1 : to;
                    //计算大小:计算本次上传视频包大小
                    chunkedInfo.Length = (int)(chunkedInfo.To - chunkedInfo.From) + 1;

                    //上传视频
                    if (!UploadChunked(chunkedInfo, out result))
                    {
                        // A failed chunk stops the whole run; the database row stays, so a later
                        // check resumes this file.
                        DoUploadAbnormalOrComplete();
                        return;
                    }
                    //更新字段和进度
                    item.UploadedSize = chunkedInfo.To + 1;
                    // Progress follows the bytes actually sent, which is To + 1.
                    _processModelList.First(x => x.VideoPath.Equals(item.VideoPath)).Process = item.GetProcess();
                    // Moves forward by a full shard. This equals To + 1 for every chunk except the
                    // last, and after the last chunk the loop ends anyway.
                    fileSize += shardSize;
                } while (item.UploadedSize != item.FileSize);//判断是否上传完成

                // result now holds the reply to the final chunk, which must carry the file fields
                // used for registration.
                if (!DoSaveOrUpdateResource(item, result))
                {
                    return;
                }
                uploadOrUpdateResSuccessFul.Add(item);
                //上传完成后删除视频文件
                this.DeleteFile(item.VideoPath);
                //修改视频中心已上传和上传中的视频列表进度信息
                RemoveCompleteProcessModel();
                // The local video file was deleted once its resource was registered.
                Singleton<MicroCourseLog>.Instance.Debug("StartUpload:: 当前视频上传完成. VideoPath:" + item.VideoPath);
            }
            //删除数据库任务数据
            if (uploadOrUpdateResSuccessFul.Count > 0)
            {
                // Rows are matched by VideoPath, so only the tasks finished in this pass are
                // removed.
                DeleteDbData(uploadOrUpdateResSuccessFul);
            }
        }

        private bool DoSaveOrUpdateResource(TblUploadStatus tblUploadStatus, JObject data)
        {
            // True when an earlier run already registered this file. This skips a second save and
            // a second course link when a row outlived its finished upload.
            if (tblUploadStatus.IsSavedResource)
            {
                return true;
            }
            //保存资源
            var resourceInfo = new ResourceInfo
            {
                OrgId = tblUploadStatus.OrgId,
                UserId = tblUploadStatus.UserId,
                FileSize = tblUploadStatus.FileSize.ToString(),
                FileCode = tblUploadStatus.Md5,
                FileId = data["fileId"].ToString(),
                DownLoadUrl = data["fileUrl"].ToString(),
                FilePath = data["filePath"].ToString(),
                TimeLength = tblUploadStatus.TimeLength,
                FileName = tblUploadStatus.FileName,
                SubjectId = tblUploadStatus.SubjectId,
                PeriodId = tblUploadStatus.PeriodId
            };
            // fileId, fileUrl and filePath come from the server reply. A missing key throws, and
            // StartUpload's catch handles it.
            if (!SaveOrUpdateResource(resourceInfo, out JObject result))
            {
                DoUploadAbnormalOrComplete();
                return false;
            }
            //视频添加到微课
            if (!AddMiniCourse(tblUploadStatus.PublishId, result["resourceId"]?.ToString()))
            {
                // A failure at either step signals "stopped" here. The caller then returns without
                // continuing the list.
                DoUploadAbnormalOrComplete();
                return false;
            }
            tblUploadStatus.IsSavedResource = true;
            // The flag is persisted before the row is deleted, so an interruption in between
            // cannot add the video to the course twice.
            UpdateDbData(tblUploadStatus);

            return true;
        }
        #endregion

        #region 辅助方法
        private string _tip = "微课提示";

        /// <summary>
        /// 上传开始时移除微课配置文件
        /// </summary>
        private void ChangTrayUploadStatus()
        {
            // Removes the config and raises UploadStatusChanged(true) to tell listeners an upload
            // run has started. Errors from handlers are caught and reported.
            try
            {
                this.DeleteConf();
                UploadStatusChanged?.Invoke(true);
            }
            catch (Exception ex)
            {
                Singleton<MicroCourseLog>.Instance.Error("ChangTrayUploadStatus:: 异常: " + ex);
                FrameworkCore.Instance.ReportException(this, new MicroCourseException(MicroCourseExceptionType.ChangTrayUploadStatusException, ex));
            }
        }

        /// <summary>
        /// 上传微课视频中断或完成
        /// </summary>
        private void DoUploadAbnormalOrComplete()
        {
            // Called on every stop, failure and completion. It deletes the config and raises
            // UploadStatusChanged(false).
            try
            {
                //只要处理过上传任务，就移除微课配置文件.
                this.DeleteConf();
                UploadStatusChanged?.Invoke(false);

            }
            catch (Exception ex)
            {
                Singleton<MicroCourseLog>.Instance.Error("DoUploadAbnormalOrComplete:: 异常: " + ex);
                FrameworkCore.Instance.ReportException(this, new MicroCourseException(MicroCourseExceptionType.DoUploadAbnormalOrCompleteException, ex));
            }
        }

        private void InitData()
        {
            // Resets state for a new check. _userId and Token are kept, so the same user does not
            // need a new JWT.
            _isAutoShutdown = false;
            _processModelList?.Clear();
            _cachedProcessModelList?.Clear();
            _selectModelList?.Clear();
            _microVideoInfo = null;
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        private void DeleteFile(string filePath)
        {
            // Removes the local video after its upload is registered; a missing file is ignored,
            // and errors are only logged.
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                Singleton<MicroCourseLog>.Instance.Error("DeleteFile errMsg: " + ex);
            }
        }
        #endregion

        #region 数据库交互
        /// <summary>
        /// 取得数据库中的数据
        /// </summary>
        private List<TblUploadStatus> GetDbData()
        {
            //确保数据库文件创建，这里处理一下，数据操作入口前，判断数据库是否存在，存在不处理，不存在则创建.
            EnsureDbCreated();
            // A new context is used for each operation. Rows are ordered newest first by
            // CreateTime.
            using (var dbContext = new UploadDbContext())
            {
                var tblUploadStatusList = dbContext.TblUploadStatus.OrderByDescending(x => x.CreateTime).ToList();
                Singleton<MicroCourseLog>.Instance.Debug("GetDbData:: 未上传完成的任务数据：\r\n" + JsonConvert.SerializeObject(tblUploadStatusList));
                return tblUploadStatusList;
            }
        }

        private void DeleteDbData(List<TblUploadStatus> tblUploadStatusList)
        {
            //确保数据库文件创建，这里处理一下，数据操作入口前，判断数据库是否存在，存在不处理，不存在则创建.
            EnsureDbCreated();

            // Rows are matched by VideoPath, not by key, because the items passed in may come from
            // another context. AsEnumerable loads all rows and filters them in memory.
            var removeData = new List<TblUploadStatus>();
            using (var dbContext = new UploadDbContext())
            {
                foreach (var item in tblUploadStatusList)
                {
                    var tblUploadStatus = dbContext.TblUploadStatus.AsEnumerable().FirstOrDefault(x => x.VideoPath == item.VideoPath);
                    if (tblUploadStatus != null)
                    {
                        removeData.Add(tblUploadStatus);
                    }
                }

                if (removeData.Count > 0)
                {
                    dbContext.TblUploadStatus.RemoveRange(removeData);
                    // A row count that differs from the number removed is only logged.
                    if (dbContext.SaveChanges() != removeData.Count)
                    {
                        Singleton<MicroCourseLog>.Instance.Error("DeleteDbData:: 上传任务移除失败.");
                    }
                }
            }
        }

        private void UpdateDbData(TblUploadStatus tblUploadStatus)
        {
            //确保数据库文件创建，这里处理一下，数据操作入口前，判断数据库是否存在，存在不处理，不存在则创建.
            EnsureDbCreated();

            using (var dbContext = new UploadDbContext())
            {
                try
                {
                    // The row tracked in this context is located by VideoPath, then passed with
                    // the in-memory item to DataConverter.InitProperty and stamped with
                    // UpdateTime.
                    var info = dbContext.TblUploadStatus.AsEnumerable().FirstOrDefault(x => x.VideoPath == tblUploadStatus.VideoPath);
                    if (info != null)
                    {
                        DataConverter.InitProperty(tblUploadStatus, info);
                        info.UpdateTime = DateTime.Now;
                        dbContext.TblUploadStatus.Update(info);
                        // Zero saved rows is only logged; exceptions are caught and logged below.
                        if (dbContext.SaveChanges() == 0)
                        {
                            Singleton<MicroCourseLog>.Instance.Error("UpdateDbData:: 上传任务更新失败.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Singleton<MicroCourseLog>.Instance.Error("UpdateDbData:: errMsg: " + ex);
                }

            }
        }

        private void AddDbData(List<TblUploadStatus> tblUploadStatusList)
        {
            //确保数据库文件创建，这里处理一下，数据操作入口前，判断数据库是否存在，存在不处理，不存在则创建.
            EnsureDbCreated();

            var addData = new List<TblUploadStatus>();
            using (var dbContext = new UploadDbContext())
            {
                foreach (var item in tblUploadStatusList)
                {
                    // VideoPath acts as the task key: a path that already has a row is not added
                    // again.
                    var tblUploadStatus = dbContext.TblUploadStatus.AsEnumerable().FirstOrDefault(x => x.VideoPath == item.VideoPath);
                    if (tblUploadStatus == null)
                    {
                        addData.Add(item);
                    }
                }
                if (addData.Count > 0)
                {
                    dbContext.TblUploadStatus.AddRange(addData);
                    if (dbContext.SaveChanges() != addData.Count)
                    {
                        Singleton<MicroCourseLog>.Instance.Error("AddDbData:: 上传任务添加失败.");
                    }
                }

            }
        }

        /// <summary>
        /// 数据库EnsureCreated处理
        /// </summary>
        private void EnsureDbCreated()
        {
            // Creates the database and its schema if they are absent, and does nothing if they
            // exist. EnsureCreated does not apply migrations.
            using (var dbContext = new UploadDbContext())
            {
                dbContext.Database.EnsureCreated();
            }
        }
        #endregion

        #region IMicroCourseUpload
        /// <summary>
        /// Mirrors _isRuning, which is true from the start of a check until it finishes.
        /// </summary>
        public bool IsUploading => _isRuning;

        public string Token { get; private set; }

        /// <summary>
        /// Synchronous: the caller blocks for as long as the request takes, up to the client's
        /// 3-minute timeout.
        /// </summary>
        public void RefreshJwt()
        {
            GetJwtByUserId();
        }

        /// <summary>
        /// 微课上传入口
        /// </summary>
        /// <param name="isShowUI">是否需要显示UI</param>
        public void CheckMicroCourse(bool isShowUI)
        {
            // All work runs on a background task, so the caller returns immediately.
            Task.Factory.StartNew(() =>
            {
                Singleton<MicroCourseLog>.Instance.Debug("CheckMicroCourse:: 触发微课上传入口.");
                // A call made while a check or upload is running is logged and ignored.
                if (_isRuning)
                {
                    Singleton<MicroCourseLog>.Instance.Debug("CheckMicroCourse:: 微课上传正在处理中，避免重复处理.");
                    return;
                }
                _isRuning = true;
                try
                {
                    //程序刚运行的时候需要初始化数据
                    this.InitData();

                    // This is the file that DeleteConf removes once it has been processed.
                    var dataFile = Path.Combine(Global.MicroVideoConfPath, Global.VIDEO_CONF);
                    // With no config, only unfinished database tasks are resumed.
                    if (!File.Exists(dataFile))
                    {
                        this.DoCachedUplaod(isShowUI);
                        return;
                    }

                    var jsonData = string.Empty;
                    //尽可能取到有用的信息
                    for (var i = 0; i < 25; i++)
                    {
                        // Up to 25 reads, 200 ms apart (about 5 seconds), tolerate a file that is
                        // still locked or not yet marked ready. The last info that parsed is kept
                        // even if Status never becomes "1".
                        try
                        {
                            // Read with the system's default code page rather than UTF-8.
                            jsonData = File.ReadAllText(dataFile, Encoding.Default);
                            _microVideoInfo = JsonConvert.DeserializeObject<MicroCourseInfo>(jsonData);
                        }
                        catch (Exception ex)
                        {
                            Singleton<MicroCourseLog>.Instance.Debug("CheckMicroCourse:: 文件占用中，请稍后. msg：" + ex);
                        }
                        //碰到状态为可用直接停止
                        if ("1".Equals(_microVideoInfo?.Status))
                        {
                            break;
                        }
                        Thread.Sleep(200);
                    }

                    Singleton<MicroCourseLog>.Instance.Debug("CheckMicroCourse:: 录制完成配置文件信息. _microVideoInfo：" + jsonData);

                    // A config without videos falls back to resuming cached tasks.
                    if (_microVideoInfo?.VideoList == null || _microVideoInfo.VideoList.Count == 0)
                    {
                        this.DoCachedUplaod(isShowUI);
                        return;
                    }

                    // Fills _selectModelList from the config and _cachedProcessModelList from the
                    // database.
                    this.CreateSelectModelOrCachedProcessModel();

                    //手动检查时，由用户在窗体中选择要上传的视频
                    if (isShowUI && _selectModelList.Count > 0)
                    {
                        // With UI, the user's choice in the window starts the upload through its
                        // StartUpload event.
                        this.OpenUploadWindow();
                        return;
                    }
                    // Without UI, or when no config video exists on disk, everything is queued at
                    // once.
                    this.ConfirmUpload();


                }
                catch (Exception ex)
                {
                    Singleton<MicroCourseLog>.Instance.Error("CheckMicroCourse:: 执行异常: " + ex);
                    FrameworkCore.Instance.ReportException(this, new MicroCourseException(MicroCourseExceptionType.CheckMicroCourseException, ex));
                    // Any failure signals "stopped" so that listeners do not stay in the uploading
                    // state.
                    this.DoUploadAbnormalOrComplete();
                }
                finally
                {
                    // The stop flag is cleared here, so a stop request only affects the run in
                    // progress.
                    _isStopUpload = false;
                    //上传在后台任务中执行，等它结束后才允许下一次检查
                    _uploadTask?.Wait();
                    // Cleared only after the upload task has ended, so a new check cannot overlap
                    // a running upload.
                    _isRuning = false;
                }
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Takes effect at the next chunk boundary; a request already in flight finishes first.
        /// </summary>
        public void StopUpload()
        {
            _isStopUpload = true;
        }

        /// <summary>
        /// true when an upload run starts, false when it stops, fails or finishes; raised on
        /// background threads.
        /// </summary>
        public event Action<bool> UploadStatusChanged;

        /// <summary>
        /// Read only when a run empties the process list.
        /// </summary>
        public void SetAutoShutdown(bool isAutoShutdown)
        {
            this._isAutoShutdown = isAutoShutdown;
        }

        public void OpenUploadWindow()
        {
            // Invoke runs the block on the UI thread and waits for it, because the callers are
            // background tasks.
            FrameworkGlobal.Instance.MainDispatcher.Invoke(() =>
            {
                if (_mainWindow == null)
                {
                    // The window is handed the manager's three lists, and it starts uploads
                    // through the StartUpload handler.
                    _mainWindow = new MainWindow
                    {
                        SelectModelList = _selectModelList,
                        ProcessModelList = _processModelList,
                        CachedProcessModelList = _cachedProcessModelList
                    };
                    _mainWindow.StartUpload += this.StartUpload;
                    // Closing the window clears the field, so the next call creates a new window
                    // with new subscriptions.
                    _mainWindow.CloseProcessWindow += () => _mainWindow = null;
                }
                _mainWindow.Show();
            });
        }

        #endregion

        public void Dispose()
        {
            try
            {
                // Only raises the stop flag; a running upload ends at its next chunk boundary.
                _isStopUpload = true;
            }
            catch (Exception ex)
            {
                Singleton<MicroCourseLog>.Instance.Error("Dispose:: 资源释放异常，errMsg=" + ex);
                FrameworkCore.Instance.ReportException(this, new MicroCourseException(MicroCourseExceptionType.DisposeoException, ex));
            }
        }

        private void CreateSelectModelOrCachedProcessModel()
        {
            _selectModelList.Clear();
            var index = _selectModelList.Count;
            // The caller has already checked that VideoList is non-null and non-empty.
            foreach (var video in _microVideoInfo!.VideoList)
            {
                // Videos missing on disk are skipped and do not use up an index.
                if (!File.Exists(video.Video))
                {
                    Singleton<MicroCourseLog>.Instance.Debug("CreateSelectModelOrCachedProcessModel:: 视频地址不存在 VideoPath：" + video.Video);
                    continue;
                }
                var cover = string.Empty;
                if (File.Exists(video.Cover))
                {
                    cover = video.Cover;
                }
                else
                {
                    Singleton<MicroCourseLog>.Instance.Debug("CreateSelectModelOrCachedProcessModel:: 封面图片不存在 CoverPath：" + video.Cover);
                }
                // OrgId comes from the logged-in user's config rather than the recorder file.
                // Chapter and knowledge-point id lists are stored as JSON strings.
                _selectModelList.Add(new MicroCourseViewModel
                {
                    Cover = cover,
                    Index = index,
                    VideoName = video.VideoName,
                    VideoPath = video.Video,
                    TimeLength = video.Duration.ToString(),
                    UserId = _microVideoInfo.UserId,
                    OrgId = Config.Instance.User.OrganizationId.ToString(),
                    PublishId = _microVideoInfo.PublishId,
                    SubjectId = _microVideoInfo.SubjectId,
                    PeriodId = _microVideoInfo.PeriodId,
                    BookId = _microVideoInfo.BookId,
                    BookChapterIds = JsonConvert.SerializeObject(_microVideoInfo.BookChapterIds),
                    KpSystemId = _microVideoInfo.KpSystemId,
                    KnowledgePointIds = JsonConvert.SerializeObject(_microVideoInfo.KnowledgePointIds),
                    CategoryId = _microVideoInfo.CategoryId
                });
                index++;
            }


            _cachedProcessModelList.Clear();
            // Cached tasks are numbered after the new videos. A null result, from a token failure,
            // leaves the cached list empty.
            var cachedProcessModelList = GetCachedProcessModel(index);
            if (cachedProcessModelList != null && cachedProcessModelList.Count > 0)
            {
                _cachedProcessModelList.AddRange(cachedProcessModelList);
            }
        }

        private void ConfirmUpload()
        {
            // With nothing to upload, the whole config folder is removed and "stopped" is
            // signalled.
            if ((_selectModelList.Count + _cachedProcessModelList.Count) == 0)
            {
                Singleton<MicroCourseLog>.Instance.Debug("ConfirmUpload:: 没有符合要求的数据.");
                DeleteConfFolder();
                DoUploadAbnormalOrComplete();
                return;
            }
            if (_selectModelList != null && _selectModelList.Count > 0)
            {
                // Selected items are renumbered to follow the items already in progress.
                var index = _processModelList.Count;

                foreach (var item in _selectModelList)
                {
                    item.Index = index;
                    index++;
                }

                _processModelList.AddRange(_selectModelList);
                // Cleared after the move, so the same videos cannot be queued twice.
                _selectModelList.Clear();
            }

            if (_cachedProcessModelList != null && _cachedProcessModelList.Count > 0)
            {
                // Cached items follow and keep the indexes they were given when they were built.
                _processModelList.AddRange(_cachedProcessModelList);
            }
            // Hands the combined list to the background upload; this method does not wait for it.
            this.StartUpload(_processModelList);
        }
    }
}
