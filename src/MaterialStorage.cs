/*
 * Loads tile, button, teleport and block materials from Resources into a dictionary keyed by short
 * codes, then maps level tile characters to those keys. A key with no suffix is the normal look,
 * "_" is the unlocked look and "#" is the zero-count look. GetTileMaterial builds a key by
 * normalizing the character and appending the variant's suffix. Initialize must run before any
 * lookup, because Materials is null until then.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialStorage
{
    /// <summary>
    /// GetTileMaterial only builds keys for tile characters, so the button, teleport and block
    /// entries are reachable only by indexing this dictionary with their key.
    /// </summary>
    public Dictionary<string, Material> Materials;

    public void Initialize(SceneManager scene)
    {
        // Creates a fresh dictionary on each call, so calling Initialize again reloads everything
        // instead of throwing on duplicate keys from Add.
        this.Materials = new Dictionary<string, Material>();

        // A path that does not load as a Material still stores its key, with a null value, because
        // the as cast yields null.
        Materials.Add("a",    Resources.Load("Materials/Tiles/simple")    as Material);
        Materials.Add("a_",   Resources.Load("Materials/Tiles/simple_")   as Material);
        Materials.Add("a#",   Resources.Load("Materials/Tiles/simple#")   as Material);

        Materials.Add("b",    Resources.Load("Materials/Tiles/smallbounce")    as Material);
        Materials.Add("b_",   Resources.Load("Materials/Tiles/smallbounce_")   as Material);
        Materials.Add("b#",   Resources.Load("Materials/Tiles/smallbounce#")   as Material);

        Materials.Add("m",    Resources.Load("Materials/Tiles/bigbounce")    as Material);
        Materials.Add("m_",   Resources.Load("Materials/Tiles/bigbounce_")   as Material);
        Materials.Add("m#",   Resources.Load("Materials/Tiles/bigbounce#")   as Material);

        Materials.Add("turn", Resources.Load("Materials/Tiles/turn") as Material);
        Materials.Add("turn_",Resources.Load("Materials/Tiles/turn_") as Material);
        Materials.Add("turn#",Resources.Load("Materials/Tiles/turn#") as Material);

        Materials.Add("!",    Resources.Load("Materials/Tiles/finish")    as Material);
        Materials.Add("!_",   Resources.Load("Materials/Tiles/finish_")   as Material);
        Materials.Add("!#",   Resources.Load("Materials/Tiles/finish_")   as Material);

        Materials.Add("start", Resources.Load("Materials/Tiles/start") as Material);
        Materials.Add("start_",Resources.Load("Materials/Tiles/start_") as Material);
        Materials.Add("start#",Resources.Load("Materials/Tiles/start_") as Material);

        Materials.Add("YellowBase", Resources.Load("Materials/YellowButtonBase") as Material);
        Materials.Add("YellowBase#", Resources.Load("Materials/YellowButtonBase#") as Material);
        Materials.Add("YellowTop", Resources.Load("Materials/YellowButtonTop") as Material);
        Materials.Add("YellowTop#", Resources.Load("Materials/YellowButtonTop#") as Material);

        Materials.Add("RedBase", Resources.Load("Materials/RedButtonBase") as Material);
        Materials.Add("RedBase#", Resources.Load("Materials/RedButtonBase#") as Material);
        Materials.Add("RedTop", Resources.Load("Materials/RedButtonTop") as Material);
        Materials.Add("RedTop#", Resources.Load("Materials/RedButtonTop#") as Material);

        Materials.Add("TeleportBase", Resources.Load("Materials/TeleportTileBase") as Material);
        Materials.Add("TeleportBase#", Resources.Load("Materials/TeleportTileBase#") as Material);
        Materials.Add("TeleportTop", Resources.Load("Materials/TeleportTileTop") as Material);
        Materials.Add("TeleportTop#", Resources.Load("Materials/TeleportTileTop#") as Material);

        Materials.Add("SingleStripe", Resources.Load("Materials/Blocks/SingleStripe") as Material);
        Materials.Add("SingleStripe#", Resources.Load("Materials/Blocks/SingleStripe#") as Material);
        Materials.Add("DoubleStripe", Resources.Load("Materials/Blocks/DoubleStripe") as Material);
        Materials.Add("DoubleStripe#", Resources.Load("Materials/Blocks/DoubleStripe#") as Material);
        Materials.Add("DynamicTop", Resources.Load("Materials/Blocks/DynamicTop") as Material);
        Materials.Add("DynamicTop#", Resources.Load("Materials/Blocks/DynamicTop#") as Material);
        Materials.Add("ReverseTop", Resources.Load("Materials/Blocks/ReverseTop") as Material);
        Materials.Add("ReverseTop#", Resources.Load("Materials/Blocks/ReverseTop#") as Material);
    }

    /// <summary>
    /// Example: '[' with Unlocked gives "start_", 'k' with ZeroCount gives "a#", and 'b' with
    /// Normal gives "b".
    /// </summary>
    public Material GetTileMaterial(char tileChar, MaterialVariant materialVariant)
    {
        string name;

        // The four bracket and brace characters share one start material.
        if (tileChar == '[' || tileChar == ']' || tileChar == '{' || tileChar == '}')
        {
            name = "start";
        }
        else if (tileChar == 'c' || tileChar == 'd' || tileChar == 'e' || tileChar == 'f')
        {
            // The characters c to f share the turn material.
            name = "turn";
        }
        else if (tileChar == 'k' || tileChar == 'l' || tileChar == 'i' || tileChar == 'n' || tileChar == 'j' || tileChar == 'h' || tileChar == 'g')
        {
            // These seven letters reuse the simple "a" material.
            name = "a";
        }
        else
        {
            // Any other character is its own key, as with 'b', 'm' and '!'. A character with no
            // entry reaches the missing-key branch below.
            name = tileChar.ToString();
        }

        if (materialVariant == MaterialVariant.Unlocked)
        {
            name += "_";
        }
        else if (materialVariant == MaterialVariant.ZeroCount)
        {
            name += "#";
        }

        // Logging does not stop execution: the indexer below still throws KeyNotFoundException, so
        // the log line names the key that caused it.
        if (!Materials.ContainsKey(name))
        {
            Debug.LogError(string.Format("Key {0} not found in Materials dictionary", name));
        }

        return Materials[name];
    }

    public enum MaterialVariant
    {
        Normal,
        Unlocked,
        ZeroCount,
    }
}
