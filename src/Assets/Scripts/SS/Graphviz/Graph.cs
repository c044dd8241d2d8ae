/*
 * Collects GraphViz nodes and edges, keyed by their unique names, and writes them as one DOT
 * digraph to the trace file. The output is built only in the finalizer, so it appears when the
 * garbage collector finalizes the graph, not at a fixed point. Posting an object whose name is
 * already present replaces the stored one. Deleting removes only that entry; edges that name a
 * deleted node are still written.
 */
using System.Text;
using System.Collections.Generic;

namespace GraphViz
{
    public class Graph
    {
        public string title = string.Empty;
        /// <summary>
        /// Keyed by Node.uniqueName, so each node appears once in the output.
        /// </summary>
        private Dictionary<string, Node> nodes;
        /// <summary>
        /// Keyed by Edge.uniqueName, kept apart from nodes.
        /// </summary>
        private Dictionary<string, Edge> edges;

        ////// Constructor / Destructor //////
        private TraceFile traceFile;
        /// <summary>
        /// The graph writes nothing until it is finalized; a null trace file means no output at
        /// all.
        /// </summary>
        public Graph(string _title, TraceFile _traceFile)
        {
            nodes = new Dictionary<string, Node>();
            edges = new Dictionary<string, Edge>();
            title = _title;
            traceFile = _traceFile;
        }
        /// <summary>
        /// Runs on garbage collection at a time the runtime chooses, possibly on the finalizer
        /// thread, so output order against other trace lines is not fixed.
        /// </summary>
        ~Graph()
        {
            StringBuilder strForPrint = new StringBuilder();

            // Add in the header
            strForPrint.AppendLine("// " + title);
            strForPrint.AppendLine("//---------------");

            // Start the graph
            strForPrint.Append("digraph G {");
            {
                // Add in all of the nodes
                foreach (var node in nodes)
                {
                    Node curNode = node.Value;

                    // We should add the colors when appropriate
                    string colorStr = _GetColorString(curNode.color);
                    string shapeStr = _GetShapeString(curNode.shape);

                    // Set the name and label
                    strForPrint.Append(curNode.uniqueName + " [label=\"" + curNode.completeText + "\", color=" + colorStr + ", shape=" + shapeStr + "]");
                }

                // Add in all of the edges
                foreach (var edge in edges)
                {
                    Edge curEdge = edge.Value;

                    // We should add the colors when appropriate
                    string colorStr = _GetColorString(curEdge.color);

                    // Edges refer to nodes by unique name; if an endpoint was never posted or was
                    // deleted, GraphViz creates it with default attributes.
                    strForPrint.Append(curEdge.sourceNode.uniqueName + " -> " + curEdge.targetNode.uniqueName
                        + " [label=\"" + curEdge.completeText + "\", color=" + colorStr + "]");
                }
            }
            strForPrint.Append("}");

            // Add in the footer
            strForPrint.AppendLine("\n//---------------");
            strForPrint.AppendLine("// End of Graph: " + title);

            // With no trace file, the text is built but discarded.
            traceFile?.Log(strForPrint.ToString());
        }
        ////// Constructor / Destructor //////

        // Uh, nodes???
        public bool PostNode(Node node)
        {
            // Returns true when the node is new and false when it replaced one with the same name.
            string nodeKey = node.uniqueName;
            // If this exists in the graph already, update it to the new version
            if (nodes.ContainsKey(nodeKey))
            {
                nodes[nodeKey] = node;
                return false;
            }
            // Otherwise add it
            else
            {
                nodes.Add(nodeKey, node);
                return true;
            }
        }
        /// <summary>
        /// Removes only the node; edges pointing at it stay and are still written.
        /// </summary>
        public void DeleteNode(Node node)
        {
            string nodeKey = node.uniqueName;
            // If this exists in the graph, delete it
            if (nodes.ContainsKey(nodeKey))
            {
                nodes.Remove(nodeKey);
            }
        }

        // And like edges!
        public bool PostEdge(Edge edge)
        {
            // Returns true when the edge is new and false when it replaced one with the same name.
            string edgeKey = edge.uniqueName;
            // If this exists in the graph already, update it to the new version
            if (edges.ContainsKey(edgeKey))
            {
                edges[edgeKey] = edge;
                return false;
            }
            // Otherwise add it
            else
            {
                edges.Add(edgeKey, edge);
                return true;
            }
        }
        public void DeleteEdge(Edge edge)
        {
            string edgeKey = edge.uniqueName;
            // If this exists in the graph, delete it
            if (edges.ContainsKey(edgeKey))
            {
                edges.Remove(edgeKey);
            }
        }

        /// <summary>
        /// Maps each VizColors value to its DOT color name; any unlisted value falls back to black.
        /// </summary>
        private string _GetColorString(VizColors color)
        {
            switch (color)
            {
                case VizColors.VIZ_RED: return "red";
                case VizColors.VIZ_GREEN: return "green";
                case VizColors.VIZ_BLUE: return "blue";
                case VizColors.VIZ_YELLOW: return "yellow";
                case VizColors.VIZ_ORANGE: return "orange";
                case VizColors.VIZ_PURPLE: return "purple";
                case VizColors.VIZ_PINK: return "pink";
                case VizColors.VIZ_CYAN: return "cyan";
                case VizColors.VIZ_MAGENTA: return "magenta";
                case VizColors.VIZ_BROWN: return "brown";
                case VizColors.VIZ_GRAY: return "gray";
                case VizColors.VIZ_BLACK: return "black";
                case VizColors.VIZ_WHITE: return "white";
                case VizColors.VIZ_LIME: return "lime";
                case VizColors.VIZ_MAROON: return "maroon";
                case VizColors.VIZ_NAVY: return "navy";
                case VizColors.VIZ_OLIVE: return "olive";
                case VizColors.VIZ_SILVER: return "silver";
                case VizColors.VIZ_TEAL: return "teal";
                default: return "black";
            }
        }
        /// <summary>
        /// Maps each VizShapes value to its DOT shape name; any unlisted value falls back to box.
        /// </summary>
        private string _GetShapeString(VizShapes shape)
        {
            switch (shape)
            {
                case VizShapes.VIZ_BOX: return "box";
                case VizShapes.VIZ_ELLIPSE: return "ellipse";
                case VizShapes.VIZ_DIAMOND: return "diamond";
                case VizShapes.VIZ_CIRCLE: return "circle";
                case VizShapes.VIZ_HEXAGON: return "hexagon";
                case VizShapes.VIZ_TRIANGLE: return "triangle";
                case VizShapes.VIZ_DOUBLECIRCLE: return "doublecircle";
                default: return "box";
            }
        }
    }
}
