/*
 * Loads the whole string table once, on the first access to Instance, and answers every lookup
 * from that dictionary.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// 多语言文本，读取Resources/Localization/Strings.json，找不到的键原样返回
/// </summary>
public class LocalizationManager
{
    private static LocalizationManager instance;
    private readonly Dictionary<string, string> strings;

    private LocalizationManager()
    {
        // Runs once per process, and if the text asset cannot be loaded, Resources.Load gives null
        // and this line throws.
        strings = JsonMapper.ToObject<Dictionary<string, string>>(Resources.Load<TextAsset>("Localization/Strings").text);
    }

    public static LocalizationManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new LocalizationManager();
            }
            return instance;
        }
    }

    public string GetString(string key)
    {
        string value;
        // Falling back to the key means an untranslated key shows unchanged, so "Play" stays
        // "Play".
        return strings.TryGetValue(key, out value) ? value : key;
    }
}
