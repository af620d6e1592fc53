/*
 * A selectable row whose DataContext is one course's view model. It raises CheckChanged on a
 * button click so the parent page can recompute its button states.
 */
using System.Windows;
using System.Windows.Controls;

namespace MicroCourse.Common
{
    /// <summary>
    /// UploadItem.xaml 的交互逻辑
    /// </summary>
    public partial class UploadItem : UserControl
    {
        /// <summary>
        /// 是否选中事件
        /// </summary>
        public event System.Action CheckChanged;

        public UploadItem(MicroCourseViewModel microCourseViewModel)
        {
            InitializeComponent();
            this.DataContext = microCourseViewModel;
        }

        /// <summary>
        /// Carries no data, so listeners must read IsChecked from the view models themselves.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            CheckChanged?.Invoke();
        }
    }
}
