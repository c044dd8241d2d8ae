namespace GraphViz
{
    public class Edge
    {
        public string uniqueName = string.Empty;    // Post unique name for easy parsing
        public string completeText = string.Empty;  // Entire text
        public Node sourceNode, targetNode;
        public VizColors color;

        // Used for easy parsing, to create a unique name
        private static int edgeID = 0;

        // Constructor
        public Edge(string _completeText, Node _sourceNode, Node _targetNode, VizColors _color = VizColors.VIZ_BLACK)
        {
            uniqueName = GenerateUniqueName();
            completeText = _completeText;
            sourceNode = _sourceNode;
            targetNode = _targetNode;
            color = _color;
        }

        public void AppendLine(string text)
        {
            // Text is wrapped in newlines on both sides, so successive appends leave a blank line
            // between them: "a" then "b" then "c" gives "a\nb\n\nc\n".
            completeText += "\n" + text + "\n";
        }
        public string GetUniqueName()
        {
            return uniqueName;
        }

        // Unique name
        private string GenerateUniqueName()
        {
            // The counter is static, so names are unique across every Edge in the process. The
            // first edge gets Node_1.
            edgeID++;
            return string.Format("Node_{0}", edgeID);
        }
    }
}
