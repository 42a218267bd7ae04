/*
 * Converts levels between scene objects and "name#levelString" lines in a text resource.
 * WriteLevelToFile appends a line to the project's Resources/Levels/levels.txt on disk.
 * ReadAllLevelsFromFile loads the same resource through Resources.Load into the static Levels
 * array. GetStringFromLevel encodes a 10×10 grid of tiles as one 100-character string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public static class Serializer
{
    /// <summary>
    /// Stays null until a non-empty file is read successfully; an empty file leaves the previous
    /// value in place.
    /// </summary>
    public static LevelData[] Levels;
    static readonly string path = "Levels/levels";
    
    public struct LevelData
    {
        public string Name;
        public string String;
    }

    public static void WriteLevelToFile(string levelName, GameObject levelObject)
    {
        if (string.IsNullOrEmpty(levelName))
        {
            throw new UnityException("Level name not specified");
        }

        string levelLine = string.Format("{0}#{1}\n", levelName, GetStringFromLevel(levelObject));
        File.AppendAllText(Application.dataPath + "/Resources/" + path + ".txt", levelLine);
    }

    public static void ReadAllLevelsFromFile()
    {
        TextAsset textAsset = Resources.Load(path) as TextAsset;
        if (textAsset == null)
        {
            throw new UnityException(string.Format("Could not open file {0}", path));
        }

        // Accepts both Windows and Unix line endings and skips blank lines.
        string[] level_names_and_strings = textAsset.text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

        if (level_names_and_strings.Length == 0)
        {
            Debug.Log("Warning: File containing level data is empty.");
            return;
        }

        Levels = new LevelData[level_names_and_strings.Length];
        for (int i = 0; i < level_names_and_strings.Length; i++)
        {
            string name_and_string = level_names_and_strings[i];
            // Text after a second '#' is dropped, and a line with no '#' throws
            // IndexOutOfRangeException at split[1].
            string[] split = name_and_string.Split('#');
            Levels[i].Name = split[0];
            Levels[i].String = split[1];
        }
    }

    // Convert scene into string
    public static string GetStringFromLevel(GameObject levelObject)
    {
        string levelBlock = string.Empty;
        List<GameObject> tileObjects = new List<GameObject>();
        foreach(Transform transform in levelObject.transform)
        {
            if(transform.GetComponent<Tile>() != null)
            {
                tileObjects.Add(transform.gameObject);
            }
        }

        // Orders tiles by rounded x, then rounded z, matching the grid walk below where i is x and
        // j is z.
        tileObjects.Sort(delegate(GameObject a, GameObject b)
        {
            int f;
            
            f = Mathf.RoundToInt(a.transform.localPosition.x).CompareTo(Mathf.RoundToInt(b.transform.localPosition.x));
            if (f != 0) { return f; }

            f = Mathf.RoundToInt(a.transform.localPosition.z).CompareTo(Mathf.RoundToInt(b.transform.localPosition.z));
            return f;
        }
        );

        int index = 0;

        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                // Walks a 10×10 grid; empty cells, and every cell after the last tile, become 'z'.
                if (index < tileObjects.Count && Mathf.RoundToInt(tileObjects[index].transform.localPosition.x) == i)
                {
                    if (Mathf.RoundToInt(tileObjects[index].transform.localPosition.z) == j)
                    {
                        // Takes the character eight from the end of the object name, so "b(Clone)"
                        // gives 'b'. Movable tiles are stored in upper case.
                        char tileChar = tileObjects[index].name[tileObjects[index].name.Length - 8];
                        if (tileObjects[index].GetComponent<Tile>().IsMovable)
                        {
                            tileChar = char.ToUpper(tileChar);
                        }
                        
                        levelBlock += tileChar;

                        index++;
                        continue;
                    }
                }
                levelBlock += 'z';
            }
        }

        string outputString = string.Empty;

        // Reverses the block so cell (9, 9) comes first: a lone tile at (0, 0) becomes 99 'z'
        // characters followed by its own character.
        for (int i = levelBlock.Length - 1; i >= 0; i--)
        {
            outputString += levelBlock[i];
        }

        return outputString;
    }
}
