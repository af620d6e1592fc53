/*
 * Holds one micro-course video's display fields and catalogue ids for data binding. Only Process
 * and IsChecked raise PropertyChanged when set; the other properties change silently, so a bound
 * view does not see their later updates.
 */
using System.ComponentModel;

namespace MicroCourse.Common
{
    /// <summary>
    /// 微课视频的界面数据
    /// </summary>
    public class MicroCourseViewModel : INotifyPropertyChanged
    {
        private float _process;
        private bool _isChecked;

        /// <summary>
        /// Raised with the changed property's name; with no subscribers the null-conditional call
        /// does nothing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 封面路径
        /// </summary>
        public string Cover { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        public int Index { get; set; }

        public string VideoName { get; set; }

        public string VideoPath { get; set; }

        /// <summary>
        /// 视频时长
        /// </summary>
        public string TimeLength { get; set; }

        public string UserId { get; set; }

        /// <summary>
        /// 机构Id
        /// </summary>
        public string OrgId { get; set; }

        public string PublishId { get; set; }

        public int SubjectId { get; set; }

        public int PeriodId { get; set; }

        public int BookId { get; set; }

        public string BookChapterIds { get; set; }

        public int KpSystemId { get; set; }

        public string KnowledgePointIds { get; set; }

        public int CategoryId { get; set; }

        /// <summary>
        /// 上传进度（0-100）
        /// </summary>
        public float Process
        {
            get => _process;
            set
            {
                // Every assignment raises the event, even one with an unchanged value, and nothing
                // clamps the value to the documented 0-100 range.
                _process = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Process)));
            }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                // Like Process, it raises the event on every assignment, whether or not the value
                // changed.
                _isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
            }
        }
    }
}
