// 示例宿主：只做宿主程序对插件做的事。创建并启动 MicroCoursePlug，把标准输入的每一行作为
// MonitorStartOrEnd 框架消息发出（Tick、End 等），quit 停止插件并退出。
using System;
using MicroCourse;
using PC.Framework.Core;
using PC.Plugins.Utils;

var plug = new MicroCoursePlug();
// Adds the plugin to the framework's plug list before starting it.
FrameworkGlobal.Instance.Plugs.Add(plug);
await plug.StartWorkAsync(new WorkParam());
Console.WriteLine("MicroCoursePlug 已启动，5秒后检查微课。输入 Tick、End 或 quit：");

string line;
// The loop ends at end of input or on the exact text "quit"; every other line, empty ones
// included, is sent as it is.
while ((line = Console.ReadLine()) != null && line != "quit")
{
    FrameworkCore.Instance.SendMessage((int)MessageType.MonitorStartOrEnd, line);
}
// The plugin is stopped once input ends.
await plug.StopWorkAsync();
