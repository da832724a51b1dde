/*
 * Runs the main window of the edge-clustering viewer: it hosts a GraphDrawer on the graph canvas,
 * loads, generates and saves graphs, and reads and writes settings through XMLData. Settings live
 * in static objects (Graph.Settings, GraphDrawer.Settings and MergedSegment.threshold).
 * InitSettings and UpdateGUI copy them into the controls, ComputeButton_Click copies the slider
 * values back, and the colour and checkbox handlers each write a single drawing setting. Each
 * change that affects the picture ends with InvalidateVisual so the drawer repaints. Zoom goes
 * through one ScaleTransform on the drawer, which the slider and the mouse wheel scale and the
 * mouse position centres.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Core = System.Windows.Controls;
using DropDownCustomColorPicker;
using Microsoft.Win32;

namespace EdgeClustering
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        #region Fields

        /// <summary>
        /// Last cursor position relative to the canvas, updated on mouse down and on every mouse
        /// move.
        /// </summary>
        private Point mousePoint;
	    /// <summary>
	    /// Single zoom transform shared by the zoom slider, the mouse wheel handler and the
	    /// mouse-move handler that moves its centre.
	    /// </summary>
	    private ScaleTransform transform;
	    /// <summary>
	    /// Current graph, null until one is loaded or generated, which is why the save and compute
	    /// handlers return early on null.
	    /// </summary>
	    private Graph _graph;
        private GraphDrawer gdrawer;
        /// <summary>
        /// Gives code in the same assembly read-only access to the drawer hosted on the canvas.
        /// </summary>
        internal GraphDrawer graphDrawer { get { return gdrawer; } }

        public void LoadGraph(string filename)
        {
            // If the Graph constructor throws, the exception reaches the caller before any
            // assignment, so the drawer keeps its previous graph.
            _graph = new Graph(filename);
            gdrawer.Graph = _graph;
            this.gdrawer.InvalidateVisual();
        }

        public void LoadRandomGraph()
        {
            // Builds a generated graph from the fixed arguments 50 and 20 and hands it to the
            // drawer the same way a loaded file is handed over.
            _graph = new Graph(50, 20);
            gdrawer.Graph = _graph;
            this.gdrawer.InvalidateVisual();
        }
	    #endregion

	    #region Constructors
        /// <summary>
        /// Default Constructor of the <see cref="MainWindow"/> class.
        /// </summary>
	    public MainWindow()
	    {
		    // Must run first so that GraphCanvas and the other XAML controls exist before the
		    // lines below use them.
		    InitializeComponent();

            // initialize GraphDrawer with default settings
            this.gdrawer = new GraphDrawer((int)GraphCanvas.Width);
            // Adding the drawer as a canvas child makes it render inside the canvas, where the
            // zoom transform set next applies to it.
            this.GraphCanvas.Children.Add(gdrawer);

            this.transform = new ScaleTransform();
		    this.gdrawer.RenderTransform = this.transform;
            // Zoom starts centred on the middle of the canvas, and Window_MouseMove later moves
            // the centre to the cursor.
            this.transform.CenterX = this.GraphCanvas.Width / 2;
		    this.transform.CenterY = this.GraphCanvas.Height / 2;

            // try to load settings from config file
            try
            {
                // If ReadSettings throws, UpdateGUI and the redraw are skipped and one of the
                // catch blocks below reports the error.
                XMLData.ReadSettings("Config.xml");
                this.UpdateGUI();

                // redraw graph
                this.gdrawer.InvalidateVisual();
            }
            catch (System.IO.FileNotFoundException)
            {
                // A missing file is handled apart from other errors and shown as a warning that
                // asks the user to save settings.
                MessageBox.Show("No \"Config.xml\" found. Save settings for next start.", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            catch (Exception)
            {
                // In both failure cases construction continues, and InitSettings below fills the
                // controls from whatever static settings are in place.
                MessageBox.Show("Unable to load settings from the configuration file.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // initialize settings
            this.InitSettings();
	    }

  	    #endregion

	    #region Methods
	    #region EventHandling
	    private void GraphCanvas_Initialized(object sender, EventArgs e)
	    {

	    }

	    private void GraphCanvas_MouseDown(object sender, MouseButtonEventArgs e)
	    {
            // The position is taken relative to GraphCanvas, not to the zoomed drawer, so it is in
            // unscaled canvas units.
            mousePoint = e.GetPosition(GraphCanvas);

	    }

	    private void GraphCanvas_MouseUp(object sender, MouseButtonEventArgs e)
	    {

	    }

	    private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
	    {
		    // The slider value becomes the scale factor on both axes, so 2.5 draws the graph at
		    // 2.5 times its size in each direction.
		    this.transform.ScaleX = e.NewValue;
		    this.transform.ScaleY = e.NewValue;
	    }

	    private void Window_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
	    {
            // Every wheel event changes the zoom by exactly one step whatever the delta size: a
            // delta of 120 gives +1 and -240 gives -1, and a zero delta also counts as -1.
            int change = Math.Sign(e.Delta) > 0 ? 1 : -1;
		    this.transform.ScaleX += change;
		    this.transform.ScaleY += change;
            // The scale is clamped below at 1, so the wheel cannot zoom out past the original
            // size; from 1.5, one step down gives 0.5, which is raised back to 1.
            if (this.transform.ScaleX<1)
            {
                this.transform.ScaleX=1;
            }
            if (this.transform.ScaleY<1)
            {
                this.transform.ScaleY=1;
            }
	    }

	    private void Window_MouseMove(object sender, MouseEventArgs e)
	    {
            var p = e.GetPosition(this.GraphCanvas);
            // The centre follows the cursor only while X is at most the canvas width, negative X
            // included; Y is not checked, so the centre still moves vertically when the cursor is
            // below the canvas and X is in range.
            if (p.X<=GraphCanvas.Width)
            {
                this.transform.CenterX = p.X;
                this.transform.CenterY = p.Y;  
            }
            
            // Recorded on every move, whether or not the zoom centre was updated above.
            this.mousePoint = e.GetPosition(GraphCanvas);
	    }



	    private void GraphImport_Click(object sender, RoutedEventArgs e)
	    {
            // create dialog
            OpenFileDialog dlg = new OpenFileDialog();
            // The filter limits the dialog to .xml files, and DefaultExt adds .xml when the user
            // types a name without an extension.
            dlg.FileName = "Graph";
            dlg.DefaultExt = ".xml";
            dlg.Filter = "XML Graph (.xml)|*.xml";

            // show dialog
            bool? result = dlg.ShowDialog();

            // check result
            if (result == true)
            {
                // get file name
                string filename = dlg.FileName;
                // If the dialog is cancelled or the file cannot be read, the current graph is
                // kept, and the lines below simply redraw it.
                try
                {
                    _graph = new Graph(filename);
                }
                catch (Exception)
                {
                    MessageBox.Show("Unable to load a graph from the file.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            // set graph to drawer and redraw
            gdrawer.Graph = _graph;
            // Runs even when the dialog was cancelled, so the unchanged graph is assigned again;
            // it may be null if nothing has been loaded yet.
            gdrawer.InvalidateVisual();
        }

	    private void LoadConfig_Click(object sender, RoutedEventArgs e)
	    {
            // create dialog
            var dlg = new OpenFileDialog();
            dlg.FileName = "Config";
            dlg.DefaultExt = ".xml";
            dlg.Filter = "XML Graph (.xml)|*.xml";

            // show dialog
            var result = dlg.ShowDialog();

            // check results
            if (result == true)
            {
                try
                {
                    XMLData.ReadSettings(dlg.FileName);
                }
                catch (Exception)
                {
                    MessageBox.Show("Unable to load settings from the configuration file.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            // Runs whether or not a file was chosen or read, so the controls always show the
            // static settings as they now stand.
            this.UpdateGUI();

            // redraw graph
            this.gdrawer.InvalidateVisual();
	    }

	    private void SaveConfig_Click(object sender, RoutedEventArgs e)
	    {
            // create dialog
            var dlg = new SaveFileDialog();
            dlg.FileName = "Config";
            dlg.DefaultExt = ".xml";
            dlg.Filter = "XML Graph (.xml)|*.xml";

            // show dialog
            var result = dlg.ShowDialog();

            // check results
            if (result == true)
            {
                // recompute data
                this.ComputeButton_Click(null, null);

                // try to write the config file
                try
                {
                    // ComputeButton_Click has just copied the slider values into the static
                    // settings, so the file holds what the sliders show, and any current graph has
                    // been recomputed with those values.
                    XMLData.WriteSettings(dlg.FileName);
                }
                catch (Exception)
                {
                    MessageBox.Show("Unable to write settings to file.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
	    }

	    private void DebugRandomGraph_Click(object sender, RoutedEventArgs e)
	    {
            LoadRandomGraph();
	    }

	    private void SaveGraph_Click(object sender, RoutedEventArgs e)
	    {
            // Before a graph is loaded or generated there is nothing to save, and the dialog is
            // not shown.
            if (_graph == null)
            {
                return;
            }

            // create dialog
            var dlg = new SaveFileDialog();
            dlg.FileName = "Graph";
            dlg.DefaultExt = ".xml";
            dlg.Filter = "XML Graph (.xml)|*.xml";

            // show dialog
            var result = dlg.ShowDialog();

            // check result
            if (result == true)
            {
                // get file name
                var filename = dlg.FileName;
                // This write is not inside a try block, so an exception from WriteXMLGraph leaves
                // the handler instead of showing a message box.
                _graph.WriteXMLGraph(filename);
            }
	    }

	    private void ControlMenu_Click(object sender, RoutedEventArgs e)
	    {
            // Each click opens a new, non-modal ControlMenu bound to this window, and its alpha
            // callback makes the drawer repaint.
            var controlMenu = new ControlMenu(this);
            controlMenu.OnColorAlphaChanged = this.gdrawer.InvalidateVisual;
            controlMenu.Show();
	    }

	    private void Compute_Click(object sender, RoutedEventArgs e)
	    {
		    // Recomputes with the static settings as they stand and does not read the sliders,
		    // unlike ComputeButton_Click.
		    if (_graph == null)
		    {
			    return;
		    }

		    // compute data
		    this._graph.Compute();

            // redraw graph
		    this.gdrawer.InvalidateVisual();
	    }

	    private void ComputeButton_Click(object sender, RoutedEventArgs e)
	    {
            // get settings
            Graph.Settings.GridSize = (int)Math.Round(this.GridSizeSlider.Value);
            Graph.Settings.KdeRadius = this.KDEAngleSlider.Value;
            Graph.Settings.KdeThreshold = this.KDEThresholdSlider.Value;
            MergedSegment.threshold = this.MergeAngleSlider.Value;

            // The slider values are copied before this null check, so they take effect even with
            // no graph, and SaveConfig_Click calls this handler with null arguments for that
            // reason; the grid size is rounded first, so 12.6 becomes 13.
            if (_graph == null)
            {
                return;
            }

            // compute data
            this._graph.Compute();

            // redraw graph
            this.gdrawer.InvalidateVisual();
	    }

	    private void OriginalGraphColor_SelectedColorChanged(Color obj)
	    {
            // Each colour handler writes one static drawing colour and asks the drawer to repaint.
            GraphDrawer.Settings.GraphColor = obj;
            this.gdrawer.InvalidateVisual();
	    }

	    private void Segments_ColorChanged(Color obj)
	    {
            GraphDrawer.Settings.SegmentsColor = obj;
            this.gdrawer.InvalidateVisual();
	    }

	    private void MergedSegments_ColorChanged(Color obj)
	    {
            GraphDrawer.Settings.MergedSegmentsColor = obj;
            this.gdrawer.InvalidateVisual();
	    }

	    private void KDEPeaks_ColorChanged(Color obj)
	    {
            GraphDrawer.Settings.KDEPeakColor = obj;
            this.gdrawer.InvalidateVisual();
	    }

	    private void SegmentsNormal_ColorChanged(Color obj)
	    {
            // The segment normals picker sets ControlMeshEdgesColor, the same group that
            // SegmentNormalsVisibleCheckbox switches through controlMeshEdgesVisible.
            GraphDrawer.Settings.ControlMeshEdgesColor = obj;
            this.gdrawer.InvalidateVisual();
	    }

	    private void ControlPoints_SelectedColorChanged(Color obj)
	    {
            GraphDrawer.Settings.ControlPointsColor = obj;
            this.gdrawer.InvalidateVisual();
	    }

	    private void ControlMeshColor_SelectedColorChanged(Color obj)
	    {
	        GraphDrawer.Settings.ControlMeshColor = obj;
            this.gdrawer.InvalidateVisual();
	    }

	    private void EnhancedGraphColor_SelectedColorChanged(Color obj)
	    {
            GraphDrawer.Settings.EnhancedGraphColor = obj;
            this.gdrawer.InvalidateVisual();
	    }

        /// <summary>
        /// Initializes the settings in the GUI
        /// </summary>
        public void InitSettings()
        {
            // The labels are written here directly as well as in the ValueChanged handlers,
            // because setting a slider to its current value raises no event and would leave its
            // label unset.
            GridSizeSlider.Value = Graph.Settings.GridSize;
            GraphVisibleCheckbox.IsChecked = GraphDrawer.Settings.graphEdgesVisible;
            OriginalGraphColor.SelectedColor = GraphDrawer.Settings.GraphColor;
            KDEAngleSlider.Value = Graph.Settings.KdeRadius;
            KDEAngleTextBlock.Text = Graph.Settings.KdeRadius + "°";
            GridSizeTextBlock.Text = Graph.Settings.GridSize + "";
            KDEThresholdSlider.Value = Graph.Settings.KdeThreshold;
            // The threshold is shown as a percentage with two decimals, so 0.0525 appears as
            // 5.25%.
            KDEThresholdTextblock.Text = string.Format("{0:0.00}", (KDEThresholdSlider.Value*100)) + "%";
            MergeAngleSlider.Value = MergedSegment.threshold;
            // The {0:0} format rounds to whole degrees, so 12.6 appears as 13°.
            MergeAngleTextbox.Text = string.Format("{0:0}", (MergeAngleSlider.Value)) + "°";
            SegmentNormalsVisibleCheckbox.IsChecked = GraphDrawer.Settings.controlMeshEdgesVisible;
            KDEPeaksVisibleCheckbox.IsChecked = GraphDrawer.Settings.kernelPeaksVisible;
            MergedSegmentsVisibleCheckbox.IsChecked = GraphDrawer.Settings.mergedSegmentsVisible;
            SegmentsVisibleCheckbox.IsChecked = GraphDrawer.Settings.segmentsVisible;
            ControlPointsVisibleCheckbox.IsChecked = GraphDrawer.Settings.controlPointsVisible;
            ControlMeshVisibleCheckbox.IsChecked = GraphDrawer.Settings.controlMeshVisible;
            EnhancedGraphVisibleCheckbox.IsChecked = GraphDrawer.Settings.enhancedGraphVisible;

            SettingsCanvas.InvalidateVisual();
        }

	    private void GraphVisibleCheckbox_Click(object sender, RoutedEventArgs e)
	    {
	        // IsChecked is a nullable bool, and comparing it with true maps both unchecked and
	        // indeterminate to false.
	        GraphDrawer.Settings.graphEdgesVisible = GraphVisibleCheckbox.IsChecked == true;
            gdrawer.InvalidateVisual();
	    }

	    private void SegmentsVisibleCheckbox_Click(object sender, RoutedEventArgs e)
	    {
            GraphDrawer.Settings.segmentsVisible = SegmentsVisibleCheckbox.IsChecked == true;
            gdrawer.InvalidateVisual();
	    }

	    private void MergedSegmentsVisibleCheckbox_Click(object sender, RoutedEventArgs e)
	    {
            GraphDrawer.Settings.mergedSegmentsVisible = MergedSegmentsVisibleCheckbox.IsChecked == true;
            gdrawer.InvalidateVisual();
	    }

	    private void KDEPeaksVisibleCheckbox_Click(object sender, RoutedEventArgs e)
	    {
            GraphDrawer.Settings.kernelPeaksVisible = KDEPeaksVisibleCheckbox.IsChecked == true;
            gdrawer.InvalidateVisual();
	    }

	    private void SegmentNormalsVisibleCheckbox_Click(object sender, RoutedEventArgs e)
	    {
            GraphDrawer.Settings.controlMeshEdgesVisible = SegmentNormalsVisibleCheckbox.IsChecked == true;
            gdrawer.InvalidateVisual();
	    }

	    private void ControlPointsVisibleCheckbox_Click(object sender, RoutedEventArgs e)
	    {
            GraphDrawer.Settings.controlPointsVisible = ControlPointsVisibleCheckbox.IsChecked == true;
            gdrawer.InvalidateVisual();
	    }

	    private void ControlMeshVisibleCheckbox_Click(object sender, RoutedEventArgs e)
	    {
            GraphDrawer.Settings.controlMeshVisible = ControlMeshVisibleCheckbox.IsChecked == true;
            gdrawer.InvalidateVisual();
	    }

	    private void EnhancedGraphVisibleCheckbox_Click(object sender, RoutedEventArgs e)
	    {
            GraphDrawer.Settings.enhancedGraphVisible = EnhancedGraphVisibleCheckbox.IsChecked == true;
            gdrawer.InvalidateVisual();
	    }

	    private void GridSizeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
	    {
            // The null check is needed because ValueChanged can fire while the XAML is still
            // loading, before the text block field has been assigned.
            if (GridSizeTextBlock != null)
            {
                // Shows the grid size rounded to a whole number, so 12.6 appears as 13.
                GridSizeTextBlock.Text = String.Format("{0:0}", GridSizeSlider.Value);
            }
	    }

	    private void KDEAngleSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
	    {
            if (KDEAngleTextBlock != null)
            {
                KDEAngleTextBlock.Text = String.Format("{0:0}", KDEAngleSlider.Value) + "°";
            }
	    }

	    private void KDEThresholdSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
	    {
            if (KDEThresholdTextblock != null)
            {
                // The slider holds a fraction, shown as a percentage, so 0.1 appears as 10.00%.
                KDEThresholdTextblock.Text = String.Format("{0:0.00}", (KDEThresholdSlider.Value*100)) + "%";
            }
	    }

	    private void MergeAngleSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
	    {
            if (MergeAngleTextbox != null)
            {
                MergeAngleTextbox.Text = String.Format("{0:0}", MergeAngleSlider.Value) + "°";
            }
	    }

	    private void UpdateGUI()
	    {
            // Unlike InitSettings, this does not touch the colour pickers or write the labels
            // itself.
            this.GraphVisibleCheckbox.IsChecked = GraphDrawer.Settings.graphEdgesVisible;
            this.SegmentsVisibleCheckbox.IsChecked = GraphDrawer.Settings.segmentsVisible;
            this.SegmentNormalsVisibleCheckbox.IsChecked = GraphDrawer.Settings.controlMeshEdgesVisible;
            this.EnhancedGraphVisibleCheckbox.IsChecked = GraphDrawer.Settings.enhancedGraphVisible;
            this.MergedSegmentsVisibleCheckbox.IsChecked = GraphDrawer.Settings.mergedSegmentsVisible;
            this.KDEPeaksVisibleCheckbox.IsChecked = GraphDrawer.Settings.kernelPeaksVisible;
            this.ControlPointsVisibleCheckbox.IsChecked = GraphDrawer.Settings.controlPointsVisible;
            this.ControlMeshVisibleCheckbox.IsChecked = GraphDrawer.Settings.controlMeshVisible;

            // Setting a slider value raises ValueChanged only when the value differs, and that
            // handler then refreshes the label.
            this.GridSizeSlider.Value = Graph.Settings.GridSize;
            this.KDEAngleSlider.Value = Graph.Settings.KdeRadius;
            this.KDEThresholdSlider.Value = Graph.Settings.KdeThreshold;
            this.MergeAngleSlider.Value = MergedSegment.threshold;
	    }
	    #endregion
	    #endregion
    }
}
