/*
 * A settings window that mirrors the static GraphDrawer.Settings into eight visibility checkboxes
 * and eight ColorPicker controls, and writes the user's changes back. Each Checked or Unchecked
 * handler sets one visibility flag and asks mainWindow.graphDrawer to repaint. graphicColorChanged
 * rebuilds all eight layer colours from each picker's RGB and its own ColorOpacity, stores them in
 * Settings, and then raises OnColorAlphaChanged. Because Settings is static, the values written
 * here are the ones GraphDrawer.OnRender reads on its next pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EdgeClustering;
using CustomColorPicker;
/// <summary>
/// Interaction logic for ControlMenu.xaml
/// </summary>
public partial class ControlMenu : Window
{
	// Because I'm not carrying around 3 references
	MainWindow mainWindow;
	/// <summary>
	/// Raised at the end of graphicColorChanged, after all eight Settings colours are written; a
	/// null value means no listener, and the call is skipped.
	/// </summary>
	public Action OnColorAlphaChanged;
	/// <summary>
	/// The window only writes static GraphDrawer.Settings; mainWindow is kept just to ask its
	/// graphDrawer to repaint. With a null mainWindow the checkbox handlers do nothing at all.
	/// </summary>
	public ControlMenu(MainWindow mainWindow)
	{
		this.mainWindow = mainWindow;

		InitializeComponent();
		// Must come after InitializeComponent, because the pickers are named elements that exist
		// only afterwards.
		InitializeColorPickers();

		// The checkboxes start as the layers are drawn.
		enhancedGraphCheckBox.IsChecked = GraphDrawer.Settings.enhancedGraphVisible;
		graphEdgesCheckBox.IsChecked = GraphDrawer.Settings.graphEdgesVisible;
		segmentsCheckBox.IsChecked = GraphDrawer.Settings.segmentsVisible;
		controlMeshEdges.IsChecked = GraphDrawer.Settings.controlMeshEdgesVisible;
		controlPointsCheckbox.IsChecked = GraphDrawer.Settings.controlPointsVisible;
		controlMeshCheckbox.IsChecked = GraphDrawer.Settings.controlMeshVisible;
		kdePeakCheckbox.IsChecked = GraphDrawer.Settings.kernelPeaksVisible;
		mergedSegmentCheckbox.IsChecked = GraphDrawer.Settings.mergedSegmentsVisible;
    }

	private void InitializeColorPickers()
	{

		enhancedGraphColorPicker.pickerColor = GraphDrawer.Settings.EnhancedGraphColor;
		// Transparent passes through ColorPicker's InitialColor callback into the preview's
		// original swatch, so each picker's original swatch starts transparent.
		enhancedGraphColorPicker.initialColor = Colors.Transparent;

		graphColorPicker.pickerColor = GraphDrawer.Settings.GraphColor;
		graphColorPicker.initialColor = Colors.Transparent;

		segmentsColorPicker.pickerColor = GraphDrawer.Settings.SegmentsColor;
		segmentsColorPicker.initialColor = Colors.Transparent;

		mergedSegmentsColorPicker.pickerColor = GraphDrawer.Settings.MergedSegmentsColor;
		mergedSegmentsColorPicker.initialColor = Colors.Transparent;

		kernelPeakColorPicker.pickerColor = GraphDrawer.Settings.KDEPeakColor;
		kernelPeakColorPicker.initialColor = Colors.Transparent;

		meshEdgesColorPicker.pickerColor = GraphDrawer.Settings.ControlMeshEdgesColor;
		meshEdgesColorPicker.initialColor = Colors.Transparent;

		controlPointsColorPicker.pickerColor = GraphDrawer.Settings.ControlPointsColor;
		controlPointsColorPicker.initialColor = Colors.Transparent;

		controlMeshColorPicker.pickerColor = GraphDrawer.Settings.ControlMeshColor;
		controlMeshColorPicker.initialColor = Colors.Transparent;
	}

	/// <summary>
	/// On color changed
	/// </summary>
	private void graphicColorChanged(Object sender, EventArgs e)
	{

		// ColorOpacity is a 0..1 fraction scaled to a byte: 0.5 gives alpha 127 after truncation.
		// Only alpha changes; RGB is kept from the picker.
		enhancedGraphColorPicker.pickerColor = Color.FromArgb((byte)(enhancedGraphColorPicker.ColorOpacity * 255d),
			enhancedGraphColorPicker.pickerColor.R,
			enhancedGraphColorPicker.pickerColor.G,
			enhancedGraphColorPicker.pickerColor.B);

		// Writing pickerColor first also updates that picker's preview swatch through its
		// PickerColor callback, and Settings then gets the same value. If ColorOpacity has not
		// changed, a repeat call gives the same colours.
		GraphDrawer.Settings.EnhancedGraphColor = enhancedGraphColorPicker.pickerColor;

		// Each ColorPicker keeps its own ColorOpacity, so every layer keeps its own alpha here.
		graphColorPicker.pickerColor = Color.FromArgb((byte)(graphColorPicker.ColorOpacity * 255d),
			graphColorPicker.pickerColor.R,
			graphColorPicker.pickerColor.G,
			graphColorPicker.pickerColor.B);

		GraphDrawer.Settings.GraphColor = graphColorPicker.pickerColor;

		segmentsColorPicker.pickerColor = Color.FromArgb((byte)(segmentsColorPicker.ColorOpacity * 255d),
			segmentsColorPicker.pickerColor.R,
			segmentsColorPicker.pickerColor.G,
			segmentsColorPicker.pickerColor.B);

		GraphDrawer.Settings.SegmentsColor = segmentsColorPicker.pickerColor;

		mergedSegmentsColorPicker.pickerColor = Color.FromArgb((byte)(mergedSegmentsColorPicker.ColorOpacity * 255d),
			mergedSegmentsColorPicker.pickerColor.R,
			mergedSegmentsColorPicker.pickerColor.G,
			mergedSegmentsColorPicker.pickerColor.B);

		GraphDrawer.Settings.MergedSegmentsColor = mergedSegmentsColorPicker.pickerColor;

		kernelPeakColorPicker.pickerColor = Color.FromArgb((byte)(kernelPeakColorPicker.ColorOpacity * 255d),
			kernelPeakColorPicker.pickerColor.R,
			kernelPeakColorPicker.pickerColor.G,
			kernelPeakColorPicker.pickerColor.B);

		GraphDrawer.Settings.KDEPeakColor = kernelPeakColorPicker.pickerColor;

		meshEdgesColorPicker.pickerColor = Color.FromArgb((byte)(meshEdgesColorPicker.ColorOpacity * 255d),
			meshEdgesColorPicker.pickerColor.R,
			meshEdgesColorPicker.pickerColor.G,
			meshEdgesColorPicker.pickerColor.B);

		GraphDrawer.Settings.ControlMeshEdgesColor = meshEdgesColorPicker.pickerColor;

		controlPointsColorPicker.pickerColor = Color.FromArgb((byte)(controlPointsColorPicker.ColorOpacity * 255d),
			controlPointsColorPicker.pickerColor.R,
			controlPointsColorPicker.pickerColor.G,
			controlPointsColorPicker.pickerColor.B);

		GraphDrawer.Settings.ControlPointsColor = controlPointsColorPicker.pickerColor;

		controlMeshColorPicker.pickerColor = Color.FromArgb((byte)(controlMeshColorPicker.ColorOpacity * 255d),
			controlMeshColorPicker.pickerColor.R,
			controlMeshColorPicker.pickerColor.G,
			controlMeshColorPicker.pickerColor.B);

		GraphDrawer.Settings.ControlMeshColor = controlMeshColorPicker.pickerColor;


		// Invoked last, so a listener sees the new colour of every layer at once.
		if (OnColorAlphaChanged != null)
			OnColorAlphaChanged();

	}

	/// <summary>
	/// OnRender draws the enhanced graph only once ComputingStage reaches 6, and at that stage it
	/// also draws the graph points.
	/// </summary>
	private void enhancedGraphCheckBoxOnChecked(Object sender, RoutedEventArgs e)
	{
		if (mainWindow != null)
		{
			GraphDrawer.Settings.enhancedGraphVisible = true;
			var refAsCheckbox = sender as CheckBox;
			// Setting IsChecked to the value it already holds changes nothing. InvalidateVisual
			// then makes GraphDrawer.OnRender run again with the new flag.
			refAsCheckbox.IsChecked = true;
			mainWindow.graphDrawer.InvalidateVisual();
		}
	}

	/// <summary>
	/// Graph edges are drawn at any stage, and turning them on also makes OnRender draw the graph
	/// points.
	/// </summary>
	private void graphEdgesCheckBoxOnChecked(Object sender, RoutedEventArgs e)
	{
		if (mainWindow != null)
		{
			GraphDrawer.Settings.graphEdgesVisible = true;
			var refAsCheckbox = sender as CheckBox;
			refAsCheckbox.IsChecked = true;
			mainWindow.graphDrawer.InvalidateVisual();
		}
	}

	/// <summary>
	/// Segment angles are drawn from ComputingStage 1 onwards.
	/// </summary>
	private void segmentsCheckBoxOnChecked(Object sender, RoutedEventArgs e)
	{
		if (mainWindow != null)
		{
			GraphDrawer.Settings.segmentsVisible = true;
			var refAsCheckbox = sender as CheckBox;
			refAsCheckbox.IsChecked = true;
			mainWindow.graphDrawer.InvalidateVisual();
		}
	}

	/// <summary>
	/// Control-mesh edges (the control polygon) are drawn from ComputingStage 4 onwards.
	/// </summary>
	private void controlMeshEdgesOnChecked(Object sender, RoutedEventArgs e)
	{
		if (mainWindow != null)
		{
			GraphDrawer.Settings.controlMeshEdgesVisible = true;
			var refAsCheckbox = sender as CheckBox;
			refAsCheckbox.IsChecked = true;
			mainWindow.graphDrawer.InvalidateVisual();
		}
	}

	/// <summary>
	/// Control points are drawn from ComputingStage 6 onwards.
	/// </summary>
	private void controlPointsCheckboxOnChecked(Object sender, RoutedEventArgs e)
	{
		if (mainWindow != null)
		{
			GraphDrawer.Settings.controlPointsVisible = true;
			var refAsCheckbox = sender as CheckBox;
			refAsCheckbox.IsChecked = true;
			mainWindow.graphDrawer.InvalidateVisual();
		}
	}

	/// <summary>
	/// The control mesh is drawn from ComputingStage 5 onwards.
	/// </summary>
	private void controlMeshCheckboxOnChecked(Object sender, RoutedEventArgs e)
	{
		if (mainWindow != null)
		{
			GraphDrawer.Settings.controlMeshVisible = true;
			var refAsCheckbox = sender as CheckBox;
			refAsCheckbox.IsChecked = true;
			mainWindow.graphDrawer.InvalidateVisual();
		}
	}

	/// <summary>
	/// Kernel-density peaks are drawn from ComputingStage 2 onwards.
	/// </summary>
	private void kdePeakCheckboxOnChecked(Object sender, RoutedEventArgs e)
	{
		if (mainWindow != null)
		{
			GraphDrawer.Settings.kernelPeaksVisible = true;
			var refAsCheckbox = sender as CheckBox;
			refAsCheckbox.IsChecked = true;
			mainWindow.graphDrawer.InvalidateVisual();
		}
	}

	/// <summary>
	/// Merged segments are drawn from ComputingStage 3 onwards.
	/// </summary>
	private void mergedSegmentCheckboxOnChecked(Object sender, RoutedEventArgs e)
	{
		if (mainWindow != null)
		{
			GraphDrawer.Settings.mergedSegmentsVisible = true;
			var refAsCheckbox = sender as CheckBox;
			refAsCheckbox.IsChecked = true;
			mainWindow.graphDrawer.InvalidateVisual();
		}
	}

	/// <summary>
	/// Turning off the enhanced graph also hides the graph points unless graph edges stay on.
	/// </summary>
	private void enhancedGraphCheckBoxOnUnchecked(Object sender, RoutedEventArgs e)
	{
		if (mainWindow != null)
		{
			GraphDrawer.Settings.enhancedGraphVisible = false;
			var refAsCheckbox = sender as CheckBox;
			refAsCheckbox.IsChecked = false;
			mainWindow.graphDrawer.InvalidateVisual();
		}
	}

	/// <summary>
	/// Hiding graph edges also hides the points unless the enhanced graph is on and the stage is 6
	/// or later.
	/// </summary>
	private void graphEdgesCheckBoxOnUnchecked(Object sender, RoutedEventArgs e)
	{
		if (mainWindow != null)
		{
			GraphDrawer.Settings.graphEdgesVisible = false;
			var refAsCheckbox = sender as CheckBox;
			refAsCheckbox.IsChecked = false;
			mainWindow.graphDrawer.InvalidateVisual();
		}
	}

	private void segmentsCheckBoxOnUnchecked(Object sender, RoutedEventArgs e)
	{
		if (mainWindow != null)
		{
			GraphDrawer.Settings.segmentsVisible = false;
			var refAsCheckbox = sender as CheckBox;
			refAsCheckbox.IsChecked = false;
			mainWindow.graphDrawer.InvalidateVisual();
		}
	}

	/// <summary>
	/// The flag is cleared even before the layer's stage is reached, so the layer stays hidden when
	/// it becomes available.
	/// </summary>
	private void controlMeshEdgesOnUnchecked(Object sender, RoutedEventArgs e)
	{
		if (mainWindow != null)
		{
			GraphDrawer.Settings.controlMeshEdgesVisible = false;
			var refAsCheckbox = sender as CheckBox;
			refAsCheckbox.IsChecked = false;
			mainWindow.graphDrawer.InvalidateVisual();
		}
	}

	private void controlPointsCheckboxOnUnchecked(Object sender, RoutedEventArgs e)
	{
		if (mainWindow != null)
		{
			GraphDrawer.Settings.controlPointsVisible = false;
			var refAsCheckbox = sender as CheckBox;
			refAsCheckbox.IsChecked = false;
			mainWindow.graphDrawer.InvalidateVisual();
		}
	}

	private void controlMeshCheckboxOnUnchecked(Object sender, RoutedEventArgs e)
	{
		if (mainWindow != null)
		{
			GraphDrawer.Settings.controlMeshVisible = false;
			var refAsCheckbox = sender as CheckBox;
			refAsCheckbox.IsChecked = false;
			mainWindow.graphDrawer.InvalidateVisual();
		}
	}

	private void kdePeakCheckboxOnUnchecked(Object sender, RoutedEventArgs e)
	{
		if (mainWindow != null)
		{
			GraphDrawer.Settings.kernelPeaksVisible = false;
			var refAsCheckbox = sender as CheckBox;
			refAsCheckbox.IsChecked = false;
			mainWindow.graphDrawer.InvalidateVisual();
		}
	}

	private void mergedSegmentCheckboxOnUnchecked(Object sender, RoutedEventArgs e)
	{
		if (mainWindow != null)
		{
			GraphDrawer.Settings.mergedSegmentsVisible = false;
			var refAsCheckbox = sender as CheckBox;
			refAsCheckbox.IsChecked = false;
			mainWindow.graphDrawer.InvalidateVisual();
		}
	}
}
