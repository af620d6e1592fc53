/*
 * Central store of fixed names and settings for the client and its local services. It holds config
 * and executable file names, upgrade names and the upgrade API path, MQTT credentials, topics and
 * timeout, socket heartbeat counts, and REST paths for room control, data cleanup and micro-course
 * shard upload (sync, prepare, upload, check). Static properties build folders under the
 * application base directory and create them on demand for all but two; GetUploadDbPath gives the
 * upload record database location. The file ends with annotation attributes that only hold
 * metadata and do nothing at run time themselves.
 */
using System;
using System.IO;
namespace MicroCourse.Common
{
    /// <summary>
    /// Every member is const or static, so no instance is needed. Const values are copied into each
    /// compiled caller, so changing one requires rebuilding the assemblies that use it.
    /// </summary>
    public class Global
    {

        #region 目录名称及文件名称

        /// <summary>
        /// 二维码协议头
        /// </summary>
        public const string QRCODE_PROTOCOL_ICLASS = "norrenix:iclass:";

        /// <summary>
        /// 配置文件目录
        /// </summary>
        public const string CONFIG_MAIN_PATH = "Config";

        /// <summary>
        /// 配置文件
        /// </summary>
        public const string CONFIG_MAIN_FILENAME = "appsettings.json";

        /// <summary>
        /// 用户配置文件
        /// </summary>
        public const string CONFIG_USER = "user.json";

        /// <summary>
        /// 全局配置文件
        /// </summary>
        public const string CONFIG_APPSETTINGS = "appsettings.json";

        /// <summary>
        /// 网络配置文件
        /// </summary>
        public const string CONFIG_NETWORK = "network.json";

        /// <summary>
        /// 升级配置文件
        /// </summary>
        public const string CONFIG_UPGRADE_SETTING = "versionsettings.json";

        //升级文件
        /// <summary>
        /// 升级文件名称
        /// </summary>
        public const string APP_FILENAME = "app.exe";

        /// <summary>
        /// 升级配置
        /// </summary>
        public const string UPGRADE_CONFIG = "upgradconfig";

        /// <summary>
        /// 下载文件名称
        /// </summary>
        public const string DOWNLOAD_FILENAME = "app.exe";

        /// <summary>
        /// 升级接口
        /// </summary>
        public const string API_UPGRADE = "/api/operation/application/upgrade/pcUpgrade";

        /// <summary>
        /// 上传服务配置文件
        /// </summary>
        public const string CONFIG_PCSERVER_FILENAME = "appsettings.json";

        /// <summary>
        /// PCServer超时配置Key
        /// </summary>
        public const string CONFIG_PCSERVER_MQTT_TIMEOUT_KEY = "Timeout";
        /// <summary>
        /// PCServer超时配置值
        /// </summary>
        public const int CONFIG_PCSERVER_MQTT_TIMEOUT_VALUE = 10000;
        /// <summary>
        /// PCServer用户名配置Key
        /// </summary>
        public const string CONFIG_PCSERVER_MQTT_USERNAME_KEY = "Username";
        /// <summary>
        /// PCServer用户名配置值
        /// </summary>
        public const string CONFIG_PCSERVER_MQTT_USERNAME_VALUE = "norrenix";
        /// <summary>
        /// PCServer密码配置Key
        /// </summary>
        public const string CONFIG_PCSERVER_MQTT_PASSWORD_KEY = "Password";
        /// <summary>
        /// PCServer密码配置值
        /// </summary>
        public const string CONFIG_PCSERVER_MQTT_PASSWORD_VALUE = "<MQTT_PASSWORD>";

        //播放器配置文件
        public const string CONFIG_STREAMPLAYER_FILENAME = "StreamPlayer.json";


        /// <summary>
        /// nginx配置文件夹
        /// </summary>
        public const string CONFIG_NGINX_PATH = "Nginx\\conf";

        /// <summary>
        /// nginx配置文件
        /// </summary>
        public const string CONFIG_NGINX_FILENAME = "nginx.conf";



        /// <summary>
        /// 课堂MQTT公共主题
        /// </summary>
        public const string MQTT_TOPIC_PUBLIC = "/serverid";

        /// <summary>
        /// 课堂MQTT托盘主题
        /// </summary>
        public const string MQTT_TOPIC_TRAY = "/serverid/tray";

        /// <summary>
        /// MQTT用户名
        /// </summary>
        public const string MQTT_USERNAME = "norrenix";

        /// <summary>
        /// MQTT密码
        /// </summary>
        public const string MQTT_PASSWORD = "<MQTT_PASSWORD>";


