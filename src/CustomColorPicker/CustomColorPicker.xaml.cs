using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ColorPicker = CustomColorPicker.ColorPicker;

namespace DropDownCustomColorPicker
{
	/// <summary>
	/// A button showing the selected colour; it drops down a ColorPicker to change it.
	/// </summary>
	public partial class CustomColorPicker : UserControl
	{
		public static readonly DependencyProperty SelectedColorProperty =
			DependencyProperty.Register(
				"SelectedColor",
				typeof(Color),
				typeof(CustomColorPicker),
				new FrameworkPropertyMetadata(
					Colors.Black,
					new PropertyChangedCallback(
						OnSelectedColorPropertyChanged
					)
				)
			);

		public event Action<Color> SelectedColorChanged;

		public Color SelectedColor
		{
			get { return (Color)GetValue(SelectedColorProperty); }
			set { SetValue(SelectedColorProperty, value); }
		}

		public CustomColorPicker()
		{
			InitializeComponent();
			// Inside this namespace CustomColorPicker names this class, so the picker has no
			// generated field and is reached through the popup. Its colour follows SelectedColor
			// both ways, so a colour typed into it lands here.
			((ColorPicker)popup.Child).SetBinding(ColorPicker.PickerColorProperty,
				new Binding("SelectedColor") { Source = this, Mode = BindingMode.TwoWay });
		}

		private static void OnSelectedColorPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			CustomColorPicker customColorPicker = (CustomColorPicker)d;
			customColorPicker.swatch.Background = new SolidColorBrush((Color)e.NewValue);
			if (customColorPicker.SelectedColorChanged != null)
				customColorPicker.SelectedColorChanged((Color)e.NewValue);
		}
	}
}
