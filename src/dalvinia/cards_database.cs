/*
 * Loads card stat tables from JSON text assets under Resources into one shared array, lets code
 * find a card by name, and moves stats between that array and a PlayFab catalogue. LoadCards
 * appends each loaded file to cardsData, and GetCardData and both catalogue methods read that same
 * array, so LoadCards must succeed before any of them runs. SendCardDataToPlayFab writes every
 * card as a catalogue entry to a JSON file, with each stat as text in CustomData, and
 * UpdateDatabaseByPlayFabData parses that text back into matching cards. Both directions share
 * numberFormat, so numbers keep a "." decimal mark whatever the machine's culture.
 */
using UnityEngine;
using System;
using System.IO;
using System.Globalization;

namespace dalvinia
{
    public class CardsDatabase : MonoBehaviour
    {
        /// <summary>
        /// The first CardsDatabase to run Awake becomes the shared instance.
        /// </summary>
        public static CardsDatabase  instance;
        /// <summary>
        /// A folder inside Resources; LoadCards joins it to the file name with a backslash.
        /// </summary>
        public string    filePath;
        /// <summary>
        /// Null until the first successful LoadCards, then the combined cards of every file loaded
        /// so far.
        /// </summary>
        JSONCardsData    cardsData;

        /// <summary>
        /// Fixed separators make 1.5f print as "1.5" on any culture, and the float parses below
        /// accept that form.
        /// </summary>
        NumberFormatInfo numberFormat = new NumberFormatInfo
        {
            NumberDecimalSeparator = ".",
            NumberGroupSeparator = ","
        };

        void Awake()
        {
            // Only the first instance is kept; for any later one, Destroy(this) removes just the
            // component and leaves its GameObject.
            if (!instance)
            {
                instance = this;
            }
            else
                Destroy(this);

 
            // The card table is loaded in Awake, ahead of the Start methods of other scripts in
            // the same scene.
            LoadCards("c"); 
        }

        public void LoadCards(string filename)
        {
            // Resources paths take no file extension; the result is null when no text asset exists
            // at that path.
            TextAsset cards_output = Resources.Load(filePath + "\\" + filename) as TextAsset;

            // When the file is missing, the error is logged and cardsData keeps whatever earlier
            // loads put there.
            if (cards_output == null)
            {
                Debug.LogError("cannot load resource file:" + filePath + "\\" + filename);
                return;
            }

            string json          = cards_output.ToString();
            // JsonUtility needs the file to match the shape of JSONCardsData, an object holding a
            // cards array.
            JSONCardsData  tmpcardsData = JsonUtility.FromJson<JSONCardsData>(json);

            // Appending copies the old cards first, then the new ones: 3 loaded cards plus a file
            // of 2 give a 5-card array in that order. Names are not merged, so a repeated name
            // appears twice and GetCardData returns the earlier one.
            if (cardsData != null)
            {
                JSONCard[] cardsNew;
                cardsNew = cardsData.cards;

                // The new array is sized for both sets before either set is copied in.
                cardsData.cards = new JSONCard[cardsNew.Length + tmpcardsData.cards.Length];
                for (int i = 0; i < cardsNew.Length; i++)
                {
                    cardsData.cards[i] = cardsNew[i];
                }

                int index = cardsNew.Length;
                for (int i = 0; i < tmpcardsData.cards.Length; i++)
                {
                    cardsData.cards[index + i] = tmpcardsData.cards[i];
                }
            }
            else
                cardsData = tmpcardsData;
        }

        /// <summary>
        /// A linear scan with exact, case-sensitive name matching; it returns the first match, or
        /// null when none is found.
        /// </summary>
        public JSONCard GetCardData(string name)
        {
            foreach(JSONCard card in cardsData.cards)
            {
                if(card.name.Equals(name))
                    return card;
            }

            return null;
        }

