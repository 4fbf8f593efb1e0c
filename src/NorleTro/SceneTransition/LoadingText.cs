/*
 * Animates a localized loading label whose dot count cycles 1, 2, 3, 0, redrawn every 0.3 unscaled
 * seconds.
 */
using BraraRel.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace NorleTro.SceneTransition
{
	public class LoadingText : MonoBehaviour
	{
		private float lastUpdate;
		private int numElipses = 1;

		private void Update()
		{
			// Unscaled time keeps the dots moving even when Time.timeScale is zero.
			if (lastUpdate == 0f || Time.unscaledTime > lastUpdate + .3f)
			{
				string txt = LocalizeBase.GetLocalizedString("loading");
				for (int i = 0; i < numElipses; i++)
				{
					txt += ".";
				}
				GetComponent<Text>().text = txt;
				numElipses = numElipses == 3 ? 0 : numElipses + 1;
				lastUpdate = Time.unscaledTime;
			}
		}
	}
}
