/*
 * Drives the map selection panel. ShowMapDescription stores the chosen id and fills the texts from
 * the matching MapLocation. It colors the power text by how the location's minimum power compares
 * with the player's, and hides both start buttons when that minimum is far above. StartMap and
 * StartMapNew look up the stored id again and pass its real name to GoToBattleZone with false or
 * true.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using Object = UnityEngine.Object;

namespace dalvinia
{
public class MapInterfaceUI : MonoBehaviour
{
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI descriptionText;
    public TextMeshProUGUI powerLevelsText;
    public MapLocation[] locations;
    public GameObject mapSelectionUI;

    public string selectedMapID;


    public TextMeshProUGUI powerText;

    public GameObject buttonStartLocation1;
    public GameObject buttonStartLocation2;

    [System.Serializable]
    public struct MapLocation
    {
        public string mapID;
        public string mapRealName;
        public string DescriptionName;
        public string DescriptionText;
        public LevelGenerator levelGeneratorFromLocation;
    }

    /// <summary>
    /// Returns the first location whose mapID matches. An unknown id yields a value with an empty
    /// mapID and null in the other strings, which callers test by length.
    /// </summary>
    public MapLocation GetLocationByID(string id)
    {
        foreach (MapLocation _location in locations)
        {
            if(_location.mapID.Equals(id))
            {
                return _location;
            }
        }

        return new MapLocation()
        {
            mapID = string.Empty
        };
    }

    public void StartMap()
    {
        MapLocation location = GetLocationByID(selectedMapID);
        PhotonGameManager.instance.GoToBattleZone(location.mapRealName, false);
    }

    public void StartMapNew()
    {
        PhotonGameManager.instance.GoToBattleZone(GetLocationByID(selectedMapID).mapRealName, true);
    }

    public void ShowMapDescription(string mapID)
    {
        // The id is stored before validation, so an unknown id still replaces the selection that
        // the start methods use.
        selectedMapID = mapID;
        MapLocation location = GetLocationByID(selectedMapID);

        if (location.mapID.Length == 0)
        {
            return;
        }

        mapSelectionUI.SetActive(true);

        nameText.text = location.DescriptionName;
        descriptionText.text = location.DescriptionText;
        // Without a level generator the range defaults to 1 to 100, and the text then shows the
        // minimum.
        int minPower =1, maxPower=100;

        if (location.levelGeneratorFromLocation)
        {
            minPower = location.levelGeneratorFromLocation.levelPowerMin;
            maxPower = location.levelGeneratorFromLocation.levelPowerMax;
            if (minPower <= 0)
                minPower = 1;
        }
        int shownPower = location.levelGeneratorFromLocation ? location.levelGeneratorFromLocation.levelPower : minPower;
        powerLevelsText.text = shownPower + " (max:"+ maxPower+ ")";
        // The buttons are shown again first, so an earlier red tier does not leave them hidden.
        buttonStartLocation1.SetActive(true);
        buttonStartLocation2.SetActive(true);
        // Color tiers, for example with player power 10 and gap 5: a minimum of 20 or more is red
        // and hides the buttons; 15 to 19 is orange-red; 10 to 14 is orange. Below 10 is green, or
        // white when the whole range is below the player's power.
        if(minPower >= (PlayerInventoryRoom.instance.powerLevel + PhotonGameManager.instance.parameters.powerLevelMaxGap * 2))
        { 
            powerLevelsText.color = Color.red;
            buttonStartLocation1.SetActive(false);
            buttonStartLocation2.SetActive(false);
        }
        else if(minPower >= (PlayerInventoryRoom.instance.powerLevel + PhotonGameManager.instance.parameters.powerLevelMaxGap))
        {
            powerLevelsText.color = new Color(1, 0.2f, 0);

        }else if(minPower >=  PlayerInventoryRoom.instance.powerLevel)
        {
            powerLevelsText.color = new Color(1, 0.55f, 0.15f);
        }
        else
        {
            if (maxPower < PlayerInventoryRoom.instance.powerLevel)
            {
                powerLevelsText.color = Color.white;
            }
            else
            {
                powerLevelsText.color = Color.green;
            }
        }

    }

    void OnEnable()
    {
        // Refreshes the player's power text each time the panel is enabled.
        powerText.text = PlayerInventoryRoom.instance.powerLevel.ToString();
    }

}
}
