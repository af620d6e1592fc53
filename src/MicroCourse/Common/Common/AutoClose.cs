using System;

namespace MicroCourse.Common
{
    /// <summary>
    /// Codes run consecutively from 40001 to 40015. The explicit values keep each name tied to its
    /// number even if members are reordered.
    /// </summary>
    internal enum MicroCourseExceptionType
    {
        /// <summary>
        /// 检查微课是否需要上传异常
        /// </summary>
        CheckMicroCourseException = 40001,

        /// <summary>
        /// 释放对象异常
        /// </summary>
        DisposeoException = 40002,

        /// <summary>
        /// 执行上传异常、终止、中断异常等
        /// </summary>
        DoUploadAbnormalOrCompleteException = 40003,

        /// <summary>
        /// 更改托盘状态异常
        /// </summary>
        ChangTrayUploadStatusException = 40004,

        /// <summary>
        /// 开始上传异常
        /// </summary>
        StartUploadException = 40005,

        /// <summary>
        /// 执行缓存区的上传异常
        /// </summary>
        DoCachedUplaodException = 40006,

        /// <summary>
        /// 停止钩子异常
        /// </summary>
        StopHookException = 40007,

        /// <summary>
        /// 停止开启钩子异常
        /// </summary>
        StopStartHookTimerException = 40008,

        /// <summary>
        /// 关闭定时停止上传时器异常
        /// </summary>
        StopAutoShutdownTimerException = 40009,

        /// <summary>
        /// 自动关机时钟嘀嗒异常
        /// </summary>
        AutoShutdownTickException = 40010,

        /// <summary>
        /// 通过用户id获取jwt异常
        /// </summary>
        GetJwtByUserIdException = 40011,

        /// <summary>
        /// 获取分片文件后，大小异常
        /// </summary>
        GetChunkedFileSizeException = 40012,

        /// <summary>
        /// 分片上传异常
        /// </summary>
        UploadChunkedException = 40013,

        /// <summary>
        /// 保存或修改微课异常
        /// </summary>
        SaveOrUpdateResourceException = 40014,

        /// <summary>
        /// 微课框架消息变化异常
        /// </summary>
        MicroCourseFrameworkMessageChangedException = 40015
    }

    /// <summary>
    /// Hook的类型，有十几种，具体含义查看SDK文档
    /// </summary>
    public delegate int HookProc(int nCode, Int32 wParam, IntPtr lParam);

    /// <summary>
    /// 键盘 点的---x坐标,y坐标
    /// </summary>
    public struct PointStruct
    {
        /// <summary>
        /// C# structs use sequential layout by default, so field order is memory order. Keep the
        /// order and field types unchanged for data marshalled into these structs.
        /// </summary>
        public int X;
        public int Y;
    }

    /// <summary>
    /// 键盘 Hook结构---键盘的除键值外的附件信息
    /// </summary>
    public struct HookStruct
    {
        public int VkCode;      //键盘按键虚拟键值
        public int ScanCode;
        public int Flags;
        public int Times;       //从前一次触发到现在的间隔时间
        /// <summary>
        /// IntPtr is 4 bytes in a 32-bit process and 8 in a 64-bit one, so this struct's size
        /// depends on the process bitness.
        /// </summary>
        public IntPtr DwExtraInfo;
    }

    /// <summary>
    /// 鼠标钩子结果
    /// </summary>
    public struct MouseHookStruct
    {
        public PointStruct Point;
        public int WindowHandle;
        public int HitTestCode;
        public int ExtraInfo;
    }
}
