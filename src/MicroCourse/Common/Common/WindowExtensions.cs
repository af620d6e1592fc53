/*
 * Lets the user move a window by pressing the left mouse button anywhere on it. Each call adds
 * another handler, so it is meant to be called once per window.
 */
using System.Windows;
using System.Windows.Input;

namespace MicroCourse.Common
{
    public static class WindowExtensions
    {
        /// <summary>
        /// 按住鼠标左键拖动窗体
        /// </summary>
        public static void RegisterDragMove(this Window window)
        {
            window.MouseLeftButtonDown += (sender, e) =>
            {
                // DragMove throws unless the left button is down, so the check keeps the handler
                // from failing.
                if (e.ButtonState == MouseButtonState.Pressed)
                {
                    window.DragMove();
                }
            };
        }
    }
}
