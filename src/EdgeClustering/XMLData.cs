/*
 * Saves and loads two kinds of XML file. Edge lists are stored as Edges/Edge elements whose A and
 * B children hold x and y attributes. Application settings are stored under a Settings root with
 * Values, Visibility and Colors groups. Numbers and booleans are written with String.Format and
 * read back with Double.Parse, Int32.Parse and bool.Parse, all under the current culture, so a
 * file round-trips when it is written and read under the same culture. Reading settings writes
 * directly into the static Graph.Settings, GraphDrawer.Settings and MergedSegment.threshold, so
 * the loaded values affect every later computation and drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Windows.Media;
using EdgeClustering;
using System.Windows.Controls;

namespace EdgeClustering
{
    static class XMLData
    {
        public static void WriteLinkedNodes(List<SimpleEdge> edges,String filename)
        {
            // Builds the whole document in memory and writes it only at the end; Save overwrites
            // an existing file.
            XmlDocument xmlDoc = new XmlDocument();

            // Root element; each edge becomes one Edge child in list order, so reading the file
            // back preserves order and duplicates.
            XmlNode edgesElem = xmlDoc.CreateElement("Edges");
            xmlDoc.AppendChild(edgesElem);

            XmlNode point;
            XmlNode edge;
            foreach (SimpleEdge se in edges)
            {
                edge = xmlDoc.CreateElement("Edge");
                edgesElem.AppendChild(edge);

                // A and B keep the edge's direction, which ReadLinkedNodes restores.
                point = xmlDoc.CreateElement("A");
                edge.AppendChild(point);
                // Append returns the attribute just added, so setting InnerText on it fills its
                // value in one statement.
                point.Attributes.Append(xmlDoc.CreateAttribute("x")).InnerText = String.Format("{0}", se.A.X);
                point.Attributes.Append(xmlDoc.CreateAttribute("y")).InnerText = String.Format("{0}", se.A.Y);

                point = xmlDoc.CreateElement("B");
                edge.AppendChild(point);
                point.Attributes.Append(xmlDoc.CreateAttribute("x")).InnerText = String.Format("{0}", se.B.X);
                point.Attributes.Append(xmlDoc.CreateAttribute("y")).InnerText = String.Format("{0}", se.B.Y);
            }

            xmlDoc.Save(filename);
        }

        public static List<SimpleEdge> ReadLinkedNodes(String filename)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver keeps Load from fetching external resources such as a referenced
            // DTD.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(filename);

            XmlElement root = xmlDoc.DocumentElement;

            // GetElementsByTagName matches Edge elements at any depth under the root, not only
            // direct children.
            XmlNodeList edges = root.GetElementsByTagName("Edge");
            List<SimpleEdge> simpleEdges = new List<SimpleEdge>();

            XmlNode nodeA, nodeB;

            foreach (XmlNode edge in edges)
            {
                // The indexer returns the first child element with that name, or null. An Edge
                // missing A or B, or a point missing x or y, therefore fails with
                // NullReferenceException, and an unparsable number throws FormatException.
                nodeA = edge["A"];
                nodeB = edge["B"];
                simpleEdges.Add(
                    new SimpleEdge(
                        new Point(
                            Double.Parse(nodeA.Attributes["x"].InnerText),
                            Double.Parse(nodeA.Attributes["y"].InnerText)),
                        new Point(
                            Double.Parse(nodeB.Attributes["x"].InnerText),
                            Double.Parse(nodeB.Attributes["y"].InnerText))));
            }

            // Endpoints are new Point values; Graph.ReadXMLInit merges shared endpoints afterwards
            // by comparing coordinates.
            return simpleEdges;
        }

        /// <summary>
        /// Writes the current static settings: Values holds the Graph.Settings numbers, Visibility
        /// the GraphDrawer flags and Colors the GraphDrawer colours, each as an element with a
        /// single value attribute.
        /// </summary>
        public static void WriteSettings(String filename)
        {
            XmlDocument xmlDoc = new XmlDocument();

            XmlNode settingsElem = xmlDoc.CreateElement("Settings");
            xmlDoc.AppendChild(settingsElem);

            XmlNode valuesElem = xmlDoc.CreateElement("Values");
            settingsElem.AppendChild(valuesElem);

            XmlAttribute setting;
            // Every setting follows the same four steps: create the element, attach it to its
            // group, add a value attribute, then set that attribute's text.
            XmlNode valueSetting = xmlDoc.CreateElement("Border");
            valuesElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", Graph.Settings.Border);

            valueSetting = xmlDoc.CreateElement("GridSize");
            valuesElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", Graph.Settings.GridSize);

            valueSetting = xmlDoc.CreateElement("KdeHistogramSize");
            valuesElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", Graph.Settings.KdeHistogramSize);

            valueSetting = xmlDoc.CreateElement("KdeRadius");
            valuesElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", Graph.Settings.KdeRadius);

            valueSetting = xmlDoc.CreateElement("KdeThreshold");
            valuesElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", Graph.Settings.KdeThreshold);

            XmlNode visibilityElem = xmlDoc.CreateElement("Visibility");
            settingsElem.AppendChild(visibilityElem);

            valueSetting = xmlDoc.CreateElement("ControlMeshEdges");
            visibilityElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            // Booleans format as True or False, which bool.Parse accepts on reading.
            setting.InnerText = String.Format("{0}", GraphDrawer.Settings.controlMeshEdgesVisible);

            valueSetting = xmlDoc.CreateElement("ControlMesh");
            visibilityElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", GraphDrawer.Settings.controlMeshVisible);

            valueSetting = xmlDoc.CreateElement("ControlPoints");
            visibilityElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", GraphDrawer.Settings.controlPointsVisible);

            valueSetting = xmlDoc.CreateElement("EnhancedGraph");
            visibilityElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", GraphDrawer.Settings.enhancedGraphVisible);

            valueSetting = xmlDoc.CreateElement("GraphEdges");
            visibilityElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", GraphDrawer.Settings.graphEdgesVisible);

            valueSetting = xmlDoc.CreateElement("KernelPeaks");
            visibilityElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", GraphDrawer.Settings.kernelPeaksVisible);

            valueSetting = xmlDoc.CreateElement("MergedSegments");
            visibilityElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", GraphDrawer.Settings.mergedSegmentsVisible);

            valueSetting = xmlDoc.CreateElement("Segments");
            visibilityElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", GraphDrawer.Settings.segmentsVisible);

            XmlNode colorsElem = xmlDoc.CreateElement("Colors");
            settingsElem.AppendChild(colorsElem);

            // Colours are formatted through Color.ToString, which for sRGB colours gives
            // #AARRGGBB, the form ParseColor expects.
            valueSetting = xmlDoc.CreateElement("ControlMesh");
            colorsElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", GraphDrawer.Settings.ControlMeshColor);

            valueSetting = xmlDoc.CreateElement("ControlMeshEdges");
            colorsElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", GraphDrawer.Settings.ControlMeshEdgesColor);

            valueSetting = xmlDoc.CreateElement("ControlPoints");
            colorsElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", GraphDrawer.Settings.ControlPointsColor);

            valueSetting = xmlDoc.CreateElement("EnhancedGraph");
            colorsElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", GraphDrawer.Settings.EnhancedGraphColor);

            valueSetting = xmlDoc.CreateElement("Graph");
            colorsElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", GraphDrawer.Settings.GraphColor);

            valueSetting = xmlDoc.CreateElement("KDEPeaks");
            colorsElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", GraphDrawer.Settings.KDEPeakColor);

            valueSetting = xmlDoc.CreateElement("MergedSegments");
            colorsElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", GraphDrawer.Settings.MergedSegmentsColor);

            valueSetting = xmlDoc.CreateElement("Segments");
            colorsElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", GraphDrawer.Settings.SegmentsColor);

            // This threshold is appended to the Values group after the colours are written;
            // ReadSettings looks it up by name, so its position does not matter.
            valueSetting = xmlDoc.CreateElement("MergedSegmentsThreshold");
            valuesElem.AppendChild(valueSetting);
            setting = xmlDoc.CreateAttribute("value");
            valueSetting.Attributes.Append(setting);
            setting.InnerText = String.Format("{0}", MergedSegment.threshold);

            xmlDoc.Save(filename);
        }

        public static void ReadSettings(String filename)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(filename);

            XmlElement root = xmlDoc.DocumentElement;

            // Only direct children of the root are examined; unknown groups are ignored, and a
            // missing group leaves its settings unchanged.
            XmlNodeList elements = root.ChildNodes;
            XmlNode setting;
            foreach (XmlNode element in elements)
            {
                if (element.LocalName.Equals("Values"))
                {
                    // Each named child must exist, or the lookup yields null and reading stops
                    // with NullReferenceException; settings assigned before the failure keep their
                    // new values.
                    setting = element["Border"];
                    Graph.Settings.Border = Double.Parse(setting.Attributes["value"].InnerText);

                    // GridSize sets the grid dimensions used by the next Graph.Compute; arrays
                    // that were already computed keep their old size.
                    setting = element["GridSize"];
                    Graph.Settings.GridSize = Int32.Parse(setting.Attributes["value"].InnerText);

                    setting = element["KdeHistogramSize"];
                    Graph.Settings.KdeHistogramSize = Int32.Parse(setting.Attributes["value"].InnerText);

                    setting = element["KdeRadius"];
                    Graph.Settings.KdeRadius = Double.Parse(setting.Attributes["value"].InnerText);

                    setting = element["KdeThreshold"];
                    Graph.Settings.KdeThreshold = Double.Parse(setting.Attributes["value"].InnerText);

                    // MergedSegmentsThreshold must be present, so a settings file without it fails
                    // after the five Graph settings have already been applied.
                    setting = element["MergedSegmentsThreshold"];
                    MergedSegment.threshold = Double.Parse(setting.Attributes["value"].InnerText);
                }
                else if (element.LocalName.Equals("Visibility"))
                {
                    setting = element["ControlMeshEdges"];
                    GraphDrawer.Settings.controlMeshEdgesVisible = bool.Parse(setting.Attributes["value"].InnerText);

                    setting = element["ControlMesh"];
                    GraphDrawer.Settings.controlMeshVisible = bool.Parse(setting.Attributes["value"].InnerText);

                    setting = element["ControlPoints"];
                    GraphDrawer.Settings.controlPointsVisible = bool.Parse(setting.Attributes["value"].InnerText);

                    setting = element["EnhancedGraph"];
                    GraphDrawer.Settings.enhancedGraphVisible = bool.Parse(setting.Attributes["value"].InnerText);

                    setting = element["GraphEdges"];
                    GraphDrawer.Settings.graphEdgesVisible = bool.Parse(setting.Attributes["value"].InnerText);

                    setting = element["KernelPeaks"];
                    GraphDrawer.Settings.kernelPeaksVisible = bool.Parse(setting.Attributes["value"].InnerText);

                    setting = element["MergedSegments"];
                    GraphDrawer.Settings.mergedSegmentsVisible = bool.Parse(setting.Attributes["value"].InnerText);

                    setting = element["Segments"];
                    GraphDrawer.Settings.segmentsVisible = bool.Parse(setting.Attributes["value"].InnerText);
                }
                else if (element.LocalName.Equals("Colors"))
                {
                    setting = element["ControlMesh"];
                    GraphDrawer.Settings.ControlMeshColor = ParseColor(setting.Attributes["value"].InnerText);

                    setting = element["ControlMeshEdges"];
                    GraphDrawer.Settings.ControlMeshEdgesColor = ParseColor(setting.Attributes["value"].InnerText);

                    setting = element["ControlPoints"];
                    GraphDrawer.Settings.ControlPointsColor = ParseColor(setting.Attributes["value"].InnerText);

                    setting = element["EnhancedGraph"];
                    GraphDrawer.Settings.EnhancedGraphColor = ParseColor(setting.Attributes["value"].InnerText);

                    setting = element["Graph"];
                    GraphDrawer.Settings.GraphColor = ParseColor(setting.Attributes["value"].InnerText);

                    setting = element["KDEPeaks"];
                    GraphDrawer.Settings.KDEPeakColor = ParseColor(setting.Attributes["value"].InnerText);

                    setting = element["MergedSegments"];
                    GraphDrawer.Settings.MergedSegmentsColor = ParseColor(setting.Attributes["value"].InnerText);

                    setting = element["Segments"];
                    GraphDrawer.Settings.SegmentsColor = ParseColor(setting.Attributes["value"].InnerText);
                }
            }
        }

        /// <summary>
        /// Expects #AARRGGBB: the leading character is skipped and each following pair of hex
        /// digits is one byte. Example: #FF102030 gives A 255, R 16, G 32, B 48. A shorter string
        /// throws ArgumentOutOfRangeException from Substring.
        /// </summary>
        static Color ParseColor(String hex)
        {
            byte A = Byte.Parse(hex.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
            byte R = Byte.Parse(hex.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
            byte G = Byte.Parse(hex.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);
            byte B = Byte.Parse(hex.Substring(7, 2), System.Globalization.NumberStyles.HexNumber);
            return Color.FromArgb(A, R, G, B);
        }
    }
}
