/*
 * Builds a progress page with one UploadingItem row per given course, and passes the auto-close
 * toggle's state to SetAutoShutdown on the upload service of the micro-course plugin.
 */
#nullable disable
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PC.Framework.Core;
using PC.Plugins.Utils;

namespace MicroCourse.Common
{
    /// <summary>
    /// ProcessPage.xaml 的交互逻辑
    /// </summary>
    public partial class ProcessPage : Page
    {
        public ProcessPage(List<MicroCourseViewModel> microCourseViewModels)
        {
            InitializeComponent();

            // A null list leaves the page with no rows.
            if (microCourseViewModels != null)
            {
                foreach (var item in microCourseViewModels)
                {
                    var uploadingElem = new UploadingItem(item);

                    DataContainer.Children.Add(uploadingElem);
                }
            }
        }

        private void BtnAutoClose_OnClick(object sender, RoutedEventArgs e)
        {
            // If no plugin matches the ID, or it is not a MicroCoursePlug, or its upload service
            // is null, the click does nothing.
            var plugin = FrameworkGlobal.Instance.Plugs.FirstOrDefault(x => x.PlugInfo.ID == PluginsDefine.Plug_PC_MicroCourse.Key);
            (plugin as MicroCoursePlug)?.MicroCourseUpload?.SetAutoShutdown(BtnAutoClose.IsChecked);
        }
    }
}
