/*
 * Controls one party slot's look. It switches a fixed-height rect between a narrow size with name
 * and power hidden and a wide size with them shown. Bars and avatar are shown one at a time, and
 * the health bar is sized from a percentage.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace dalvinia {
	public class PartyMember : MonoBehaviour {

		public TextMeshProUGUI nameText;
		public TextMeshProUGUI powerText;

		public GameObject playerBars;
		public GameObject playerAvatar;
		public Image playerIconImage;

		public float height;
		public float smallSize;
		public float bigSize;

		public Vector2 healthBarBaseSize;
		public RectTransform rectHealthBarRect;
		public RectTransform rect;

		public bool startWithBars = false;

		/// <summary>
		/// Each slot starts narrow, with bars or avatar chosen by startWithBars.
		/// </summary>
		void Start() {
			ToSmallSize();

			if (startWithBars) ShowBars();
			else HideBars();
		}

		public void ToSmallSize() {
			rect.sizeDelta = new Vector2(smallSize, height);
			nameText.gameObject.SetActive(false);
			powerText.gameObject.SetActive(false);
		}

		public void ToFullSize() {
			rect.sizeDelta = new Vector2(bigSize, height);
			nameText.gameObject.SetActive(true);
			powerText.gameObject.SetActive(true);
		}

		public void ShowBars() {
			playerBars.SetActive(true);
			playerAvatar.SetActive(false);
		}

		public void HideBars() {
			playerBars.SetActive(false);
			playerAvatar.SetActive(true);
		}

		public string GetName() {
			return nameText.text;
		}
		public void SetName(string name) {
			nameText.text = name;
		}

		public string GetPower() {
			return powerText.text;
		}
		public void SetPower(string power) {
			powerText.text = power;
		}

		public void SetHealth(float percent) {
			// The right edge goes from -48 at 0% through -23.5 at 50% to 1 at 100%. The top offset
			// stays 5.
			rectHealthBarRect.offsetMax = new Vector2(-49 + 0.49f * percent + 1f, 5f);
		}

		public void SetImageSprite(Sprite ic) {
			playerIconImage.sprite = ic;
		}
	}
}
