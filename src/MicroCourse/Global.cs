/*
 * Holds the shared constants and path helpers for the micro-course uploader: the local config file
 * name, the relative API routes for teacher lookup, chunked-upload progress, resumable upload,
 * metadata save and cover save, and the folders under the application base directory. Some helpers
 * create their folder when read, so callers can write into it straight away.
 */
using System;
using System.IO;

namespace MicroCourse
{
    public class Global
    {
        //本地微课配置文件
        public const string VIDEO_CONF = "data.json";

        //根据用户ID获取老师信息
        public const string API_GETBYUSERID = "/api/micro-course/teacher/jwt/getByUserId";

        //检查大文件上传进度
        public const string API_GETCHUNKEDFILESIZE = "/res-file/getChunkedFileSize";

        //上传大文件
        public const string API_UPLOADRESUME = "/res-file/uploadResume/tch/tchVideo";

        //微课元数据保存
        public const string API_SAVEORUPDATERESOURCE = "/api/resource/teachresource/saveOrUpdateResource";

        //上传封面后保存
        public const string API_ADDMINICOURSE = "/api/record/resource/iclass/addMiniCourse";

        public static string VideoPath
        {
            get
            {
                // Creating the folder inside the getter means every read of VideoPath returns an
                // existing directory; MicroVideoConfPath and UploadFilesPath return their paths
                // without creating anything.
                string baseFloder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Class Documents", "Video");
                if (!Directory.Exists(baseFloder))
                {
                    Directory.CreateDirectory(baseFloder);
                }
                return baseFloder;
            }
        }

        public static string MicroVideoConfPath
        {
            get
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamPlayer", "cover");
            }
        }

        public static string GetUploadDbPath()
        {
            var basePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MicroCourse", "DataBase");
            if (!Directory.Exists(basePath))
            {
                Directory.CreateDirectory(basePath);
            }
            // Only the DataBase folder is made here; the database file itself is not created by
            // this method.
            return Path.Combine(basePath, "upload-v2.db");
        }

        public static string UploadFilesPath
        {
            get
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Server", "UploadFiles");
            }
        }
    }
}
