// 上传服务器替身（stubs/UploadServer）：代替微课上传服务器，监听参数给出的地址，默认 http://127.0.0.1:5080。
using UploadServer;

var server = new UploadServerApp(args.Length > 0 ? args[0] : "http://127.0.0.1:5080", Path.Combine(AppContext.BaseDirectory, "UploadFiles"));
server.App.Run();
