/*
 * Builds a lookup from sound IDs to audio clips. On Awake it loads every AudioClip under the
 * Resources folder Sounds, keys each by GetIdLang, and keeps the object alive across scene loads.
 * The key is the clip's five-digit prefix parsed as an integer, so leading zeros are dropped. A
 * language code follows when the name ends in an underscore and a supported two-letter code.
 * GameSoundsKeys mirrors the keys in load order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class SoundLoader : MonoBehaviour
{
    public Dictionary<string, AudioClip> GameSounds;

    [SerializeField] public List<string> GameSoundsKeys;

    public void Awake()
    {
        LoadSounds();
        DontDestroyOnLoad(transform.gameObject);
    }

    public void LoadSounds()
    {
        GameSounds = new Dictionary<string, AudioClip>();
        AudioClip[] objectsInResourceFolder = Resources.LoadAll<AudioClip>("Sounds");

        foreach (var o in objectsInResourceFolder)
        {
            // Dictionary.Add throws ArgumentException on a repeated key, for example two clips
            // starting 00123 with no language suffix; the keys list is never cleared, so a second
            // LoadSounds appends every key again.
            GameSounds.Add(GetIdLang(o.name), o);
            GameSoundsKeys.Add(GetIdLang(o.name));
        }
    }

    public string GetIdLang(string clipname)
    {
        string lang = string.Empty;
        string clipnumber;
        int id = 0;
        // Taken outside the try, so a name under three characters throws
        // ArgumentOutOfRangeException rather than the message below.
        string extension = clipname.Substring(clipname.Length - 3, 3).ToLower();

        try
        {
            //GET NUMBER
            clipnumber = clipname.Substring(0, 5);
            id = int.Parse(clipnumber);
            //END GET NUMBER

            //GET LANGUAGE
            var cultures = SmartLocalization.LanguageManager.Instance.GetSupportedLanguages();

            // For "00042_intro_en" the last three characters are "_en"; the key becomes "42en" if
            // en is a supported code, otherwise "42".
            if (extension.StartsWith("_"))
            {
                foreach (var c in cultures)
                {
                    if (extension.Substring(1, 2).Equals(c.languageCode))
                    {
                        lang = c.languageCode;
                    }
                }
            }
            //END GET LANGUAGE            
        }
        catch (System.Exception)
        {
            // Any failure above, such as a name shorter than five characters or a non-numeric
            // prefix, becomes this exception, so one bad file name stops LoadSounds and Awake.
            throw new System.Exception("Файл с именем '" + clipname +
                                       "' не может быть добавлен в библиотеку звуков. Первые 5 символов в названии файла являются идентификатором и должны быть в числовом формате (00123_example).");
        }

        return id + lang;
    }
}