        /// <summary>
        /// Builds a catalogue from every loaded card and writes it as pretty-printed JSON to a file
        /// under Assets/Resources/params, a path resolved against the working directory.
        /// </summary>
        public void SendCardDataToPlayFab()
        {
            string fileFullPath = null;
            fileFullPath = "Assets/Resources/params/cards_playfab.json";

            JSONCardsDataPlayFab cardsDataPlayFab = new JSONCardsDataPlayFab();
            
            // The catalogue and each of its items carry the catalogue version "cards".
            cardsDataPlayFab.CatalogVersion = "cards";
            cardsDataPlayFab.Catalog = new JSONCardPlayFab[cardsData.cards.Length];

            // Every loaded card gets its own catalogue entry, in load order.
            for (int i=0;i<cardsData.cards.Length;i++)
            {
                cardsDataPlayFab.Catalog[i] = new JSONCardPlayFab();

                JSONWeaponCurrencyPlayFab currency = new JSONWeaponCurrencyPlayFab();

                // A price of zero or below is written as "0"; positive prices are written with
                // numberFormat.
                if (cardsData.cards[i].creditprice > 0)
                    currency.CR = cardsData.cards[i].creditprice.ToString(numberFormat);
                else
                    currency.CR = "0";

                if (cardsData.cards[i].cyberiumprice > 0)
                    currency.CB = cardsData.cards[i].cyberiumprice.ToString(numberFormat);
                else
                    currency.CB = "0";

                cardsDataPlayFab.Catalog[i].VirtualCurrencyPrices = currency;

                // The card name becomes ItemId, which UpdateDatabaseByPlayFabData later matches
                // against card.name.
                cardsDataPlayFab.Catalog[i].ItemId                = cardsData.cards[i].name;
                cardsDataPlayFab.Catalog[i].ItemClass             = cardsData.cards[i].itemclass;
                cardsDataPlayFab.Catalog[i].CatalogVersion        = "cards";
                cardsDataPlayFab.Catalog[i].DisplayName           = cardsData.cards[i].textname;
                cardsDataPlayFab.Catalog[i].Description           = cardsData.cards[i].textdescription;
                JSONCardCustomDataPlayFab cutomdata               = new JSONCardCustomDataPlayFab();

                // Every stat, integer or float, becomes text in the custom-data object.
                cutomdata.slottype       = cardsData.cards[i].slottype.ToString(numberFormat);
                cutomdata.quality        = cardsData.cards[i].quality.ToString(numberFormat);
                cutomdata.damage         = cardsData.cards[i].damage.ToString(numberFormat);
                cutomdata.attackspeed    = cardsData.cards[i].attackspeed.ToString(numberFormat);
                cutomdata.reloadspeed    = cardsData.cards[i].reloadspeed.ToString(numberFormat);
                cutomdata.magsize        = cardsData.cards[i].magsize.ToString(numberFormat);
                cutomdata.criticaldamage = cardsData.cards[i].criticaldamage.ToString(numberFormat);
                cutomdata.criticalchance = cardsData.cards[i].criticalchance.ToString(numberFormat);
                cutomdata.accuracy       = cardsData.cards[i].accuracy.ToString(numberFormat);
                cutomdata.ammo           = cardsData.cards[i].ammo.ToString(numberFormat);
                cutomdata.initialdamage  = cardsData.cards[i].initialdamage.ToString(numberFormat);
                cutomdata.tickdamage     = cardsData.cards[i].tickdamage.ToString(numberFormat);
                cutomdata.tickduration   = cardsData.cards[i].tickduration.ToString(numberFormat);
                cutomdata.effectchance   = cardsData.cards[i].effectchance.ToString(numberFormat);
                cutomdata.force          = cardsData.cards[i].force.ToString(numberFormat);
                cutomdata.radius         = cardsData.cards[i].radius.ToString(numberFormat);
                cutomdata.fire           = cardsData.cards[i].fire.ToString(numberFormat);
                cutomdata.cold           = cardsData.cards[i].cold.ToString(numberFormat);
                cutomdata.electro        = cardsData.cards[i].electro.ToString(numberFormat);
                cutomdata.firecold       = cardsData.cards[i].firecold.ToString(numberFormat);
                cutomdata.fireelectro    = cardsData.cards[i].fireelectro.ToString(numberFormat);
                cutomdata.coldelectro    = cardsData.cards[i].coldelectro.ToString(numberFormat);
                cutomdata.creditprice    = cardsData.cards[i].creditprice.ToString(numberFormat);
                // For string fields, ToString with a format provider returns the text unchanged.
                cutomdata.textname       = cardsData.cards[i].textname.ToString(numberFormat);
                cutomdata.textdescription = cardsData.cards[i].textdescription.ToString(numberFormat);
                cutomdata.shielddamage    = cardsData.cards[i].shielddamage.ToString(numberFormat);
                cutomdata.bodydamage      = cardsData.cards[i].bodydamage.ToString(numberFormat);
                cutomdata.piercedamage    = cardsData.cards[i].piercedamage.ToString(numberFormat);
                cutomdata.lowmagdamage    = cardsData.cards[i].lowmagdamage.ToString(numberFormat);
                cutomdata.fastreload      = cardsData.cards[i].fastreload.ToString(numberFormat);
                cutomdata.ammoregen       = cardsData.cards[i].ammoregen.ToString(numberFormat);
                cutomdata.pellets         = cardsData.cards[i].pellets.ToString(numberFormat);
                cutomdata.cyberiumprice   = cardsData.cards[i].cyberiumprice.ToString(numberFormat);
                cutomdata.duration        = cardsData.cards[i].duration.ToString(numberFormat);
                cutomdata.attackrange     = cardsData.cards[i].attackrange.ToString(numberFormat);

                // CustomData holds the stats as a nested JSON string, so it is stored escaped
                // inside the outer catalogue JSON.
                cardsDataPlayFab.Catalog[i].CustomData    = JsonUtility.ToJson(cutomdata, true).ToString(numberFormat);
            }

            string jsonDataCards = JsonUtility.ToJson(cardsDataPlayFab, true).ToString(numberFormat);;

            // FileMode.Create overwrites an existing file; disposing the writer flushes the text
            // before the stream closes.
            using (var stream = new FileStream(fileFullPath, FileMode.Create))
            {
                using (var writer = new StreamWriter(stream))
                {
                    writer.Write(jsonDataCards);
                }
            }
        }

