/*
 * Drives a dialog with Animator triggers: Open activates the object before triggering, Close only
 * triggers, Closed deactivates it, and CaptureBackground captures a child image.
 */
using UnityEngine;

namespace Coffee.UIExtensions
{
	public class Demo_UIEffectDialog : MonoBehaviour
	{
		public void Open()
		{
			gameObject.SetActive(true);
			GetComponent<Animator>().SetTrigger("Open");
		}

		public void Close()
		{
			GetComponent<Animator>().SetTrigger("Close");
		}

		public void Closed()
		{
			gameObject.SetActive(false);
		}

		public void CaptureBackground()
		{
			GetComponentInChildren<UIEffectCapturedImage>().Capture();
		}
	}
}
