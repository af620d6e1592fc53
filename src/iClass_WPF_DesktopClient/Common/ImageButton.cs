/*
 * A Button that behaves as a toggle: each click flips IsChecked. A change callback on IsChecked
 * keeps two Visibility properties opposite, so a template can show the CheckedStyle image through
 * CheckedVisibility and the UncheckedStyle image through UnCheckedVisibility.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MicroCourse.Common
{
    [TemplatePart(Name = "PART_ImageButton", Type = typeof(Image))]
    public class ImageButton : Button
    {
        public ImageSource CheckedStyle
        {
            get => (ImageSource)GetValue(CheckedStyleProperty);
            set => SetValue(CheckedStyleProperty, value);
        }

        public static readonly DependencyProperty CheckedStyleProperty =
            DependencyProperty.Register("CheckedStyle", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(default(ImageSource)));

        public ImageSource UncheckedStyle
        {
            get => (ImageSource)GetValue(UncheckedStyleProperty);
            set => SetValue(UncheckedStyleProperty, value);
        }

        public static readonly DependencyProperty UncheckedStyleProperty =
            DependencyProperty.Register("UncheckedStyle", typeof(ImageSource), typeof(ImageButton), new PropertyMetadata(default(ImageSource)));


        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        /// <summary>
        /// The callback fires only when IsChecked actually changes, not for the initial default of
        /// false. Until the first change, the two visibilities keep their own defaults: Collapsed
        /// and Visible.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(ImageButton), new PropertyMetadata(false, (d, e) =>
            {
                var imageButton = (ImageButton)d;
                // Trace: the first click sets true, giving Visible and Hidden. The second click
                // sets false, giving Hidden and Visible, so after one round trip the checked image
                // is Hidden rather than Collapsed.
                imageButton.CheckedVisibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;
                imageButton.UnCheckedVisibility = (bool)e.NewValue ? Visibility.Hidden : Visibility.Visible;
            }));

        public Visibility CheckedVisibility
        {
            get => (Visibility)GetValue(CheckedVisibilityProperty);
            set => SetValue(CheckedVisibilityProperty, value);
        }

        public static readonly DependencyProperty CheckedVisibilityProperty =
            DependencyProperty.Register("CheckedVisibility", typeof(Visibility), typeof(ImageButton), new PropertyMetadata(Visibility.Collapsed));

        public Visibility UnCheckedVisibility
        {
            get => (Visibility)GetValue(UnCheckedVisibilityProperty);
            set => SetValue(UnCheckedVisibilityProperty, value);
        }

        public static readonly DependencyProperty UnCheckedVisibilityProperty =
            DependencyProperty.Register("UnCheckedVisibility", typeof(Visibility), typeof(ImageButton), new PropertyMetadata(Visibility.Visible));

        protected override void OnClick()
        {
            // The value is flipped before base.OnClick, which raises Click and runs any Command,
            // so handlers already see the new state.
            IsChecked = !IsChecked;
            base.OnClick();
        }
    }
}