        /// <summary>
        /// For each loaded card, finds the first catalogue entry whose ItemId equals the card's
        /// name and overwrites the card's stats from that entry's CustomData JSON; cards without an
        /// entry are left as they were.
        /// </summary>
        public void UpdateDatabaseByPlayFabData()
        {
            // The cards catalogue read below must be loaded first.
            if(PlayFabTesting.instance.catalogCards == null)
                return;
            
            // The nested loops compare each card with catalogue entries until a match is found, so
            // the work grows with cards times entries.
            foreach(JSONCard card in cardsData.cards)
            {
                foreach(PlayFab.ClientModels.CatalogItem cardplayFab in PlayFabTesting.instance.catalogCards.Catalog)
                {
                    if(cardplayFab.ItemId.Equals(card.name))
                    {
                        JSONCardCustomDataPlayFab weaponcutomdata = new JSONCardCustomDataPlayFab();
                        // CustomData is parsed back into the same string-field class that the
                        // export filled.
                        weaponcutomdata = JsonUtility.FromJson<JSONCardCustomDataPlayFab>(cardplayFab.CustomData);

                        // TryParse writes 0 on failure, so a key missing from CustomData, whose
                        // text is then empty or null, sets that stat to 0 instead of keeping its
                        // old value.
                        int.TryParse(weaponcutomdata.slottype,       out card.slottype);
                        // Integer fields use int.TryParse with the default style, so text such as
                        // "2.5" fails and gives 0, while the "2" written by the export reads back
                        // correctly.
                        int.TryParse(weaponcutomdata.quality,        out card.quality);
                        // The float parses use the same fixed "." decimal mark that the export
                        // writes.
                        float.TryParse(weaponcutomdata.damage,       NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.damage);
                        float.TryParse(weaponcutomdata.attackspeed,  NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.attackspeed);
                        float.TryParse(weaponcutomdata.reloadspeed,  NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.reloadspeed);
                        float.TryParse(weaponcutomdata.magsize,      NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.magsize);
                        float.TryParse(weaponcutomdata.criticaldamage, NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.criticaldamage);
                        float.TryParse(weaponcutomdata.criticalchance, NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.criticalchance);
                        float.TryParse(weaponcutomdata.accuracy,       NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.accuracy);
                        float.TryParse(weaponcutomdata.ammo,           NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.ammo);
                        float.TryParse(weaponcutomdata.initialdamage,  NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.initialdamage);
                        float.TryParse(weaponcutomdata.tickdamage,     NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.tickdamage);
                        float.TryParse(weaponcutomdata.tickduration,   NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.tickduration);
                        float.TryParse(weaponcutomdata.effectchance,   NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.effectchance);
                        float.TryParse(weaponcutomdata.force,          NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.force);
                        float.TryParse(weaponcutomdata.radius,         NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.radius);
                        // The element fields are integers and are parsed with int.TryParse, the
                        // same way as slottype and quality.
                        int.TryParse(weaponcutomdata.fire,             out card.fire);
                        int.TryParse(weaponcutomdata.cold,             out card.cold);
                        int.TryParse(weaponcutomdata.electro,          out card.electro);
                        int.TryParse(weaponcutomdata.firecold,         out card.firecold);
                        int.TryParse(weaponcutomdata.fireelectro,      out card.fireelectro);
                        int.TryParse(weaponcutomdata.coldelectro,      out card.coldelectro);
                        // Only creditprice is read back; cyberiumprice keeps the value from the
                        // local file.
                        int.TryParse(weaponcutomdata.creditprice,      out card.creditprice);
                        float.TryParse(weaponcutomdata.shielddamage,   NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.shielddamage);
                        float.TryParse(weaponcutomdata.bodydamage,     NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.bodydamage);
                        float.TryParse(weaponcutomdata.piercedamage,   NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.piercedamage);
                        float.TryParse(weaponcutomdata.lowmagdamage,   NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.lowmagdamage);
                        float.TryParse(weaponcutomdata.fastreload,     NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.fastreload);
                        float.TryParse(weaponcutomdata.ammoregen,      NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.ammoregen);
                        float.TryParse(weaponcutomdata.pellets,        NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.pellets);
                        float.TryParse(weaponcutomdata.duration,       NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.duration);
                        float.TryParse(weaponcutomdata.attackrange,    NumberStyles.Float | NumberStyles.AllowThousands, numberFormat, out card.attackrange);
                        weaponcutomdata.textname =             card.textname;
                        weaponcutomdata.textdescription =      card.textdescription;

                        // Stops at the first match, so a later entry with the same ItemId is
                        // ignored.
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The top-level shape of a card file: one object with a cards array.
    /// </summary>
    [System.Serializable]
    public class JSONCardsData
    {
        public JSONCard[] cards;
    }

    /// <summary>
    /// One card's stats; JsonUtility fills the fields whose names match keys in the card file.
    /// </summary>
    [System.Serializable]
    public class JSONCard
    {
        public string name                          = string.Empty;
        public int    slottype                            = 0;
        public int    quality                            = 0;

        public float  damage                        = 0f;
        public float  attackspeed                   = 0f;
        public float  reloadspeed                   = 0f;
        public float  magsize                       = 0f;
        public float  criticaldamage                = 0f;
        public float  criticalchance                = 0f;
        public float  accuracy                      = 0f;
        public float  ammo                          = 0f;

        public float  initialdamage                 = 0f;
        public float  tickdamage                    = 0f;
        public float  tickduration                  = 0f;
        public float  effectchance                  = 0f;
        public float  force                         = 0f;
        public float  radius                        = 0f;
        public float  duration                      = 0f;
        public int    fire                          = 0;
        public int    cold                          = 0;
        public int    electro                       = 0;
        public int    firecold                      = 0;
        public int    fireelectro                   = 0;
        public int    coldelectro                   = 0;
        public int    creditprice                   = 0;
        /// <summary>
        /// Exported both in VirtualCurrencyPrices and in CustomData, but only the local file sets
        /// it.
        /// </summary>
        public int    cyberiumprice                 = 0;

        public float  shielddamage                  = 0;
        public float  bodydamage                    = 0;
        public float  piercedamage                  = 0;
        public float  lowmagdamage                  = 0;
        public float  fastreload                    = 0;
        public float  ammoregen                     = 0;
        public float  pellets                       = 0;
        public float  attackrange                   = 0;

        public string textname                      = string.Empty;
        public string textdescription               = string.Empty;
        public string itemclass                     = string.Empty;
    }

    /// <summary>
    /// The shape written by SendCardDataToPlayFab: a version string and one entry per card.
    /// </summary>
    [System.Serializable]
    public class JSONCardsDataPlayFab
    {
        public string CatalogVersion;
        public JSONCardPlayFab[] Catalog;
    }

    [System.Serializable]
    public class JSONCardPlayFab
    {
        public string ItemId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public string Description;
        /// <summary>
        /// Holds the stat object serialized as JSON text, not as a nested object.
        /// </summary>
        public string CustomData;
        public JSONWeaponCurrencyPlayFab VirtualCurrencyPrices;
    }

    /// <summary>
    /// Every stat is a string, so the catalogue stores numbers as text written with numberFormat
    /// and parsed back by UpdateDatabaseByPlayFabData.
    /// </summary>
    [System.Serializable]
    public class JSONCardCustomDataPlayFab
    {
        public string slottype;
        public string quality;

        public string damage;
        public string attackspeed;
        public string reloadspeed;
        public string magsize;
        public string criticaldamage;
        public string criticalchance;
        public string accuracy;
        public string ammo;

        public string initialdamage;
        public string tickdamage;
        public string tickduration;
        public string effectchance;
        public string force;
        public string radius;
        public string fire;
        public string cold;
        public string electro;
        public string firecold;
        public string fireelectro;
        public string coldelectro;
        public string creditprice;
        public string textname;
        public string textdescription;
        public string duration          = string.Empty;
        public string shielddamage;
        public string bodydamage;
        public string piercedamage;
        public string lowmagdamage;
        public string fastreload;
        public string ammoregen;
        public string pellets;
        public string cyberiumprice;
        public string attackrange       = "0";
    }
}
