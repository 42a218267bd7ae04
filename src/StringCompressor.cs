/*
 * Run-length encodes strings: each character is written once, followed by its run length when the
 * run is longer than one, and Decompress expands that form back. For example, "zzzzab" compresses
 * to "z4ab".
 */
using UnityEngine;

public static class StringCompressor
{
    public static string Compress(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return string.Empty;
        }

        string output = string.Empty;
        char clusterChar = input[0];
        int clusterCount = 1;

        for (int i = 1; i < input.Length; i++)
        {
            // Runs are split every 99 characters, since Decompress reads at most two digits.
            if (clusterChar == input[i] && clusterCount < 99)
            {
                clusterCount++;
                continue;
            }

            output += ClusterString(clusterChar, clusterCount);

            clusterChar = input[i];
            clusterCount = 1;
        }

        output += ClusterString(clusterChar, clusterCount);

        return output;
    }

    private static string ClusterString(char clusterChar, int clusterCount)
    {
        string output = clusterChar.ToString();

        // Single characters get no count, which Decompress reads as a count of 1.
        if (clusterCount > 1)
        {
            output += clusterCount;
        }

        return output;
    }

    public static string Decompress(string input)
    {
        string output = string.Empty;

        for (int i = 0; i < input.Length; i++)
        {
            // Digits are consumed as counts of the preceding character, so input whose own text
            // contains digits does not decompress to the same string.
            if (char.IsNumber(input[i]))
            {
                continue;
            }

            int clusterCount = 1;
            
            if ((i + 1 < input.Length) && char.IsNumber(input[i + 1]))
            {
                clusterCount = int.Parse((input[i + 1]).ToString());

                if ((i + 2 < input.Length) && char.IsNumber(input[i + 2]))
                {
                    // At most two digits are read: "z12" yields twelve 'z' characters.
                    clusterCount = (clusterCount * 10) + int.Parse(input[i + 2].ToString());
                }
            }

            output += new string(input[i], clusterCount);
        }

        return output;
    }
}
