/*
 * Two WPF colour helpers. ColorPreviewToggle shows an original colour and a preview colour as
 * swatch backgrounds. ColorToStringConverter turns a Color into six hex digits and back for
 * bindings. Each colour property change repaints its swatch through a callback. A click on the
 * original swatch adopts the preview colour, and the toggle button unchecks whenever it loses
 * focus or mouse capture.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;




namespace CustomColorPicker
{
	/// <summary>
	/// Interaction logic for ColorPreviewToggle.xaml
	/// </summary>
	public partial class ColorPreviewToggle : UserControl
	{

		public static readonly DependencyProperty OriginalColorProperty
			= DependencyProperty.Register(
				"OriginalColor",
				typeof(Color),
				typeof(ColorPreviewToggle),
				new FrameworkPropertyMetadata(
					Colors.Transparent,
					new PropertyChangedCallback(OnOriginalColorPropertyChanged)
				)
			);

		public static readonly DependencyProperty PreviewColorProperty
			= DependencyProperty.Register(
				"PreviewColor",
				typeof(Color),
				typeof(ColorPreviewToggle),
				new FrameworkPropertyMetadata(
					Colors.Blue,
					new PropertyChangedCallback(
						OnPreviewColorPropertyChanged
					)
				)
			);

		public Color originalColor
		{
			get { return (Color)GetValue(OriginalColorProperty); }
			set { SetValue(OriginalColorProperty, value); }
		}

		public Color previewColor
		{
			get { return (Color)GetValue(PreviewColorProperty); }
			set { SetValue(PreviewColorProperty, value); }
		}

		private static void OnOriginalColorPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			ColorPreviewToggle colorPreviewToggle =
				(ColorPreviewToggle)d;
			// A new brush is made on each change, and the swatch shows the colour including its
			// alpha.
			colorPreviewToggle.originalColorPicker.Background =
				new SolidColorBrush((Color)e.NewValue);
		}

		private static void OnPreviewColorPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			ColorPreviewToggle colorPreviewToggle =
				(ColorPreviewToggle)d;
			colorPreviewToggle.previewColorPicker.Background =
				new SolidColorBrush((Color)e.NewValue);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public ColorPreviewToggle()
		{


			this.InitializeComponent();
			// The handlers are attached after InitializeComponent because the named elements exist
			// only from that point on.
			originalColorPicker.MouseLeftButtonDown += new MouseButtonEventHandler(rect_MouseDown);
			toggleButton.MouseDown += new MouseButtonEventHandler(toggleButton_MouseDown);
			toggleButton.LostMouseCapture += new MouseEventHandler(toggleButton_LostMouseCapture);
			toggleButton.LostFocus += new RoutedEventHandler(toggleButton_LostFocus);
		}

		void rect_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Adopts the preview as the original, which also repaints the original swatch through
			// OnOriginalColorPropertyChanged.
			this.originalColor =
			this.previewColor;

		}

		void toggleButton_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Taking focus on mouse-down is what lets toggleButton_LostFocus uncheck the button
			// later, when focus moves elsewhere.
			this.toggleButton.Focus();
		}

		void toggleButton_LostFocus(object sender, RoutedEventArgs e)
		{
			this.toggleButton.IsChecked = false;
		}

		void toggleButton_LostMouseCapture(object sender, MouseEventArgs e)
		{
			this.toggleButton.IsChecked = false;
		}

	}

	public class ColorToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Alpha is dropped. Opaque red gives "FF0000" with no leading '#', and a value that is
			// not a Color gives the empty string.
			string colorString = "";
			if (value is Color)
			{
				try
				{
					Color color = (Color)value;

					colorString +=
						color.R.ToString("X2") +
						color.G.ToString("X2") +
						color.B.ToString("X2");
				}
				catch { }
			}
			return colorString;
		}



		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{



			if (value is string)
			{
				// Reads the first six characters as RR, GG and BB hex pairs: "0456FF" gives R=4,
				// G=86, B=255, and alpha is always 255. Text shorter than six characters makes
				// Substring throw, and non-hex digits make byte.Parse throw.
				Color color = Color.FromRgb(byte.Parse((value as string).Substring(0, 2), NumberStyles.HexNumber),
				   byte.Parse((value as string).Substring(2, 2), NumberStyles.HexNumber),
				   byte.Parse((value as string).Substring(4, 2), NumberStyles.HexNumber));
				
				return color;

			}

			// Any value that is not a string converts back to null.
			return null;
		}
	}

}
