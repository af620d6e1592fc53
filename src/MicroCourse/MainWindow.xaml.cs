/*
 * Hosts the upload window, which shows either a page for choosing videos or a page tracking
 * uploads, depending on which list the owner filled before the window loaded. Chosen items are
 * renumbered, followed by any cached items, shown on the progress page and passed out through
 * StartUpload. RemoveUploadingItem lets the owner drop a row by video path from another thread.
 * Closing by button or taskbar raises CloseProcessWindow and clears the selection, asking first
 * while still on the selection page.
 */
using MicroCourse.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


namespace MicroCourse
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Must be set before the window loads; a non-empty list wins over ProcessModelList in
        /// MainWindow_Loaded.
        /// </summary>
        public List<MicroCourseViewModel> SelectModelList { get; set; }
        public List<MicroCourseViewModel> ProcessModelList { get; set; }
        /// <summary>
        /// Appended after the newly chosen items when upload starts, so these items get no fresh
        /// Index.
        /// </summary>
        public List<MicroCourseViewModel> CachedProcessModelList { get; set; }
        public event Action<List<MicroCourseViewModel>> StartUpload;
        public event Action CloseProcessWindow;

        /// <summary>
        /// Stays true until a close starts from code (the close button or NormalClose); while true,
        /// OnClosing treats the close as coming from the taskbar and does its own confirmation and
        /// cleanup.
        /// </summary>
        private bool _taskbarClose=true;

        public MainWindow()
        {
            InitializeComponent();

            this.Loaded += MainWindow_Loaded;
            this.RegisterDragMove();
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // If neither list has items, the frame is left empty.
            if (SelectModelList != null && SelectModelList.Count > 0)
            {
                var selectPage = new SelectPage(SelectModelList);
                selectPage.StartUpload += SelectPage_StartUpload;
                selectPage.CancelUpload += SelectPage_CancelUpload;
                Frame.Content = selectPage;
            }
            else if (ProcessModelList != null && ProcessModelList.Count > 0)
            {
                var processPage = new ProcessPage(ProcessModelList);
                Frame.Content = processPage;
            }
        }

        private void SelectPage_CancelUpload()
        {
            BtnClose_Click(null, null);
        }

        private void SelectPage_StartUpload(List<MicroCourseViewModel> selectedModelList)
        {
            if (selectedModelList!=null && selectedModelList.Count > 0)
            {
                if (ProcessModelList==null)
                {
                    ProcessModelList = new List<MicroCourseViewModel>();
                }
                // Numbering continues after existing items: with 2 already in progress and 3
                // chosen, the new ones get 2, 3 and 4.
                var index = ProcessModelList.Count;

                foreach (var item in selectedModelList)
                {
                    item.Index = index;
                    index++;
                }

                ProcessModelList.AddRange(selectedModelList);

                if (CachedProcessModelList != null && CachedProcessModelList.Count>0)
                {
                    ProcessModelList.AddRange(CachedProcessModelList);
                }
                

                var processPage = new ProcessPage(ProcessModelList);

                // The page is swapped before StartUpload is raised, so listeners run with the
                // progress page already shown.
                Dispatcher?.Invoke(() =>
                {
                    Frame.Content = processPage;
                });
                StartUpload?.Invoke(ProcessModelList);
            }
        }

        public void RemoveUploadingItem(string videoPath)
        {
            Dispatcher.Invoke(() =>
            {
                if (Frame.Content is ProcessPage processPage)
                {
                    // Only the first row with a matching video path is removed; the break also
                    // stops iterating the children after the collection has changed.
                    foreach (var child in processPage.DataContainer.Children)
                    {
                        if (child is UploadingItem item)
                        {
                            if (item.MicroCourseViewModel.VideoPath.Equals(videoPath))
                            {
                                processPage.DataContainer.Children.Remove(item);
                                break;
                            }
                        }
                    }
                }
            });
        }

        //点击关闭按钮
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            if (Frame.Content is SelectPage)
            {
                if (MessageBox.Show(this, "此时退出，将无法把视频上传至云端，是否确定？", "退出", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) == MessageBoxResult.OK)
                {
                    // Cleared before Close so OnClosing skips its own prompt and cleanup, which
                    // would otherwise run a second time.
                    _taskbarClose = false;
                    Close();
                    CloseProcessWindow?.Invoke();
                    SelectModelList?.Clear();
                }
            }
            else
            {
                _taskbarClose = false;
                Close();
                CloseProcessWindow?.Invoke();
                SelectModelList?.Clear();
            }
        }

        //点击任务栏关闭按钮
        protected override void OnClosing(CancelEventArgs e)
        {
            if (_taskbarClose)
            {
                if (Frame.Content is SelectPage)
                {
                    // Cancel is the default button; choosing it sets e.Cancel, keeping the window
                    // open with the selection intact.
                    if (MessageBox.Show(this, "此时退出，将无法把视频上传至云端，是否确定？", "退出", 
                        MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) == MessageBoxResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        CloseProcessWindow?.Invoke();
                        SelectModelList?.Clear();
                    }
                }
                else
                {
                    CloseProcessWindow?.Invoke();
                    SelectModelList?.Clear();
                }
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Closes without raising CloseProcessWindow or clearing SelectModelList, because OnClosing
        /// skips that work once _taskbarClose is false.
        /// </summary>
        public void NormalClose()
        {
            _taskbarClose = false;
            Close();
        }

        private void BtnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
    }
}
