/*
 * Edits and saves four character colours, each kept both as its button image colour and as
 * "palette:index" text. LoadSaved shows the sync overlay and asks PlayFabTesting for the stored
 * string; SavedColorsLoad hides the overlay, fills the buttons in order and passes the raw string
 * to characterColors. Each ChangeColor opens the palette picker with its matching ColorSelected
 * callback. SaveColors joins the four texts with commas, applies the colours through
 * characterColors and sends the string, and After hides the overlay when the save returns.
 */
using UnityEngine;
using UnityEngine.UI;

namespace dalvinia
{
    public class UICharacterCustomisationInterface : MonoBehaviour
	{
        public GameObject characterViewport;

        public Image colorButton1Image;
        public Image colorButton2Image;
        public Image colorButton3Image;
        public Image colorButton4Image;

        /// <summary>
        /// Each holds "palette:index" as loaded or picked, and SaveColors joins them in this order.
        /// </summary>
        string color1PalleteAndIndex;
		string color2PalleteAndIndex;
		string color3PalleteAndIndex;
		string color4PalleteAndIndex;

        public CharacterColors characterColors;

        public GameObject weaponSelectionObject;

        /// <summary>
        /// The weapon selection object is visible only while this panel is enabled.
        /// </summary>
        public void OnEnable()
        {
            if(weaponSelectionObject)
                weaponSelectionObject.SetActive(true);
		}

		public void OnDisable()
		{
			if(weaponSelectionObject)
				weaponSelectionObject.SetActive(false);
		}

        void Start()
        {
            
        }

        public void LoadSaved()
        {
            PhotonGameManager.instance.ShowSyncUI(true);
            PlayFabTesting.instance.GetPlayerCharacterColors(SavedColorsLoad);
        }

        /// <summary>
        /// Null or empty input only hides the overlay, leaving the buttons and characterColors
        /// unchanged.
        /// </summary>
        public void SavedColorsLoad(string colors)
        {
            PhotonGameManager.instance.ShowSyncUI(false);

            if(colors == null || colors.Length == 0)
                return;

            // The palette database is taken from the colour selection object if not set yet,
            // before the GetColorFor calls below need it.
            if(!PhotonChatClient.instance.colorPalletesDatabase && UIMenuSingleton.instance.colorSelection)
                PhotonChatClient.instance.colorPalletesDatabase = UIMenuSingleton.instance.colorSelection.GetComponent<ColorPalletesDatabase>();

            // counter advances for every comma field, empty or malformed, so a field's position
            // picks its button: ",p:i,," sets button 2 only. Fields without exactly one ':' are
            // skipped, and fields past the fourth are ignored here.
            string[] split = colors.Split(',');
            int counter = 0;
            foreach (var s in split)
            {
                if(s.Length > 0)
                {
                    string[] split2 = s.Split(':');

                    if(split2.Length == 2)
                    {
                        if(counter == 0)
                        {
                            colorButton1Image.color = PhotonChatClient.instance.colorPalletesDatabase.GetColorFor(split2[0], split2[1]);
                            color1PalleteAndIndex = s;
                        }
                        else if(counter == 1)
                        {
                            colorButton2Image.color = PhotonChatClient.instance.colorPalletesDatabase.GetColorFor(split2[0], split2[1]);
                            color2PalleteAndIndex = s;
                        }
                        else if(counter == 2)
                        {
                            colorButton3Image.color = PhotonChatClient.instance.colorPalletesDatabase.GetColorFor(split2[0], split2[1]);
                            color3PalleteAndIndex = s;
                        }
                        else if(counter == 3)
                        {
                            colorButton4Image.color = PhotonChatClient.instance.colorPalletesDatabase.GetColorFor(split2[0], split2[1]);
                            color4PalleteAndIndex = s;
                        }
                    }
                }

                counter++;
            }

            // characterColors gets the whole original string, including fields that set no button.
            characterColors.ColorsLoaded(colors);
        }

        public void ChangeColor1()
        {
            PhotonChatClient.instance.colorPalletesDatabase.OpenColorSelection(ColorSelected1);
		}

		/// <summary>
		/// Stores the picked palette and index in the same "palette:index" form SavedColorsLoad
		/// parses, so saved picks reload onto the same buttons.
		/// </summary>
		public void ColorSelected1(Color _color, string pallete, string index)
		{
            colorButton1Image.color = _color;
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
            // Colours neither loaded nor picked are null and concatenate as empty, e.g. only colour
            // 2 set gives ",p:i,,".
            string cols = color1PalleteAndIndex + "," + color2PalleteAndIndex + "," + color3PalleteAndIndex + "," + color4PalleteAndIndex;

            // Colours are applied locally before the save request, which runs with the sync
            // overlay shown until After.
            characterColors.ApplyColors();

            PhotonGameManager.instance.ShowSyncUI(true);
            PlayFabTesting.instance.SetPlayerCharacterColors(cols, After);
		}

		public void After()
		{
			PhotonGameManager.instance.ShowSyncUI(false);
		}
	}
}
