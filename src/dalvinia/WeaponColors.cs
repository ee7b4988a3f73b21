/*
 * Turns a comma-separated color string for one weapon slot into colors on a skin combiner.
 * LoadColors applies any string it is passed, then finds the owner's entry in the shared game
 * manager's player stats and applies that slot's string. ColorsLoaded stores the string and
 * ApplyColors parses it, writes the colors by position and calls Combine.
 */
using UnityEngine;
using ExitGames.Client.Photon;

namespace dalvinia
{
   public class WeaponColors : MonoBehaviour
   {
      /////////////////// VARIABLES
      ////////////////////////////////////////////////
      public EWeaponSlot weaponSlot;
      public CharacterStats characterStats;
      /// <summary>
      /// Holds the last string applied, as "first:second" pairs separated by commas; ApplyColors
      /// reads only this field.
      /// </summary>
      public string colorsString;
      public Renderer[] weaponMeshRenderers;
      public PhotonView view;
      /// <summary>
      /// Receives one color per comma entry, by position, and is then recombined.
      /// </summary>
      public SkinCombiner weaponSkinCombiner;

      /////////////////// PUBLIC METHODS
      ////////////////////////////////////////////////
      public void LoadColors(CharacterStats _characterStats, string _colorsString = "")
      {
         if (_characterStats == null || _characterStats.photonView == null)
         {
            return;
         }
         characterStats = _characterStats;

         //IF COLORS ARE NOT EMPTY THEN APPLY THEM. IF ARE EMPTY THEM LOAD THEM FROM THE SERVER NOT INVENTORY
         if (_colorsString != null && _colorsString.Length > 0)
         {
            // Applied now, so the weapon shows these colors even if no stats entry matches the
            // owner.
            ColorsLoaded(_colorsString);
         }


         // A matching stats entry overrides any string passed in, and its colors are applied
         // inside that match.
         if (PhotonGameManager.instance && PhotonGameManager.instance.playersStats.Count > 0 && characterStats)
         {
            foreach (var s in PhotonGameManager.instance.playersStats)
            {
               if (s != null && s.name.Equals(_characterStats.photonView.owner.NickName))
               {
                  // For any other slot colorsString is left as it was, so the previously applied
                  // string is applied again.
                  if (weaponSlot == EWeaponSlot.mainHand)
                  {
                     colorsString = s.mainHandColors;
                  }
                  else if (weaponSlot == EWeaponSlot.offHand)
                  {
                     colorsString = s.offHandColors;
                  }
                  else if (weaponSlot == EWeaponSlot.melee)
                  {
                     colorsString = s.meleeColors;
                  }

                  //APPLY THE COLORS
                  ColorsLoaded(colorsString);
                  // Only the first entry with the owner's name is used.
                  break;
               }
            }
         }
      }

      /////////////////// PUBLIC METHODS
      ////////////////////////////////////////////////
      public void ColorsLoaded(string _colorsString)
      {
         colorsString = _colorsString;
         ApplyColors();
      }

      /////////////////// PUBLIC METHODS
      ////////////////////////////////////////////////
      public void ApplyColors()
      {
         //CHECK IF THERE ARE COLORS DATA THEN APPLY THEM TO WEAPON

         if (colorsString == null || colorsString.Length == 0)
         {
            return;
         }

         string[] colorsStringSplit = colorsString.Split(',');
         // Counts every comma entry, empty or malformed ones included, so each entry keeps its own
         // position: "a:1,,b:2" fills colors[0] and colors[2].
         int i = 0;
         foreach (string colorId in colorsStringSplit)
         {
            if (colorId.Length > 0)
            {
               string[] colorStringSplit = colorId.Split(':');

               // Entries with no colon or with more than one, such as "a:b:c", are skipped.
               if (colorStringSplit.Length == 2)
               {
                  //IF CLIENT DOES NOT HAVE ANY COLORS PALLETES THEN SET THEM TO LOCAL

                  if (PhotonChatClient.instance && !PhotonChatClient.instance.colorPalletesDatabase)
                  {
                     // Fills a missing palette database from the inventory room's palette; this
                     // check runs for every valid entry.
                     PhotonChatClient.instance.colorPalletesDatabase = PlayerInventoryRoom.instance.colorsPallete;
                  }

                  if (PhotonChatClient.instance && PhotonChatClient.instance.colorPalletesDatabase)
                  {
                     var color = PhotonChatClient.instance.colorPalletesDatabase.GetColorFor(colorStringSplit[0], colorStringSplit[1]);

                     // Entries past the end of the combiner's colors array are dropped.
                     if (weaponSkinCombiner && weaponSkinCombiner.colors.Length > i)
                     {
                        weaponSkinCombiner.colors[i] = color;
                     }
                  }

               }
            }
            i++;
         }

         if (weaponSkinCombiner)
         {
            weaponSkinCombiner.Combine();
         }
      }
   }
}
