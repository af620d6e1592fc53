/*
 * A progress row bound to one course's view model, which it also exposes through a property so
 * code holding the row can reach that course.
 */
using System.Windows;
using System.Windows.Controls;

namespace MicroCourse.Common
{
    /// <summary>
    /// UploadingItem.xaml 的交互逻辑
    /// </summary>
    public partial class UploadingItem : UserControl
    {
        public MicroCourseViewModel MicroCourseViewModel { get; }

        public UploadingItem(MicroCourseViewModel microCourseViewModel)
        {
            InitializeComponent();
            this.MicroCourseViewModel = microCourseViewModel;
            this.DataContext = microCourseViewModel;
        }
    }
}