        /// <summary>
        /// Socket心跳频率(秒)
        /// </summary>
        public const int SOCKET_HEARTBEAT_RATE = 2;
        /// <summary>
        /// Socket心跳判定超时(次)
        /// </summary>
        public const int SOCKET_HEARTBEAT_OVERTIME = 5;
        /// <summary>
        /// Socket心跳判定超时(次) - 长超时
        /// </summary>
        public const int SOCKET_HEARTBEAT_OVERTIME_LONG = 30;

        /// <summary>
        /// PCServer.Host.exe
        /// </summary>
        public const string PCSERVER_FILENAME = "Server.Host.exe";
        /// <summary>
        /// PcServer启动路径
        /// </summary>
        public const string PCSERVER_PATH = @"";
        /// <summary>
        /// PcServer启动里面的配置文件
        /// </summary>
        public const string PCSERVER_CONFIG_FILENAME = "appsettings.json";


        /// <summary>
        /// StreamPlayer服务名称
        /// </summary>
        public const string STREAMPLAYER_FILENAME = "StreamPlayer.exe";
        /// <summary>
        /// StreamPlayer服务地址
        /// </summary>
        public const string STREAMPLAYER_PATH = @"";



        /// <summary>
        /// Nginx服务名称
        /// </summary>
        public const string NGINX_FILENAME = "nginx.exe";
        /// <summary>
        /// Nginx服务地址
        /// </summary>
        public const string NGINX_PATH = "Nginx\\";

        // 课堂服务器通用安装目录
        public const string COMMON_NGINX_PATH = @"norrenix\iclass\Nginx\";
        /// <summary>
        /// 服务器信息 - RoomId
        /// </summary>
        public const string ROOMID = "serverid";

        /// <summary>
        /// 停止课堂服务器
        /// </summary>
        public const string API_STOPSERVER = "/api/iclass/controls/stop";

        /// <summary>
        /// 透传接口-服务器检查
        /// </summary>
        public const string API_SERVERCHECK = "/api/iclass/controls/healthCheck";

        /// <summary>
        /// 根据教师Id获取服务器信息
        /// </summary>
        public const string API_GETSERVERINFO_TEACHER = "/api/iclass/room/getInfoByTeacherId";

        /// <summary>
        /// 根据学生Id获取服务器信息
        /// </summary>
        public const string API_GETSERVERINFO_STUDENT = "/api/iclass/room/getInfoByStudentId";


        /// <summary>
        /// 获取服务器信息
        /// </summary>
        public const string API_GETSERVERINFO = "/api/iclass/room/getServiceInfo";

        /// <summary>
        /// 获取班级信息 - 学生[准备]->[学生房间]
        /// </summary>
        public const string API_GETCLASSINFO = "/api/iclass/room/getInfo";

        /// <summary>
        /// 清空课程房间
        /// </summary>
        public const string API_QUITROOM = "/api/iclass/room/quit";

        /// <summary>
        /// 清除课程数据
        /// </summary>
        public const string API_DELETEDATA = "/api/iclass/deleteData";

        /// <summary>
        /// 清除课程数据进度
        /// </summary>
        public const string API_DELETEPROCESS = "/api/iclass/deleteProcess";

        /// <summary>
        /// 取消清除课程数据
        /// </summary>
        public const string API_CANCELDELETEDATA = "/api/iclass/cancelDeleteData";


        /// <summary>
        /// 微课服务器-同步课程接口
        /// </summary>
        public const string API_SYNC = "/api/micro-course/teacher/shard/upload/baseInfo/sync";

        /// <summary>
        /// 微课服务器-预处理
        /// </summary>
        public const string API_PREPARE = "/api/micro-course/teacher/shard/upload/prepare";

        /// <summary>
        /// 微课服务器-上传
        /// </summary>
        public const string API_UPLOAD = "/api/micro-course/teacher/shard/upload";

        /// <summary>
        /// 微课服务器-检查文件完整性
        /// </summary>
        public const string API_CHECK = "/api/micro-course/teacher/shard/upload/check";

        /// <summary>
        /// 配置文件Data.json
        /// </summary>
        public const string VIDEO_CONF = "data.json";

        /// <summary>
        /// A bare file name, like the other executable names here; no folder is attached.
        /// </summary>
        public const string REPAIR_FILENAME = "RepairTool.exe";
        #endregion

