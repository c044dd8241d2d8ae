using System.IO;
using System.Text;
using UnityEngine;

public class TraceFile
{
    private StreamWriter stream = null;
    private string filePath = string.Empty;
    private StringBuilder stringBuilder = new StringBuilder();
    private int bufferSize = 10000;


    private TraceFile() { }

    public static TraceFile CreateTraceFile(string folderName, string fileName)
    {
        return null;
    }

    public void Log(string message)
    {
        
    }

    private void QuitScript()
    {
        if (stringBuilder != null && stream != null)
        {
            stream.WriteAsync(stringBuilder.ToString());
        }
    }
}
