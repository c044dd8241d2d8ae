namespace GraphViz
{
    public class Node
    {
        public string uniqueName = string.Empty;        // Post unique name for easy parsing
        public string completeText = string.Empty;      // Entire text
        public VizShapes shape;
        public VizColors color;

        // Used for easy parsing, to create a unique name
        private static int nodeID = 0;

        // Constructor
        public Node(string _completeText, VizShapes _shape = VizShapes.VIZ_BOX, VizColors _color = VizColors.VIZ_BLACK)
        {
            uniqueName = GenerateUniqueName();
            completeText = _completeText;
            shape = _shape;
            color = _color;
        }

        public void AppendLine(string text)
        {
            // Text is wrapped in newlines on both sides, so successive appends leave a blank line
            // between them.
            completeText += "\n" + text + "\n";
        }
        public string GetUniqueName()
        {
            return uniqueName;
        }

        // Unique name
        private string GenerateUniqueName()
        {
            // The counter is static, so names are unique across every Node in the process. The
            // first node gets Node_1.
            nodeID++;
            return string.Format("Node_{0}", nodeID);
        }
    }
}
