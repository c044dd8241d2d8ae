/*
 * Runs level generation repeatedly as a sweep over map sizes and records the results to a CSV
 * file. Static fields keep the counters across runs. Each Awake moves to the next of numTests
 * tests. After the last test of a size, it resets the per-size stats and steps x from 3 to 9, then
 * z from 6 to 15, before passing the size to LevelGeneration. LogStats receives each run's result
 * and adds a CSV row when a size finishes. On the final run it writes the header and all rows and
 * closes the file.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class GenerationUnitTest : MonoBehaviour
{
    [SerializeField] private int numTests = 100;

    [SerializeField] const int xMapSizeMin = 3;
    [SerializeField] const int xMapSizeMax = 9;
    [SerializeField] const int zMapSizeMin = 6;
    [SerializeField] const int zMapSizeMax = 15;

    static int curr_xMapSize = xMapSizeMin;
    static int curr_zMapSize = zMapSizeMin;

    static int curr_testNum = 0;
    static bool finalGeneration = false;
    static int successCount = 0;
    static float tileInPathAverage = 0.0f;
    static int bridgeErrCount = 0;
    static int pathErrCount = 0;

    static StreamWriter dataStream;
    static List<string> generationData = new List<string>();


    private void Awake()
    {
        // only run this script if it is activated in the level generation times
        if (!this.GetComponent<global::LevelGeneration>()._GetDoUnitTest())
        {
            return;
        }

        // After the final run, any later Awake removes this object before touching the counters or
        // the file.
        if (finalGeneration) { Destroy(gameObject); return; }
        if (dataStream == null)
        {
            // Opened once, in append mode, with a millisecond timestamp in the file name; the
            // static writer lasts between runs.
            dataStream = new StreamWriter("Logs/Levels/LevelGenUnitTest" + System.DateTime.Now.ToString("_yyyy-MM-dd_HH-mm-ss-fff") + ".csv", true);
        }

        if (curr_testNum < numTests)
        {
            curr_testNum++;
        }
        else
        {
            curr_testNum = 1;
            tileInPathAverage = 0.0f;
            successCount = 0;
            bridgeErrCount = 0;
            pathErrCount = 0;
            if (curr_xMapSize < xMapSizeMax)
            {
                curr_xMapSize++;
            }
            else
            {
                curr_xMapSize = xMapSizeMin;
                if (curr_zMapSize < zMapSizeMax)
                {
                    curr_zMapSize++;
                }
                else
                {
                    // The run that sets this flag uses size (3, 15) and counts as test 1; its
                    // LogStats call is the one that writes the file.
                    finalGeneration = true;
                }
            }
        }

        this.GetComponent<global::LevelGeneration>()._SetMapData(curr_xMapSize, curr_zMapSize);
    }

    public void LogStats(List<TileData> tData, bool isBridgeErr, bool isPathErr)
    {
        // gather stats
        if (isBridgeErr)
        {
            bridgeErrCount++;
        }

        if (isPathErr)
        {
            pathErrCount++;
        }

        if (tData != null)
        {
            successCount++;
            // Sum of tile counts over successful runs. The row divides it by successCount; for
            // example, 48 over 4 successes gives 12.
            tileInPathAverage += tData.Count;
        }

        if (curr_testNum >= numTests)
        {
            if (successCount > 0)
            {
                string dataText = curr_xMapSize.ToString() + "," + curr_zMapSize.ToString() + "," + numTests.ToString() + "," + successCount.ToString() + ","
                                    + (tileInPathAverage / successCount).ToString() + "," + bridgeErrCount.ToString() + "," + pathErrCount.ToString();
                generationData.Add(dataText);
            }
            else
            {
                // When no run of this size succeeded, the average is written as N/A instead of
                // dividing by zero.
                string dataText = curr_xMapSize.ToString() + "," + curr_zMapSize.ToString() + "," + numTests.ToString() + "," + successCount.ToString() + ","
                                    + "N/A" + "," + bridgeErrCount.ToString() + "," + pathErrCount.ToString();
                generationData.Add(dataText);

            }
        }

        // log to file and shut down
        if (finalGeneration)
        {
            // write all strings
            dataStream.WriteLine("Map X Size, Map Z Size, Round Count, Success Count, Average Tiles In Successful Path, Bridge Errors, Path Errors");
            foreach (string dataString in generationData)
            {
                dataStream.WriteLine(dataString);
            }

            dataStream.Close();
            dataStream.Dispose();

            dataStream = null;
            Debug.Log("GENERATION UNIT TESTS COMPLETED - DESTROYED GENERATION OBJECT");
         
        }
    }
}
