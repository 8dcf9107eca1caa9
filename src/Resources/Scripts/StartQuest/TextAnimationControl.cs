/*
 * Fades a TextMeshPro intro text in and out between lines taken from StartQuestTextSource. A click
 * on the black panel fades the current line out over one second, swaps in the next line and fades
 * it in over three seconds. Clicks made during a fade are remembered and replayed once it ends;
 * when the source returns an empty string, the text is cleared and the panel's hide animation is
 * triggered.
 */
using System;
using Assets.Resources.Scripts.Sources;
using Assets.Resources.Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Resources.Scripts.StartQuest
{
	public class TextAnimationControl : MonoBehaviour
	{
		private TextMeshProUGUI textObj;
		private const float HIDE_TIME_SECONDS = 1f;
		private const float APPEAR_TIME_SECONDS = 3f;
		private float timeCounter;
		private bool hiding;
		private bool animationInProgress;
		private bool panelClicked;
		private bool block;
		private bool firstClick = true;

		void Start()
		{
			try
			{
				textObj = GameObject.Find("StartingText").GetComponent<TextMeshProUGUI>();
				// Starting at 1 in the appear phase makes the first line fade from alpha 1/3 to
				// full over 2 seconds instead of 3.
				timeCounter = HIDE_TIME_SECONDS;
				hiding = false;
				animationInProgress = true;
			}
			catch (Exception ex)
			{
				SimpleLogger.CriticalError(ex);
			}
		}

		public void blackPanelClicked()
		{
			// A click during animation is stored rather than lost; Update replays it later, and
			// this same assignment then clears it.
			panelClicked = animationInProgress;
            if (animationInProgress)
			{
				return;
			}
			timeCounter = HIDE_TIME_SECONDS;
			hiding = true;
			animationInProgress = true;
		}

		// Update is called once per frame
		void Update()
		{
			if (!animationInProgress)
			{
				if (!panelClicked)
				{
					return;
				}
				blackPanelClicked();
			}
			if (hiding)
			{
				// The flash animation is triggered only on the first fade-out.
				if (firstClick)
				{
					firstClick = false;
					var textPanel = GameObject.Find("TextPanel");
					textPanel.GetComponent<Animator>().SetBool("flash", true);
				}

				timeCounter -= Time.deltaTime;
				if (timeCounter > 0)
				{
					var value = (timeCounter / HIDE_TIME_SECONDS);
					textObj.color = changeAlpfa(Color.white, value);
				}
				else
				{
					var nextText = StartQuestTextSource.getNextText();
					if (nextText != string.Empty)
					{
						textObj.text = nextText;
						hiding = false;
						// Resetting to 0 makes the next line fade in from transparent over the
						// full three seconds.
						timeCounter = 0;
					}
					else
					{
						textObj.text = string.Empty;
						var textPanel = GameObject.Find("TextPanel");
						textPanel.GetComponent<Animator>().SetBool("hide", true);
					}
				}
			}
			else
			{
				timeCounter += Time.deltaTime;
				if (timeCounter < APPEAR_TIME_SECONDS)
				{
					var value = (timeCounter / APPEAR_TIME_SECONDS);
					textObj.color = changeAlpfa(Color.white, value);
				}
				else
				{
					textObj.color = changeAlpfa(Color.white, 1);
					animationInProgress = false;
				}
			}
		}

		private static Color changeAlpfa(Color color, float alpha)
		{
			Color temp;
			temp.a = alpha;
			temp.b = color.b;
			temp.r = color.r;
			temp.g = color.g;
			return temp;
		}
	}
}