        #region 配置文件和资源文件路径
        /// <summary>
        /// 升级文件-程序文件夹 - 升级器升级文件
        /// </summary>
        public static string AppPath
        {
            // Nothing is cached. Each read recomputes the path and checks the disk, so a folder
            // deleted while the program runs is recreated on the next read.
            get
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "upgrade", "app");
                // The Exists guard skips creation when the folder is already there, which saves a
                // call on every later read.
                if (!Directory.Exists(path))
                {
                    // CreateDirectory also makes the missing parent folder, so this works even
                    // when upgrade does not exist yet.
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        /// <summary>
        /// 升级文件-文件合并文件夹 - 升级器升级文件
        /// </summary>
        public static string MergePath
        {
            // Same pattern as AppPath, yielding upgrade\merge beside it.
            get
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "upgrade", "merge");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }
        /// <summary>
        /// 升级文件-临时下载文件夹 - 升级器升级文件
        /// </summary>
        public static string DownloadPath
        {
            // Same pattern again for upgrade\download; the three upgrade folders share one parent.
            get
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "upgrade", "download");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        /// <summary>
        ///文件目录 - 视频文件夹
        /// </summary>
        public static string VideoPath
        {
            get
            {
                // The inner Combine joins Class Documents and Video first, so the result is
                // <base>\Class Documents\Video; the space belongs to the folder name.
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.Combine(@"Class Documents", "Video"));
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }


        /// <summary>
        /// 文件目录-图片文件
        /// </summary>
        public static string PicturesPath
        {
            // Roots at AppContext.BaseDirectory, where the other properties use
            // AppDomain.CurrentDomain.BaseDirectory. It also puts the backslash inside one literal
            // instead of letting Path.Combine join the parts.
            get
            {
                string path = Path.Combine(AppContext.BaseDirectory, @"Class Documents\Pictures");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }


        /// <summary>
        /// 上传服务 - 文件上传目录
        /// </summary>
        public static string UploadFilesPath
        {
            // Unlike the properties above, this one only builds the path. Server\UploadFiles is
            // not created, so the returned path may not exist.
            get
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Server\UploadFiles");
            }
        }


        /// <summary>
        /// 微课视频配置文件路径
        /// </summary>
        public static string MicroVideoConfPath
        {
            // Also build-only: StreamPlayer\cover is returned whether or not it exists.
            get
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"StreamPlayer\cover");
            }
        }


        /// <summary>
        /// 上传文件记录数据库存储地址
        /// </summary>
        /// <returns></returns>
        public static string GetUploadDbPath()
        {

            // Only the folder is ensured; the upload.db file itself is neither created nor checked
            // here.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"MicroCourse\DataBase");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return Path.Combine(path, "upload.db");

        }
        #endregion
    }

    #region 代码注解特性
    /// <summary>
    /// Allowed on properties, fields and parameters, and repeatable on one target. It only records
    /// a name; any effect comes from code or tools that read the attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true)]
    public sealed class ValueProviderAttribute : Attribute
    {
        /// <summary>
        /// Stores the name as given; the constructor performs no check of its own.
        /// </summary>
        public ValueProviderAttribute([NotNull] string name)
        {
            Name = name;
        }
        [NotNull]
        public string Name { get; }
    }

    /// <summary>
    /// Marker only: it has no members and applies to parameters alone.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class InvokerParameterNameAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizationRequiredAttribute : Attribute
    {
        /// <summary>
        /// The parameterless form chains to the bool constructor, so a plain [LocalizationRequired]
        /// means Required is true.
        /// </summary>
        public LocalizationRequiredAttribute() : this(true)
        {
        }

        public LocalizationRequiredAttribute(bool required)
        {
            Required = required;
        }

        /// <summary>
        /// Read-only; fixed by whichever constructor ran.
        /// </summary>
        public bool Required { get; }
    }

    /// <summary>
    /// Marker for classes, structs and interfaces; it carries no data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    public sealed class CannotApplyEqualityOperatorAttribute : Attribute
    {
    }

    /// <summary>
    /// Applied to itself with typeof(Attribute) and repeatable on a class. The required base type
    /// lives in metadata, and this class does not enforce it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    [BaseTypeRequired(typeof(Attribute))]
    public sealed class BaseTypeRequiredAttribute : Attribute
    {
        /// <summary>
        /// Stores the type as given, with no check that it derives from anything.
        /// </summary>
        public BaseTypeRequiredAttribute([NotNull] Type baseType)
        {
            BaseType = baseType;
        }


        [NotNull]
        public Type BaseType { get; }
    }

    /// <summary>
    /// Indicates that method that accepts delegate will invoke it, but not store
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class InstantHandleAttribute : Attribute
    {
    }

    /// <summary>
    /// Indicates that attributed method do not cause state change in owner class, and is just a computing function
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PureAttribute : Attribute
    {
    }
    #endregion 代码注解特性
}
