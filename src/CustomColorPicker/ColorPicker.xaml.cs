/*
 * A WPF user control that holds a chosen colour (PickerColor) and a committed colour
 * (InitialColor), and mirrors each one into the miniPreview swatch pair through property-changed
 * callbacks. A click on miniPreview copies the opacity slider into ColorOpacity and commits the
 * current colour as the initial one. ResetColors puts both colours back to one fixed value. The
 * mouse handlers draw a blue border on hover. They remove themselves and restore a grey border
 * once the pointer leaves, or is dragged outside while the button is held on miniPreview.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;



namespace CustomColorPicker 
{
	/// <summary>
	/// Interaction logic for ColorPicker.xaml
	/// </summary>
	public partial class ColorPicker : UserControl
	{

		/// <summary>
		/// Set by a mouse-down on miniPreview and cleared on mouse-up. Elem_MouseMove checks bounds
		/// only while it is true.
		/// </summary>
		private bool isMouseDown = false;
		/// <summary>
		/// This picker's own opacity; it starts as the opacity slider does.
		/// </summary>
		double colorOpacity = 1d;
		public double ColorOpacity { get => colorOpacity; set => colorOpacity = value; }

		/// <summary>
		/// Each change is passed to miniPreview.previewColor by OnPickerColorPropertyChanged, so
		/// the preview swatch follows this value.
		/// </summary>
		public static readonly DependencyProperty PickerColorProperty =
			DependencyProperty.Register(
				"PickerColor",
				typeof(Color),
				typeof(ColorPicker),
				new FrameworkPropertyMetadata(
					Colors.Blue,
					new PropertyChangedCallback(
						OnPickerColorPropertyChanged
					)
				)
			);


		/// <summary>
		/// Only code holding this private key can call SetValue for GetColor; outside code can only
		/// read it.
		/// </summary>
		private static readonly DependencyPropertyKey GetColorPropertyKey
			= DependencyProperty.RegisterReadOnly(
				"GetColor",
				typeof(Color),
				typeof(ColorPicker),
				new FrameworkPropertyMetadata(
					Colors.Blue
				)
			);

		public static readonly DependencyProperty GetColorProperty
			= GetColorPropertyKey.DependencyProperty;


		/// <summary>
		/// Each change is passed to miniPreview.originalColor, the swatch that shows the committed
		/// colour.
		/// </summary>
		public static readonly DependencyProperty InitialColorProperty
			= DependencyProperty.Register(
				"InitialColor",
				typeof(Color),
				typeof(ColorPicker),
				new FrameworkPropertyMetadata(
					Colors.Blue,
					new PropertyChangedCallback(
						OnInitialColorPropertyChanged
					)
				)
			);


		public static readonly DependencyProperty RedProperty
			= DependencyProperty.Register(
				"Red",
				typeof(double),
				typeof(ColorPicker));

		public static readonly DependencyProperty GreenProperty
			= DependencyProperty.Register(
				"Green",
				typeof(double),
				typeof(ColorPicker));

		public static readonly DependencyProperty BlueProperty
			= DependencyProperty.Register(
				"Blue",
				typeof(double),
				typeof(ColorPicker));

		private static readonly DependencyPropertyKey IsOpenPropertyKey
			= DependencyProperty.RegisterReadOnly(
				"IsOpen",
				typeof(bool),
				typeof(ColorPicker),
				new FrameworkPropertyMetadata(
					false,
					new PropertyChangedCallback(
						OnIsOpenPropertyChanged
					)
				)
			);

		public static readonly DependencyProperty IsOpenProperty
			= IsOpenPropertyKey.DependencyProperty;


		public Color pickerColor
		{
			get { return (Color)GetValue(PickerColorProperty); }
			set { SetValue(PickerColorProperty, value); }
		}

		public Color GetColor
		{
			get { return (Color)GetValue(GetColorProperty); }
		}

		public Color initialColor
		{
			get { return (Color)GetValue(InitialColorProperty); }
			set { SetValue(InitialColorProperty, value); }
		}



		public bool IsOpen
		{
			get { return (bool)GetValue(IsOpenProperty); }
		}



		private static void OnPickerColorPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			ColorPicker colorPicker
				= (ColorPicker)d;
			colorPicker.miniPreview.previewColor = (Color)e.NewValue;
		}

		private static void OnInitialColorPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			ColorPicker colorPicker
				= (ColorPicker)d;
			colorPicker.miniPreview.originalColor = (Color)e.NewValue;
		}


		private static void OnIsOpenPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			
		}

		public ColorPicker()
		{
			
			
			InitializeComponent();

		}

		/// <summary>
		/// Sets both colours to the same opaque RGB value (FromRgb gives alpha 255) and moves the
		/// opacity slider. colorOpacity itself changes only when miniPreview_Click next copies the
		/// slider.
		/// </summary>
		public void ResetColors(double opacity)
		{

			SetValue(InitialColorProperty, Color.FromRgb(4, 86, 255));
			SetValue(PickerColorProperty, Color.FromRgb(4, 86, 255));

			miniPreview.opacitySlider.Value = opacity;
		}


		private void miniPreview_Click(Object sender, RoutedEventArgs e)
		{

			// Copies the slider into this picker's opacity, which ControlMenu reads as ColorOpacity
			// when it recomputes alpha.
			colorOpacity = miniPreview.opacitySlider.Value;
		
			// Commits the current colour; the InitialColor callback then paints it into
			// miniPreview's original swatch.
			initialColor = pickerColor;
			SetValue(InitialColorProperty, initialColor);

		}

		private void miniPreview_MouseDown(object sender, MouseButtonEventArgs e)
		{
			isMouseDown = true;
		}

		private void miniPreview_MouseUp(object sender, MouseButtonEventArgs e)
		{
			isMouseDown = false;
		}

		private void Elem_MouseEnter(object sender, MouseEventArgs e)
		{
			Control s = sender as Control;
			// Hover look: a 2-pixel blue border, undone by Elem_MouseLeave or Elem_MouseMove.
			s.BorderBrush = new SolidColorBrush(Color.FromRgb(0, 0x7d, 0xd6));
			s.BorderThickness = new Thickness(2);
		}

		private void Elem_MouseMove(object sender, MouseEventArgs e)
		{
			if (isMouseDown)
			{
				Control s = sender as Control;

				// The position is relative to the sender, so a value below 0 or beyond ActualWidth
				// or ActualHeight means the pointer is outside the element while the button is
				// still down.
				if (e.GetPosition(s).X < 0 || e.GetPosition(s).X > s.ActualWidth ||
					e.GetPosition(s).Y < 0 || e.GetPosition(s).Y > s.ActualHeight)
				{
					// With all three handlers removed, this element gets no more hover handling
					// from these methods until they are attached again.
					s.MouseEnter -= Elem_MouseEnter;
					s.MouseMove -= Elem_MouseMove;
					s.MouseLeave -= Elem_MouseLeave;

					s.BorderBrush = new SolidColorBrush(Color.FromRgb(0x85, 0x87, 0x8c));
					s.BorderThickness = new Thickness(1);
				}
			}
		}

		private void Elem_MouseLeave(object sender, MouseEventArgs e)
		{
			Control s = sender as Control;
			// Same teardown as in Elem_MouseMove; the grey 1-pixel border is the resting look.
			s.MouseEnter -= Elem_MouseEnter;
			s.MouseMove -= Elem_MouseMove;
			s.MouseLeave -= Elem_MouseLeave;

			s.BorderBrush = new SolidColorBrush(Color.FromRgb(0x85, 0x87, 0x8c));
			s.BorderThickness = new Thickness(1);
		}

		private void closeButton_Click(object sender, RoutedEventArgs e)
		{
		}
	}
}
