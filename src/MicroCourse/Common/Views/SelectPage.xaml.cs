/*
 * Lets the user choose which courses to upload, with one checkable UploadItem row per course and a
 * select-all toggle. The check state lives in each view model's IsChecked, so every handler reads
 * the same shared list again. The upload button stays enabled only while at least one course is
 * checked. StartUpload receives the checked courses, and CancelUpload is raised with no data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MicroCourse.Common
{
    /// <summary>
    /// SelectPage.xaml 的交互逻辑
    /// </summary>
    public partial class SelectPage : Page
    {
        /// <summary>
        /// The same list instance the rows were built from, kept so the handlers can read its check
        /// states.
        /// </summary>
        private readonly List<MicroCourseViewModel> _microCourseViewModelList;

        /// <summary>
        /// 开始上传事件
        /// </summary>
        public event System.Action<List<MicroCourseViewModel>> StartUpload;

        /// <summary>
        /// 取消上传事件
        /// </summary>
        public event System.Action CancelUpload;

        public SelectPage(List<MicroCourseViewModel> microCourseViewModels)
        {
            InitializeComponent();

            if (microCourseViewModels != null)
            {
                foreach (var item in microCourseViewModels)
                {
                    var uploadItem = new UploadItem(item);
                    uploadItem.CheckChanged += UploadItem_CheckChanged;
                    DataContainer.Children.Add(uploadItem);
                }

                // An empty list, or one with nothing checked yet, starts with the upload button
                // disabled.
                BtnUpload.IsEnabled = microCourseViewModels.Any(x => x.IsChecked);
            }

            _microCourseViewModelList = microCourseViewModels;
        }

        /// <summary>
        /// 每个子元素的选中状态发生变化时
        /// </summary>
        private void UploadItem_CheckChanged()
        {
            BtnUpload.IsEnabled = _microCourseViewModelList.Any(x => x.IsChecked);
            // Select-all shows checked only when every course is checked, so clearing one row
            // clears it.
            BtnSelectAll.IsChecked = _microCourseViewModelList.All(item => item.IsChecked);
        }

        private void BtnUpload_OnClick(object sender, RoutedEventArgs e)
        {
            // Hands over a new list of only the checked courses, in their original order.
            StartUpload?.Invoke(_microCourseViewModelList.Where(item => item.IsChecked).ToList());
        }

        private void BtnCancel_OnClick(object sender, RoutedEventArgs e)
        {
            CancelUpload?.Invoke();
        }

        private void BtnSelectAll_OnClick(object sender, RoutedEventArgs e)
        {
            // Gives every course the toggle's state, then rechecks the upload button, because this
            // path does not raise CheckChanged.
            _microCourseViewModelList.ForEach(item => item.IsChecked = BtnSelectAll.IsChecked);
            BtnUpload.IsEnabled = _microCourseViewModelList.Any(x => x.IsChecked);
        }
    }
}
