/*
 * Wraps another exception in a MicroCourseExceptionType category whose integer value serves as
 * Code. The message joins name, code and inner message, so a category with value 3 and inner
 * message "timeout" reads "Name(3): timeout".
 */
using System;

namespace MicroCourse.Common
{
    /// <summary>
    /// 微课异常，带异常类型和编码
    /// </summary>
    internal class MicroCourseException : Exception
    {
        public MicroCourseExceptionType ExceptionType { get; }

        public int Code => (int)ExceptionType;

        public MicroCourseException(MicroCourseExceptionType exceptionType, Exception innerException)
            : base($"{exceptionType}({(int)exceptionType}): {innerException?.Message}", innerException)
        {
            ExceptionType = exceptionType;
        }
    }
}
