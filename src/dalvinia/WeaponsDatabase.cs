/*
 * Loads weapon stats from JSON resource files into one in-memory array, answers lookups by name,
 * exports the array as a PlayFab catalog file, and overwrites numeric stats with values from a
 * fetched PlayFab catalog. Awake registers the static instance and loads the files, so the other
 * methods expect weaponsData to be filled already. Numbers are written with '.' as the decimal
 * separator and read back through GetFloat, which tries several cultures in turn.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using PlayFab.ClientModels;

namespace dalvinia
{
    public class WeaponsDatabase : MonoBehaviour
    {
        /// <summary>
        /// Static instance; a second instance removes its component in Awake.
        /// </summary>
        public static WeaponsDatabase instance;

        /// <summary>
        /// Resources folder path the weapon files are loaded from, joined to each file name with a
        /// backslash.
        /// </summary>
        public string translationFilePath;

        /// <summary>
        /// All loaded weapons. It stays null until the first LoadWeapons call that finds its file.
        /// </summary>
        private JSONWeaponsData weaponsData;

        /// <summary>
        /// Culture-independent format with '.' for decimals and ',' for groups. It is used both for
        /// writing and for the first parse attempt in GetFloat.
        /// </summary>
        NumberFormatInfo numberFormat = new NumberFormatInfo { NumberDecimalSeparator = ".", NumberGroupSeparator = "," };

        /// <summary>
        /// Destroy(this) removes only this component, not its GameObject, and loading runs in both
        /// branches. "w" loads first, so its weapons come earlier in the array and win name lookups
        /// over duplicates in "w_e".
        /// </summary>
        private void Awake()
        {
            if (!instance)
            {
                instance = this;
            }
            else
            {
                Destroy(this);
            }
            LoadWeapons("w");
            LoadWeapons("w_e");
        }

        /// <summary>
        /// Appends the named resource file to weaponsData. A missing file logs an error and changes
        /// nothing.
        /// </summary>
        public void LoadWeapons(string filename)
        {
            TextAsset jsonFile = Resources.Load(translationFilePath + "\\" + filename) as TextAsset;
            if (jsonFile == null)
            {
                Debug.LogError("cannot load resource file:" + translationFilePath + "\\" + filename);
                return;
            }

            string jsonFileContent = jsonFile.ToString();

            JSONWeaponsData loadedWeapons = JsonUtility.FromJson<JSONWeaponsData>(jsonFileContent);

            // Merges by concatenation. With 5 weapons held and 3 loaded, a new 8-slot array gets
            // the old ones at 0 to 4 and the new ones at 5 to 7. Nothing is deduplicated.
            if (weaponsData != null)
            {
                JSONWeapon[] originalWeapons = weaponsData.weapons;
                weaponsData.weapons = new JSONWeapon[originalWeapons.Length + loadedWeapons.weapons.Length];

                for (int l = 0; l < originalWeapons.Length; l++)
                {
                    weaponsData.weapons[l] = originalWeapons[l];
                }
                int n = originalWeapons.Length;
                for (int k = 0; k < loadedWeapons.weapons.Length; k++)
                {
                    weaponsData.weapons[n + k] = loadedWeapons.weapons[k];
                }
            }
            else
            {
                weaponsData = loadedWeapons;
            }
        }

        /// <summary>
        /// Linear search with case-sensitive ordinal comparison, where the first match wins. An
        /// unknown name returns a new default weapon with an empty name and zero stats rather than
        /// null.
        /// </summary>
        public JSONWeapon GetWeaponData(string name)
        {
            foreach (JSONWeapon weapon in weaponsData.weapons)
            {
                if (weapon.name.Equals(name))
                    return weapon;
            }

            return new JSONWeapon();
        }

        /// <summary>
        /// Writes each weapon as a PlayFab catalog entry to a JSON file, replacing any existing
        /// file because of FileMode.Create. The relative path resolves against the working
        /// directory, which in the Unity editor is the project folder.
        /// </summary>
        public void SendWeaponDataToPlayFab()
        {
            string filePath = null;
            filePath = "Assets/Resources/params/weapons_playfab.json";

            JSONWeaponsDataPlayFab PlayFabJSONData = new JSONWeaponsDataPlayFab();
            PlayFabJSONData.CatalogVersion = "weapons";

            PlayFabJSONData.Catalog = new JSONWeaponPlayFab[weaponsData.weapons.Length];

            for (int i = 0; i < weaponsData.weapons.Length; i++)
            {
                PlayFabJSONData.Catalog[i] = new JSONWeaponPlayFab();

                JSONWeaponCurrencyPlayFab CurrencyPrice = new JSONWeaponCurrencyPlayFab();

                // Zero or negative prices are written as "0".
                if (weaponsData.weapons[i].creditprice > 0)
                    CurrencyPrice.CR = weaponsData.weapons[i].creditprice.ToString(numberFormat);
                else
                    CurrencyPrice.CR = "0";
                if (weaponsData.weapons[i].cyberiumprice > 0)
                    CurrencyPrice.CB = weaponsData.weapons[i].cyberiumprice.ToString(numberFormat);
                else
                    CurrencyPrice.CB = "0";

                PlayFabJSONData.Catalog[i].VirtualCurrencyPrices = CurrencyPrice;
                PlayFabJSONData.Catalog[i].ItemId = weaponsData.weapons[i].name;
                PlayFabJSONData.Catalog[i].ItemClass = weaponsData.weapons[i].itemclass;
                PlayFabJSONData.Catalog[i].CatalogVersion = "weapons";
                PlayFabJSONData.Catalog[i].DisplayName = weaponsData.weapons[i].textname;
                PlayFabJSONData.Catalog[i].Description = weaponsData.weapons[i].textdescription;

                // Stats go into CustomData as a nested JSON string whose fields are all strings.
                // UpdateDatabaseByPlayFabData reads the same fields back.
                JSONWeaponCustomDataPlayFab tempCustomData = new JSONWeaponCustomDataPlayFab();
                tempCustomData.speed = weaponsData.weapons[i].speed.ToString(numberFormat);
                tempCustomData.accuracy = weaponsData.weapons[i].accuracy.ToString(numberFormat);
                tempCustomData.attackPrepare = weaponsData.weapons[i].attackPrepare.ToString(numberFormat);
                tempCustomData.reloadtime = weaponsData.weapons[i].reloadtime.ToString(numberFormat);
                tempCustomData.damage = weaponsData.weapons[i].damage.ToString(numberFormat);
                tempCustomData.magsize = weaponsData.weapons[i].magsize.ToString(numberFormat);
                tempCustomData.bulletsmax = weaponsData.weapons[i].bulletsmax.ToString(numberFormat);
                tempCustomData.pellets = weaponsData.weapons[i].pellets.ToString(numberFormat);
                tempCustomData.critmult = weaponsData.weapons[i].critmult.ToString(numberFormat);
                tempCustomData.critchance = weaponsData.weapons[i].critchance.ToString(numberFormat);
                tempCustomData.range = weaponsData.weapons[i].range.ToString(numberFormat);
                tempCustomData.minrange = weaponsData.weapons[i].minrange.ToString(numberFormat);
                tempCustomData.maxrange = weaponsData.weapons[i].maxrange.ToString(numberFormat);

                PlayFabJSONData.Catalog[i].CustomData = JsonUtility.ToJson(tempCustomData).ToString(numberFormat);
            }

            string convertedJSONData = JsonUtility.ToJson(PlayFabJSONData).ToString(numberFormat);

            using (var fileStream = new FileStream(filePath, FileMode.Create))
            using (var writer = new StreamWriter(fileStream))
            {
                writer.Write(convertedJSONData);
            }
        }

        /// <summary>
        /// Tries the "." decimal format first, then en-US, then the current culture, and falls back to
        /// defaultValue if all three fail. NumberStyles.Any also accepts group separators and
        /// currency signs.
        /// </summary>
        public float GetFloat(string value, float defaultValue)
        {
            float floatVal;
            // For example, "2.5" succeeds on the first try. Because ',' is the group separator and
            // group positions are not checked, "1,5" also succeeds on the first try, as 15. Later
            // cultures are tried only for text the first format rejects.
            bool success = float.TryParse(value, NumberStyles.Any, numberFormat, out floatVal);
            if (!success)
                success = float.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out floatVal);
            if (!success)
                success = float.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out floatVal);
            if (!success)
                floatVal = defaultValue;
            return floatVal;
        }

        /// <summary>
        /// Overwrites the numeric stats of each local weapon that has a catalog item with the same
        /// ItemId. Weapons without one keep their file values, and fields outside CustomData, such
        /// as powerLevel or the text fields, are never changed. Does nothing if the catalog has not
        /// been fetched.
        /// </summary>
        public void UpdateDatabaseByPlayFabData()
        {
            if (PlayFabTesting.instance.catalogWeapons == null)
            {
                return;
            }

            foreach (JSONWeapon weapon in weaponsData.weapons)
            {
                foreach (CatalogItem catalog in PlayFabTesting.instance.catalogWeapons.Catalog)
                {
                    if (catalog.ItemId.Equals(weapon.name))
                    {
                        JSONWeaponCustomDataPlayFab CustomData = new JSONWeaponCustomDataPlayFab();

                        CustomData = JsonUtility.FromJson<JSONWeaponCustomDataPlayFab>(catalog.CustomData);

                        // Floats that fail to parse become 0.
                        weapon.speed = GetFloat(CustomData.speed, 0.0f);
                        weapon.accuracy = GetFloat(CustomData.accuracy, 0.0f);
                        weapon.attackPrepare = GetFloat(CustomData.attackPrepare, 0.0f);
                        weapon.reloadtime = GetFloat(CustomData.reloadtime, 0.0f);
                        weapon.damage = GetFloat(CustomData.damage, 0.0f);
                        weapon.range = GetFloat(CustomData.range, 0.0f);
                        weapon.minrange = GetFloat(CustomData.minrange, 0.0f);
                        weapon.maxrange = GetFloat(CustomData.maxrange, 0.0f);

                        // On failure, int.TryParse writes 0 into the field. It parses with the
                        // current culture, unlike GetFloat: "30" gives 30 and "abc" gives 0.
                        int.TryParse(CustomData.magsize, out weapon.magsize);
                        int.TryParse(CustomData.bulletsmax, out weapon.bulletsmax);
                        int.TryParse(CustomData.pellets, out weapon.pellets);

                        weapon.critmult = GetFloat(CustomData.critmult, 0.0f);
                        weapon.critchance = GetFloat(CustomData.critchance, 0.0f);


                        break;
                    }
                }
            }

        }

    }

    /// <summary>
    /// Root shape JsonUtility expects for a weapon file: a single array named weapons.
    /// </summary>
    [System.Serializable]
    public class JSONWeaponsData
    {
        public JSONWeapon[] weapons;
    }

    /// <summary>
    /// JsonUtility fills public fields by matching JSON key names, so renaming a field stops that
    /// value from being read. Only the numeric stats written in SendWeaponDataToPlayFab round-trip
    /// through PlayFab.
    /// </summary>
    [System.Serializable]
    public class JSONWeapon
    {
        /// <summary>
        /// Defaults to empty, so the fallback weapon from GetWeaponData still has a non-null name.
        /// </summary>
        public string name = string.Empty;
        public int type;
        public string w_class;

        public float accuracy;
        public float attackPrepare;
        public float speed;
        public float reloadpersec;
        public float rps; // shots per second

        public float reloadtime;
        public float range;
        public float maxrange;
        public float minrange;
        public float damage;
        public int magsize;
        public float critmult;
        public float critchance;
        public int bulletsmax;
        public int pellets;

        public string fmodeventshootlocal;
        public string fmodeventshootenemy;
        public string fmodeventshoototherplayer;
        public string fmodeventcock;
        public string fmodeventmagin;
        public string fmodeventmagout;

        public string textname;
        public string textdescription;

        public string itemclass;

        public int creditprice;
        public int cyberiumprice;

        public int powerLevel;
    }
}
