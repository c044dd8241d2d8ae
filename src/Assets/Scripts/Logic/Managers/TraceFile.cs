/*
 * Buffered text log writer. CreateTraceFile makes a folder under Logs relative to the working
 * directory and opens the named file for appending. Log collects lines in memory and writes them
 * out once more than bufferSize characters have built up. On Application.quitting the remainder is
 * written and the stream is closed.
 */
using System.IO;
using System.Text;
using UnityEngine;

public class TraceFile
{
    private StreamWriter stream = null;
    private string filePath = string.Empty;
    private StringBuilder stringBuilder = new StringBuilder();
    private int bufferSize = 10000;


    /// <summary>
    /// Private so instances come only from CreateTraceFile, which wires up the stream and the quit
    /// handler.
    /// </summary>
    private TraceFile() { }

    public static TraceFile CreateTraceFile(string folderName, string fileName)
    {
        string folder = Path.Combine("Logs", folderName);
        Directory.CreateDirectory(folder);
        TraceFile traceFile = new TraceFile();
        traceFile.filePath = Path.Combine(folder, fileName);
        // Passing true to StreamWriter appends to an existing file, and AutoFlush pushes each
        // batch to disk as it is written.
        traceFile.stream = new StreamWriter(traceFile.filePath, true) { AutoFlush = true };
        Application.quitting += traceFile.QuitScript;
        return traceFile;
    }

    public void Log(string message)
    {
        stringBuilder.AppendLine(message);
        // Example: lines of 100 characters plus a newline are written out in one batch on about
        // the 100th call, once the length passes 10000.
        if (stringBuilder.Length > bufferSize)
        {
            stream.Write(stringBuilder.ToString());
            stringBuilder.Clear();
        }
    }

    private void QuitScript()
    {
        if (stringBuilder != null && stream != null)
        {
            stream.Write(stringBuilder.ToString());
            stream.Close();
            stream = null;
        }
    }
}
