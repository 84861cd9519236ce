/*
 * Fades a tutorial hint, made of a sprite background and orange TextMeshPro text, in and out.
 * SetDefault makes both fully transparent. FadeIn and FadeOut only set a timer and a flag, and
 * Update moves the alphas each frame. A fade in takes priority over a fade out, because its branch
 * returns first. The text's final colors double as end markers, so reaching orange at alpha 1 or 0
 * stops the matching fade.
 */
using UnityEngine;
using TMPro;

public class TutorialText : MonoBehaviour
{
	public SpriteRenderer background;
	public TextMeshPro text;

	private bool disableObject, fadeOut, fadeIn;
	private float alphaOutTimer, alphaInTimer;
	private Color colorBG, colorText;

    void Start()
    {
		SetDefault();
    }
	
	public void SetDefault()
	{
		background.color = new Color(0, 0, 0, 0);
		text.color = new Color(1f, 0.5f, 0f, 0);

		colorBG = background.color;
		colorText = text.color;
	}

	public void SetText(string tutorialText)
	{
		text.text = tutorialText;
	}

	public void FadeOut(float timer = 1, bool disable = false)
	{
		if (fadeOut) return;

		disableObject = disable;
		alphaOutTimer = timer;
		fadeOut = true;		
	}

	public void FadeIn(float timer = 1)
	{
		if (fadeIn) return;

		alphaInTimer = timer;
		fadeIn = true;
	}

    void Update()
    {
		// fade in
		if (fadeIn)
		{
			if (text.color == new Color(1f, 0.5f, 0f, 1)) { fadeIn = false; return; }

			if (alphaInTimer > 0)
			{
				// colors
				float alpha = Mathf.Lerp(1, 0, alphaInTimer);
				colorText.a = alpha;
				text.color = colorText;
				alpha = Mathf.Lerp(0.7f, 0, alphaInTimer);
				colorBG.a = alpha;
				background.color = colorBG;

				alphaInTimer -= Time.deltaTime * 2;
			}
			else
			{
				// stop loop at end
				background.color = new Color(0f, 0f, 0f, 0.7f);
				text.color = new Color(1f, 0.5f, 0f, 1);
				fadeIn = false;
			}
			return;
		}
		// fade out
		if (fadeOut)
		{
			if (text.color == new Color(1f, 0.5f, 0f, 0)) { fadeOut = false; if (disableObject) gameObject.SetActive(false); return; }

			if (alphaOutTimer > 0)
			{
				// colors
				float alpha = Mathf.Lerp(0, 1, alphaOutTimer);
				colorText.a = alpha;
				text.color = colorText;
				alpha = Mathf.Lerp(0, 0.7f, alphaOutTimer);
				colorBG.a = alpha;
				background.color = colorBG;

				alphaOutTimer -= Time.deltaTime * 2;
			}
			else
			{
				// stop loop at end
				background.color = new Color(0f, 0f, 0f, 0);
				text.color = new Color(1f, 0.5f, 0f, 0);

				fadeOut = false;

				if (disableObject) gameObject.SetActive(false);
			}		
		}
    }

	void OnDisable()
	{
		// Clearing the flags stops a half-finished fade from resuming when the object is enabled
		// again.
		disableObject = false;
		fadeOut = false;
		fadeIn = false;
	}
}
