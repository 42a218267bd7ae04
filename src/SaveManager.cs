/*
 * Keeps a set of text records in Saves.txt under Application.persistentDataPath, one record per
 * line, with Records mirroring the file in memory. The constructor creates the file if it is
 * missing and then loads it. Save appends, Clear empties, and SaveLevel stores "name#data" only
 * when LevelIsSaved finds no identical entry.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SaveManager
{
    public SaveManager(SceneManager scene)
    {
        Path = Application.persistentDataPath + "/Saves.txt";

        if (!File.Exists(Path))
        {
            try
            {
                // Close releases the stream that File.Create returns, so later reads and appends
                // can open the file.
                File.Create(Path).Close();
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("Error creating file '{0}': {1}", Path, e.Message));
            }
        }

        Records = new HashSet<string>();
        ReadRecordsFromFile();
    }

    public string Path { get; private set; }
    public HashSet<string> Records { get; private set; }

    public void Save(string s)
    {
        try
        {
            // The set is updated only after the append succeeds, so a failed write leaves Records
            // unchanged.
            File.AppendAllText(Path, s + Environment.NewLine);
            Records.Add(s);
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("Error saving to file '{0}': {1}", Path, e.Message));
        }
    }

    public void Clear()
    {
        try
        {
            File.WriteAllText(Path, string.Empty);
            Records.Clear();
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("Error clearing file '{0}': {1}", Path, e.Message));
        }
    }

    public void ReadRecordsFromFile()
    {
        string input = null;

        try
        {
            input = File.ReadAllText(Path); 
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("Error reading file '{0}': {1}", Path, e.Message));
        }

        // Cleared even when reading failed, which leaves Records empty rather than stale.
        Records.Clear();
        if (string.IsNullOrEmpty(input))
        {
            return;
        }

        // Blank lines are dropped, and repeated lines collapse into one set entry.
        string[] records = input.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var record in records)
        {
            Records.Add(record);
        }
    }

    public static string AsciiToString(byte[] bytes)
    {
        StringBuilder sb = new StringBuilder(bytes.Length);

        foreach (byte b in bytes)
        {
            // Bytes above 127 become '?': {72, 200} gives "H?".
            sb.Append(b > 127 ? '?' : (char)b);
        }

        return sb.ToString();
    }

    public bool LevelIsSaved(string levelName, string levelString)
    {
        return Records.Contains(string.Format("{0}#{1}", levelName, levelString));
    }

    public void SaveLevel(string levelName, string levelData)
    {
        if (!LevelIsSaved(levelName, levelData))
        {
            Save(string.Format("{0}#{1}", levelName, levelData));
        }
    }
}
