/*
 * Builds a color picker from named palettes. Start creates one button per palette and shows the
 * palette named "c". Clicking a palette button rebuilds the swatch grid for that palette. Clicking
 * a swatch passes its color, palette name and index string to the delegate given to
 * OpenColorSelection, then closes the picker. GetColorFor turns a stored palette name and index
 * back into a color.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace dalvinia
{
    public class ColorPalletesDatabase : MonoBehaviour
    {

        [System.Serializable]
        public struct ColorPalletesDatabaseItem
        {
            public string name;
            public string longName;
            public Color[] colors;
        }
        public ColorPalletesDatabaseItem[] palletes;
        public Transform palletesButtonsTransform;
        public GameObject palletesButtonsPrefab;
        public Transform colorsTransform;
        public GameObject colorsPrefab;

        public delegate void D_Color(Color _color, string pallete, string index);
        /// <summary>
        /// Callback set by the latest OpenColorSelection call; when it is null, a selection just
        /// closes the picker.
        /// </summary>
        D_Color colorSelectedDelegate;
        public GameObject ColorSelectionUI;


        // Start is called before the first frame update
        void Start()
        {
            LoadPalleteButtons();
            LoadPallete("c");
        }

        public void OpenColorSelection(D_Color _colorSelectedDelegate = null)
        {
            // Replaces any earlier callback, so only the most recent caller is notified.
            colorSelectedDelegate = _colorSelectedDelegate;
            ColorSelectionUI.SetActive(true);

        }

        public void LoadPalleteButtons()
        {

            foreach (Transform child in palletesButtonsTransform)
            {
                // Destroy is deferred to the end of the frame, so the old buttons still exist
                // until the new ones have been added.
                Destroy(child.gameObject);
            }


            foreach (ColorPalletesDatabaseItem pallete in palletes)
            {
                GameObject palleteButton = Instantiate(palletesButtonsPrefab, palletesButtonsTransform);
                ColorPalleteButton colorPalleteButton = palleteButton.GetComponent<ColorPalleteButton>();
                if (colorPalleteButton)
                {
                    colorPalleteButton.text.text = pallete.longName;
                    // Each lambda captures its own iteration's palette, so a button loads the
                    // palette it is labeled with.
                    colorPalleteButton.button.onClick.AddListener(() =>
                    {
                        LoadPallete(pallete.name);
                    });
                }

            }

        }

        public void LoadPallete(string _name)
        {

            foreach (Transform child in colorsTransform)
            {
                Destroy(child.gameObject);
            }

            foreach (ColorPalletesDatabaseItem pallete in palletes)
            {
                // Every palette with a matching name adds its swatches, so duplicate names show
                // combined sets, and an unknown name leaves the grid empty.
                if (pallete.name.Equals(_name))
                {
                    for (int i = 0; i < pallete.colors.Length; i++)
                    {
                        // Copied into a fresh local on each iteration, so each swatch's listener
                        // reports its own index rather than the final loop value.
                        string index = i.ToString();
                        GameObject colorButton = Instantiate(colorsPrefab, colorsTransform);
                        ColorSelectorButtonUI colorButtonUI = colorButton.GetComponent<ColorSelectorButtonUI>();
                        if (colorButtonUI)
                        {
                            colorButtonUI.image.color = pallete.colors[i];
                            colorButtonUI.button.onClick.AddListener(() =>
                            {
                                // Sends the image's color as it is at click time, not a stored
                                // copy.
                                ColorButtonClicked(colorButtonUI.image.color, pallete.name, index);
                            });
                        }
                    }

                }
            }
        }

        public Color GetColorFor(string pallete_name, string index)
        {
            // int.Parse throws on text that is not a whole number; the range check below covers
            // only numeric input.
            int idx = int.Parse(index);
            foreach (ColorPalletesDatabaseItem pallete in palletes)
            {

                // The first palette with the given name and a valid index wins. For example, index
                // "3" on a four-color palette returns colors[3], while "4" falls through to black.
                if (pallete.name.Equals(pallete_name) && idx >= 0 && pallete.colors.Length > idx)
                {
                    return pallete.colors[idx];
                }
            }
            return Color.black;
        }

        public void ColorButtonClicked(Color _color, string pallete, string index)
        {
            Debug.Log(index);
            if (colorSelectedDelegate != null)
            {
                colorSelectedDelegate(_color, pallete, index);
            }
            ColorSelectionUI.SetActive(false);
        }



    }
}
