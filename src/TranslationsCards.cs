/*
 * Loads card text entries (id, name, description, image) from a JSON file in Resources and looks
 * them up by id.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using System;
using TMPro;

public class TranslationsCards : MonoBehaviour
{
    public string translationFilePath;
    JSONTranslationsCardsData translationsData;

    void Start()
    {
        LoadTranslations();
    }

    public void LoadTranslations()
    {
        // Resources.Load takes a path under a Resources folder without the file extension; a
        // missing or non-text asset logs an error and leaves translationsData unset.
        TextAsset forTranslate = Resources.Load(translationFilePath) as TextAsset;
        if (forTranslate == null)
        {
            Debug.LogError("cannot load resource file:" + translationFilePath);
            return;
        }
        string jsonString = forTranslate.ToString();
        translationsData = JsonUtility.FromJson<JSONTranslationsCardsData>(jsonString);
    }

    public JSONTranslationsCard GetTranslation(string id)
    {
        // Linear scan with an exact, case-sensitive id match; the first match wins, and null means
        // no entry has that id.
        foreach (var item in translationsData.cards)
        {
            if (item.id.Equals(id))
            {
                return item;
            }
        }
        return null;
    }
}

[System.Serializable]
public class JSONTranslationsCardsData
{
    public JSONTranslationsCard[] cards;
}

[System.Serializable]
public class JSONTranslationsCard
{
    public string id;
    public string name;
    public string description;
    public string image;

}
