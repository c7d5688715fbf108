using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>The host's printed views: the world in front of the camera and the stored PlayerPrefs.</summary>
public static class Output
{
    public static void Report(string problem)
    {
        if (problem != null)
        {
            Console.WriteLine(problem);
        }
    }

    /// <summary>The character's position and the level objects in view (x from -8 to 15).</summary>
    public static string World()
    {
        StringBuilder text = new StringBuilder();
        Character character = SingletonMonoBehaviour<LevelManager>.Instance.Character;
        if (character != null)
        {
            text.AppendLine("character " + character.name + " at " + Format(character.transform.position));
        }
        foreach (Chunk chunk in Host.FindAll<Chunk>().Where(c => c.EndPosition.x > -8f && c.StartPosition.x < 15f))
        {
            text.AppendLine("chunk " + chunk.name + " at x " + chunk.transform.position.x.ToString("0.0", CultureInfo.InvariantCulture));
            foreach (LevelComponent part in chunk.GetComponentsInChildren<LevelComponent>().Where(p => !(p is ChunkPrefabLink) && InView(p.transform.position.x)))
            {
                text.AppendLine("  " + part.ComponentType + " " + part.name + " at " + Format(part.transform.position));
            }
        }
        foreach (BackgroundTree tree in Host.FindAll<BackgroundTree>().Where(t => InView(t.transform.position.x)))
        {
            text.AppendLine("tree " + tree.name + " at " + Format(tree.transform.position));
        }
        foreach (MultipleLine line in Host.FindAll<MultipleLine>().Where(l => InView(l.transform.position.x)))
        {
            // name, score, multiplier
            string labels = string.Join(" ", line.GetComponentsInChildren<TMPro.TextMeshPro>().Reverse().Select(l => l.text).Where(t => t.Length > 0));
            text.AppendLine("line \"" + labels + "\" at " + Format(line.transform.position));
        }
        return text.ToString();
    }

    /// <summary>`prefs`, `prefs KEY` or `prefs set KEY VALUE`.</summary>
    public static string Prefs(string[] words)
    {
        if (words.Length > 3 && words[1] == "set")
        {
            string value = string.Join(" ", words.Skip(3));
            if (value.Length > 1 && value.StartsWith("\"") && value.EndsWith("\""))
            {
                PlayerPrefs.SetString(words[2], value.Substring(1, value.Length - 2));   // quoted as the listing prints strings
            }
            else if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
            {
                PlayerPrefs.SetInt(words[2], i);
            }
            else if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
            {
                PlayerPrefs.SetFloat(words[2], f);
            }
            else
            {
                PlayerPrefs.SetString(words[2], value);
            }
        }
        PlayerPrefs.Save();
        JObject prefs = JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
        StringBuilder text = new StringBuilder();
        foreach (JProperty property in prefs.Properties().OrderBy(p => p.Name, StringComparer.Ordinal))
        {
            if (words.Length == 1 || (words.Length == 2 && words[1] == "set") || property.Name == (words[1] == "set" ? words[2] : words[1]))
            {
                text.AppendLine(property.Name + " = " + property.Value.ToString(Newtonsoft.Json.Formatting.None));
            }
        }
        return text.ToString();
    }

    private static bool InView(float x)
    {
        return x > -8f && x < 15f;
    }

    private static string Format(Vector3 v)
    {
        return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0})", v.x, v.y);
    }
}
