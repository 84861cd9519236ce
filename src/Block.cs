/*
 * Animates one sprite block's color: fading alpha out or in, and tinting to a 0.3 grey or back to
 * white. Each trigger sets a timer to 1 and a flag. Update counts the timer down at three units a
 * second, so an effect takes about a third of a second. It then snaps to the final color. Only one
 * effect advances per frame, in the order fade out, fade in, grey out, grey in.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class Block : MonoBehaviour
{
    /// <summary>
    /// This is the remembered default sprite that SetDefaultSprite() restores after SetSprite shows
    /// a temporary one.
    /// </summary>
    Sprite sprite;

    bool fadeOut = false;
    bool fadeIn = false;

    bool greyOut = false;
    bool greyIn = false;

    float alphaOutTimer = 0f;
    float alphaInTimer = 0f;

    float greyOutTimer = 0f;
    float greyInTimer = 0f;

    SpriteRenderer spriteRenderer;
    /// <summary>
    /// A cached color. The fades change only its alpha, while the grey effects write the renderer
    /// directly and leave it unchanged.
    /// </summary>
    Color color;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        color = spriteRenderer.color;
    }

    public void SetSprite(Sprite newSprite)
    {
        GetComponent<SpriteRenderer>().sprite = newSprite;
    }

    public void SetDefaultSprite()
    {
        GetComponent<SpriteRenderer>().sprite = sprite;
    }

    public void SetDefaultSprite(Sprite newSprite)
    {
        sprite = newSprite;
        GetComponent<SpriteRenderer>().sprite = sprite;
    }

    public void SetAlpha(float alpha)
    {
        color.a = alpha;
        spriteRenderer.color = color;
    }

    public void FadeOut()
    {
        alphaOutTimer = 1f;
        fadeOut = true;
    }

    public void FadeIn()
    {
        alphaInTimer = 1f;
        fadeIn = true;
    }

    public void GreyOut()
    {
        greyOutTimer = 1f;
        greyOut = true;
    }

    public void GreyIn()
    {
        greyInTimer = 1f;
        greyIn = true;
    }

    void Update()
    {
        if (fadeOut)
        {
            // If the target color is already reached, the flag is dropped without animating.
            if (spriteRenderer.color == new Color(1f, 1f, 1f, 0f))
            {
                fadeOut = false;
                return;
            }
            if (alphaOutTimer > 0f)
            {
                // As the timer falls from 1 to 0, alpha goes from 1 to 0. For example, timer 0.5
                // gives alpha 0.5.
                color.a = Mathf.Lerp(0f, 1f, alphaOutTimer);
                spriteRenderer.color = color;

                alphaOutTimer -= Time.deltaTime * 3f;
            }
            else
            {
                spriteRenderer.color = new Color(1f, 1f, 1f, 0f);
                fadeOut = false;
            }
            return;
        }

        if (fadeIn)
        {
            if (spriteRenderer.color == Color.white)
            {
                fadeIn = false;
                return;
            }
            if (alphaInTimer > 0f)
            {
                // The inverted Lerp makes alpha rise from 0 to 1 as the timer falls.
                color.a = Mathf.Lerp(1f, 0f, alphaInTimer);
                spriteRenderer.color = color;

                alphaInTimer -= Time.deltaTime * 3f;
            }
            else
            {
                spriteRenderer.color = Color.white;
                fadeIn = false;
            }
            return;
        }

        if (greyOut)
        {
            if (spriteRenderer.color == new Color(.3f, .3f, .3f, 1f))
            {
                greyOut = false;
                return;
            }
            if (greyOutTimer > 0f)
            {
                // As the timer falls the color moves from white toward 0.3 grey.
                spriteRenderer.color = Color.Lerp(new Color(.3f, .3f, .3f, 1f), Color.white, greyOutTimer);

                greyOutTimer -= Time.deltaTime * 3f;
            }
            else
            {
                spriteRenderer.color = new Color(.3f, .3f, .3f, 1f);
                greyOut = false;
            }
            return;
        }

        if (greyIn)
        {
            if (spriteRenderer.color == Color.white)
            {
                greyIn = false;
                return;
            }
            if (greyInTimer > 0f)
            {
                spriteRenderer.color = Color.Lerp(Color.white, new Color(.3f, .3f, .3f, 1f), greyInTimer);

                greyInTimer -= Time.deltaTime * 3f;
            }
            else
            {
                spriteRenderer.color = Color.white;
                greyIn = false;
            }
            return;
        }
    }

    /// <summary>
    /// OnEnable can run before Start, so the renderer and color are fetched here if not yet cached.
    /// The cached color is then applied again.
    /// </summary>
    void OnEnable()
    {
        if (!spriteRenderer)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            color = spriteRenderer.color;
        }
        spriteRenderer.color = color;
    }

    void OnDisable()
    {
        // A block disabled while fading out keeps alpha 0 in the cache, so it comes back
        // invisible. All flags are cleared so no effect resumes.
        if (fadeOut)
        {
            color.a = 0f;
            spriteRenderer.color = color;
        }
        fadeOut = false;
        fadeIn = false;
        greyOut = false;
        greyIn = false;
    }
}
