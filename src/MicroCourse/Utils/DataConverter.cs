/*
 * Uses reflection to copy values from one object to another of the same type T. Only public
 * properties that have both a getter and a setter are copied.
 */
namespace MicroCourse.Utils
{
    public static class DataConverter
    {
        /// <summary>
        /// 把源对象所有可读写的公共属性值复制到目标对象
        /// </summary>
        public static void InitProperty<T>(T source, T target)
        {
            // Uses typeof(T), not the runtime type, so properties of derived types are skipped,
            // and reference values are shared rather than cloned.
            foreach (var property in typeof(T).GetProperties())
            {
                if (property.CanRead && property.CanWrite)
                {
                    property.SetValue(target, property.GetValue(source));
                }
            }
        }
    }
}
