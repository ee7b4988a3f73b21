/*
 * Enables the assigned RectMask2D at start, if there is one, and lets UI events change Unity's
 * global time scale.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Coffee.UIExtensions
{
	public class Demo_UIEffect : MonoBehaviour
	{
		[SerializeField] private RectMask2D mask;

		private void Start()
		{
			if (mask)
			{
				mask.enabled = true;
			}
		}

		public void SetTimeScale(float scale)
		{
			Time.timeScale = scale;
		}

	}
}
