using System;

namespace MicroCourse.Service;

/// <summary>
/// Extends IDisposable, so whoever holds an instance must dispose it. ProcessPage reaches it
/// through the plugin and null-checks it before use.
/// </summary>
public interface IMicroCourseUpload : IDisposable
{
    /// <summary>
    /// 是否正在上传
    /// </summary>
    bool IsUploading { get; }

    /// <summary>
    /// 单点登录令牌
    /// </summary>
    string Token { get; }

    /// <summary>
    /// 刷新Jwt
    /// </summary>
    void RefreshJwt();

    /// <summary>
    /// 检查要上传的微课
    /// </summary>
    /// <param name="isShowUI">是否显示界面，默认true，显示；false，为不显示（为手动检查时显示，启动软件时检查不显示，定时检查不显示）</param>
    void CheckMicroCourse(bool isShowUI);

    /// <summary>
    /// 停止上传
    /// </summary>
    void StopUpload();

    /// <summary>
    /// 上传状态变化事件
    /// </summary>
    event Action<bool> UploadStatusChanged;

    /// <summary>
    /// 是否自动关机
    /// </summary>
    void SetAutoShutdown(bool isAutoShutdown);

    /// <summary>
    /// 显示上传窗体
    /// </summary>
    void OpenUploadWindow();
}
