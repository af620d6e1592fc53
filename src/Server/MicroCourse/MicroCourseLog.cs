/*
 * Names the directory this LogBase logger uses: MicroCourseLog.
 */
using PC.Framework.Core.Log;

namespace MicroCourse.Log
{
    internal class MicroCourseLog : LogBase
    {
        protected override string LoggerDir => "MicroCourseLog";
    }
}
