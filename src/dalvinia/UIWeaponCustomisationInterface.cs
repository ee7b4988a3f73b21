/*
 * Drives the panel for recolouring one inventory item, either a weapon in one of three viewports
 * or the character seen from one of three camera poses. CustomizeWeapon is the entry point: it
 * records the item id, shows the matching viewport or moves the shared camera, and fills four
 * colour slots from the item's saved colour string. Colour buttons open a picker whose callbacks
 * overwrite single slots. SaveColors joins the four slots back into the same comma-separated
 * format and sends them with the item id, passing ColorsChanged as the callback. Disabling the
 * panel puts the camera back at its default pose.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

namespace dalvinia
{
    public class UIWeaponCustomisationInterface : MonoBehaviour
    {
        public Weapon selectedWeapon;

        /// <summary>
        /// This id is passed to the save call, so CustomizeWeapon must set it before SaveColors
        /// runs.
        /// </summary>
        public string selectedWeaponID;

        public TextMeshProUGUI weaponNameText;

        public GameObject primaryViewport;
        public GameObject secondaryViewport;
        public GameObject meleeViewport;
        public GameObject characterViewport;

        public Image colorButton1Image;
        public Image colorButton2Image;
        public Image colorButton3Image;
        public Image colorButton4Image;

        /// <summary>
        /// Each field holds one slot as "pallete:index", or null when the slot has neither a saved
        /// nor a picked colour; slot order matches the comma positions in the saved string.
        /// </summary>
        string color1PalleteAndIndex;
        string color2PalleteAndIndex;
        string color3PalleteAndIndex;
        string color4PalleteAndIndex;

        public GameObject weaponSelectionObject;

        public UIWeaponSelectionInterface uiWeaponSelectionInterface;

        /// <summary>
        /// This is the camera that actually moves; the numbered transforms are only poses copied
        /// onto it, 0 being the default view and 1 to 3 the poses for slots 3 to 5.
        /// </summary>
        public Transform characterCameraTransform;
        public Transform characterCameraTransform0;
        public Transform characterCameraTransform1;
        public Transform characterCameraTransform2;
        public Transform characterCameraTransform3;


        public void OnEnable()
        {
            if (weaponSelectionObject)
            {
                weaponSelectionObject.SetActive(true);
            }
        }

        public void OnDisable()
        {
            // Runs however the panel gets disabled, so closing it puts the camera back on the
            // default pose after a character close-up.
            ReturnToCharacterView();
        }

        /// <summary>
        /// Customises the weapon.
        /// </summary>
        /// <param name="_inventoryID">Inventory item identifier.</param>
        /// <param name="weapon">Weapon.</param>
        /// <param name="slot">Slot. 0 primary, 1 secondary, 2 melee, 3 to 5 character views.</param>
        /// <param name="weaponName">Weapon name.</param>
        /// <param name="colors">Colors as comma separated pallete:index pairs.</param>
        public void CustomizeWeapon(string _inventoryID, Weapon weapon, int slot, string weaponName, string colors)
        {
            selectedWeaponID = _inventoryID;

            selectedWeapon = weapon;

            if (weaponNameText)
            {
                weaponNameText.text = weaponName;
            }

            // All four viewports are hidden first so that only the one for this slot remains; a
            // slot outside 0 to 5 leaves all of them hidden and the camera where it was.
            primaryViewport.SetActive(false);
            secondaryViewport.SetActive(false);
            meleeViewport.SetActive(false);
            characterViewport.SetActive(false);

            // Weapon slots 0 to 2 do not touch the camera, so it keeps whatever pose it already
            // had.
            if (slot == 0)
            {
                primaryViewport.SetActive(true);
            }
            else if (slot == 1)
            {
                secondaryViewport.SetActive(true);
            }
            else if (slot == 2)
            {
                meleeViewport.SetActive(true);
            }
            else if (slot == 3)
            {
                //we are customising character
                //change camera position.
                characterCameraTransform.position = characterCameraTransform1.position;
                characterCameraTransform.rotation = characterCameraTransform1.rotation;
                characterViewport.SetActive(true);
            }
            else if (slot == 4)
            {
                //we are customising character
                //change camera position.
                characterCameraTransform.position = characterCameraTransform2.position;
                characterCameraTransform.rotation = characterCameraTransform2.rotation;
                characterViewport.SetActive(true);
            }
            else if(slot == 5)
            {
                //we are customising character
                //change camera position.
                characterCameraTransform.position = characterCameraTransform3.position;
                characterCameraTransform.rotation = characterCameraTransform3.rotation;
                characterViewport.SetActive(true);
            }

            // LoadColors sets the button images and the saved pallete:index pairs, so an unpicked
            // colour is saved as it was.
            LoadColors(colors);
        }


        public void ReturnToCharacterView()
        {
            characterCameraTransform.position = characterCameraTransform0.position;
            characterCameraTransform.rotation = characterCameraTransform0.rotation;
        }


        public void LoadColors(string colors)
        {
            // The slots are cleared first so that colours from the previously customised item
            // cannot carry into this item's save.
            color1PalleteAndIndex = color2PalleteAndIndex = color3PalleteAndIndex = color4PalleteAndIndex = null;
            if (colors == null || colors.Length == 0)
            {
                return;
            }

            // Split keeps empty entries and they still advance index, so position decides the
            // slot: "a:1,,b:2" fills slot 1 with a:1 and slot 3 with b:2, leaves slots 2 and 4
            // null, and SaveColors would send "a:1,,b:2,".
            string[] colorslist = colors.Split(',');

            int index = 0;

            foreach (string color in colorslist)
            {
                if (color.Length > 0)
                {
                    String[] colorSplit = color.Split(':');

                    // An entry without exactly one colon is skipped but still uses up its
                    // position, and entries past the fourth are ignored.
                    if (colorSplit.Length == 2)
                    {
                        if (index == 0)
                        {
                            // Only the pallete and index parts go to the colour lookup, while the
                            // whole entry text is stored unchanged so it is saved back exactly as
                            // it was read.
                            colorButton1Image.color = PhotonChatClient.instance.colorPalletesDatabase.GetColorFor(colorSplit[0], colorSplit[1]);
                            color1PalleteAndIndex = color;
                        }
                        else if (index == 1)
                        {
                            colorButton2Image.color = PhotonChatClient.instance.colorPalletesDatabase.GetColorFor(colorSplit[0], colorSplit[1]);
                            color2PalleteAndIndex = color;
                        }
                        else if (index == 2)
                        {
                            colorButton3Image.color = PhotonChatClient.instance.colorPalletesDatabase.GetColorFor(colorSplit[0], colorSplit[1]);
                            color3PalleteAndIndex = color;
                        }
                        else if (index == 3)
                        {
                            colorButton4Image.color = PhotonChatClient.instance.colorPalletesDatabase.GetColorFor(colorSplit[0], colorSplit[1]);
                            color4PalleteAndIndex = color;
                        }
                    }
                }

                index += 1;
            }
        }


        public void ChangeColor1()
        {
            // The matching ColorSelected method is passed as the callback, so a choice from the
            // picker lands in slot 1; the other three buttons follow the same pattern.
            PhotonChatClient.instance.colorPalletesDatabase.OpenColorSelection(ColorSelected1);
        }

        public void ColorSelected1(Color _color, string pallete, string index)
        {
            colorButton1Image.color = _color;
            // Stored in the same pallete:index form that LoadColors reads, so saving and then
            // loading again restores this pick.
            color1PalleteAndIndex = pallete + ":" + index;
        }

        public void ChangeColor2()
        {
            PhotonChatClient.instance.colorPalletesDatabase.OpenColorSelection(ColorSelected2);
        }

        public void ColorSelected2(Color _color, string pallete, string index)
        {
            colorButton2Image.color = _color;
            color2PalleteAndIndex = pallete + ":" + index;
        }

        public void ChangeColor3()
        {
            PhotonChatClient.instance.colorPalletesDatabase.OpenColorSelection(ColorSelected3);
        }

        public void ColorSelected3(Color _color, string pallete, string index)
        {
            colorButton3Image.color = _color;
            color3PalleteAndIndex = pallete + ":" + index;
        }

        public void ChangeColor4()
        {
            PhotonChatClient.instance.colorPalletesDatabase.OpenColorSelection(ColorSelected4);
        }

        public void ColorSelected4(Color _color, string pallete, string index)
        {
            colorButton4Image.color = _color;
            color4PalleteAndIndex = pallete + ":" + index;
        }



        public void SaveColors()
        {
            //Build the string to send to server

            string colorsToSave = color1PalleteAndIndex + "," + color2PalleteAndIndex + "," + color3PalleteAndIndex + "," + color4PalleteAndIndex;

            // A slot neither saved nor picked is null and concatenates as empty. For example, if
            // only colour 2 was picked on a weapon with no saved colours, this sends ",p:3,,".
            PlayFabTesting.instance.ChangeWeaponColors(selectedWeaponID, colorsToSave, ColorsChanged);

        }



        public void ColorsChanged()
        {
            // If no selection interface is assigned, the colours have still been sent, but nothing
            // is refreshed here.
            if (uiWeaponSelectionInterface)
            {
                uiWeaponSelectionInterface.ChangeDisplayType(true);
            }


        }
    }
}
