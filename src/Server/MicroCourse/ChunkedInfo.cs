/*
 * Plain holder for one chunk of a file: the file's name, size, MD5 and path, plus the chunk's From
 * and To positions and its Length, with no logic.
 */
namespace MicroCourse.Common
{
    internal class ChunkedInfo
    {
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public string Md5 { get; set; }
        public string FilePath { get; set; }
        public long From { get; set; }
        public long To { get; set; }
        public int Length { get; set; }
    }
}
