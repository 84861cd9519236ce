/*
 * Runs the cosmetic shop for three item categories (backgrounds, grids and block styles) and
 * applies the equipped choice to the game. Each category keeps a browse index, currentBG,
 * currentGrid or currentBlocks, which the Prev and Next methods cycle. Every item's state lives in
 * PlayerPrefs under a category prefix plus its index, with 0 = not bought, 1 = bought and 2 = in
 * use. The Button methods read that marker to buy or equip, save the diamonds and the used index,
 * then call the matching SetButton method to show the buy, use or in-use button. SetValues reloads
 * everything from PlayerPrefs, and NotEnoughMoney starts a color flash that Update plays out.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class ShopScene : MonoBehaviour
{
	/// <summary>
	/// Supplies the localized buy text that each SetButton method puts in front of a price.
	/// </summary>
	public LanguageController languageScript;
	// game sprites
	public Image splashBackground, background;
	public SpriteRenderer gameGrid;

	[Header("Game sprites")]
	public Sprite[] backgrounds;
	public Sprite[] grids;
	// shop sprites
	[Header("Shop sprites")]
	public Sprite[] spritesBG;
	public Sprite[] spritesGrid, spritesBlocks;
	// shop images
	[Header("Shop images")]
	public Image spriteBG;
	public Image spriteGrid, spriteBlocks;
	
	public TextMeshProUGUI diamondsText;
    /// <summary>
    /// One clip per block style, indexed like spritesBlocks; the equipped one is copied into the
    /// music controller's sound slot 1.
    /// </summary>
    public AudioClip[] blockClips;
	// shop button states
	[Header("Shop buttons")]
	public GameObject[] buttonBG;
	/// <summary>
	/// Each button array is used as three states, index 0 buy, 1 use and 2 in use, so every array
	/// needs at least three entries.
	/// </summary>
	public GameObject[] buttonGrid, buttonBlocks;
	
	// shop price tag
	[Header("Shop price tags")]
	public TextMeshProUGUI priceBG;
	/// <summary>
	/// A price label is only rewritten while an unbought item is browsed; prices is read by item
	/// index in all three categories, so index 2 costs the same whether it is a background, grid or
	/// block style.
	/// </summary>
	public TextMeshProUGUI priceGrid, priceBlocks;
	// shop items' respective prices
	[Space]
	public int[] prices;
	// int to hold current position of each shop item
	private int currentBG, currentGrid, currentBlocks;
	
	/// <summary>
	/// changeColor gates the flash in Update and pingPongColor is its clock, which rises 4 units
	/// per second and stops the flash once it passes 2.
	/// </summary>
	private bool changeColor;
	private float pingPongColor;
	private Color blueColor = new Color32(0, 130, 255, 255);

	void Start()
	{
		// First run only: with no saved choice, item 0 of each category is marked in use and
		// equipped, so each category starts with exactly one item at marker 2.
		if (!PlayerPrefs.HasKey("usedBG"))
		{
			// item used at start
			PlayerPrefs.SetInt("usedBG", 0);
			PlayerPrefs.SetInt("usedGrid", 0);
			PlayerPrefs.SetInt("usedBlocks", 0);
			
			// set item to 2 = used
			PlayerPrefs.SetInt("bg0", 2);
			PlayerPrefs.SetInt("grid0", 2);
			PlayerPrefs.SetInt("blocks0", 2);
		}
		// currently used items
		currentBG = PlayerPrefs.GetInt("usedBG", 0);
		currentGrid = PlayerPrefs.GetInt("usedGrid", 0);
		currentBlocks = PlayerPrefs.GetInt("usedBlocks", 0);

		// set sprite images as the currently used items in each category
		spriteBG.sprite = spritesBG[currentBG];
		spriteGrid.sprite = spritesGrid[currentGrid];
		spriteBlocks.sprite = spritesBlocks[currentBlocks];

		// set currently used item in the game
		splashBackground.sprite = backgrounds[currentBG];
		background.sprite = backgrounds[currentBG];
		gameGrid.sprite = grids[currentGrid];

		// diamonds text
		diamondsText.text = "" + PlayerPrefs.GetInt("diamonds", 0);

        // Sound slot 1 gets the equipped block style's clip, so the block sound matches the saved
        // style from the start.
        MusicController.musicController.soundClips[1].clip = blockClips[currentBlocks];
    }

	/// <summary>
	/// Plays the insufficient-funds flash: PingPong(x, 1) takes the text from blue to red at 0.25 s
	/// and back to blue at 0.5 s, after which the color is reset to blue and the flag cleared.
	/// </summary>
	void Update()
	{
		// if not enough diamonds, change diamond text color to red
		if (changeColor)
		{
			pingPongColor += Time.deltaTime * 4;
			
			if (pingPongColor <= 2f)
			{
				// from blue to red, loop twice
				diamondsText.color = Color.Lerp(blueColor, Color.red, Mathf.PingPong(pingPongColor, 1f));
			}
			else
			{
				// stop the color loop, set text to blue
				diamondsText.color = blueColor;
				changeColor = false;
			}
		}
	}
	
	/// <summary>
	/// Zeroing the timer restarts the flash from blue even if one is already running.
	/// </summary>
	public void NotEnoughMoney()
	{
		diamondsText.color = blueColor;
		pingPongColor = 0;
		changeColor = true;
	}

	/// <summary>
	/// Throws away any browsing since the last equip by reloading the used indexes, cancels a
	/// running flash, and refreshes the diamond count and all three buttons.
	/// </summary>
	public void SetValues()
	{
		changeColor = false;
		pingPongColor = 0;
		diamondsText.color = blueColor;

		// item markers
		// 0 = not bought, 1 = bought, 2 = in use

		// currently used items in game
		currentBG = PlayerPrefs.GetInt("usedBG", 0);
		currentGrid = PlayerPrefs.GetInt("usedGrid", 0);
		currentBlocks = PlayerPrefs.GetInt("usedBlocks", 0);

		// set sprite images as the last used item in each category
		// so when exiting shop, the shop will pick last current item
		spriteBG.sprite = spritesBG[currentBG];
		spriteGrid.sprite = spritesGrid[currentGrid];
		spriteBlocks.sprite = spritesBlocks[currentBlocks];

		// diamonds text
		diamondsText.text = "" + PlayerPrefs.GetInt("diamonds", 0);

		// The button refresh must follow the index reload, because each SetButton method reads the
		// marker at the current index.
		SetButtonBG();
		SetButtonGrid();
		SetButtonBlocks();
	}
	// can buy at least one item not yet bought with current diamonds?
	public bool CanBuyItem()
	{
		// background items
		for (int i = 0; i < spritesBG.Length; i++)
		{
			string key = "bg" + i;
			// Only marker 0 counts, so bought and in-use items are skipped; the balance is reread
			// for every item and compared with prices at the item's index within its category.
			bool notBought = PlayerPrefs.GetInt(key, 0) == 0;
			if (notBought && PlayerPrefs.GetInt("diamonds", 0) >= prices[i])
				return true;
		}

		// grid items
		for (int i = 0; i < spritesGrid.Length; i++)
		{
			string key = "grid" + i;
			bool notBought = PlayerPrefs.GetInt(key, 0) == 0;
			if (notBought && PlayerPrefs.GetInt("diamonds", 0) >= prices[i])
				return true;
		}
		// block items
		for (int i = 0; i < spritesBlocks.Length; i++)
		{
			string key = "blocks" + i;
			bool notBought = PlayerPrefs.GetInt(key, 0) == 0;
			if (notBought && PlayerPrefs.GetInt("diamonds", 0) >= prices[i])
				return true;
		}

		// Reached when every unbought item costs more than the balance, or when every item is
		// already owned.
		return false;
	}
	
	public void PrevBG()
	{
		// Wraps around: with 4 backgrounds, going back from index 0 lands on 3. Browsing only
		// changes the preview and button, never the equipped item.
		if (currentBG == 0)
			currentBG = spritesBG.Length - 1;
		else
			currentBG--;

		spriteBG.sprite = spritesBG[currentBG];
		SetButtonBG();
		MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);
	}

	public void NextBG()
	{
		// From the last index it wraps back to 0.
		if (currentBG == spritesBG.Length - 1)
			currentBG = 0;
		else
			currentBG++;

		spriteBG.sprite = spritesBG[currentBG];
		SetButtonBG();
		MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);
	}
	// shop button
	public void ButtonBG()
	{
		// Acts on the previewed item by its marker: 0 buys it if affordable and equips it, 1
		// equips it, and 2 only refreshes the button.
		string key = "bg" + currentBG;
		int marker = PlayerPrefs.GetInt(key, 0);
		// if item not bought
		if (marker == 0)
		{
			// get diamonds
			int diamonds = PlayerPrefs.GetInt("diamonds", 0);

			// not enough diamonds
			if (diamonds < prices[currentBG])
			{
				// Leaves the markers and the balance untouched; the error sound and the flash are
				// the only response.
				MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuMaxedOut);
				NotEnoughMoney();
				return;
			}
			// substract from diamonds
			diamonds -= prices[currentBG];
			// set display
			diamondsText.text = "" + diamonds;
			// set into playerprefs
			PlayerPrefs.SetInt("diamonds", diamonds);

			// set all items to bought
			// but not currently used item
			for (int i = 0; i < spritesBG.Length; i++)
			{
				// Demoting the old in-use item before marking the new one keeps a single item at
				// marker 2 per category.
				string key2 = "bg" + i;
				if (PlayerPrefs.GetInt(key2, 0) == 2)
					PlayerPrefs.SetInt(key2, 1);
			}

			// set item as bought and used
			PlayerPrefs.SetInt(key, 2);
			// set item as used
			PlayerPrefs.SetInt("usedBG", currentBG);
			// Only the main background is changed here; splashBackground is only set in Start,
			// from usedBG.
			background.sprite = backgrounds[currentBG];
			MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);
		}
		// if item bought but not in use
		else if (marker == 1)
		{
			// set all items to bought
			// but not currently used item
			for (int i = 0; i < spritesBG.Length; i++)
			{
				string key2 = "bg" + i;
				if (PlayerPrefs.GetInt(key2, 0) == 2)
					PlayerPrefs.SetInt(key2, 1);
			}

			// set chosen item as bought and used
			PlayerPrefs.SetInt(key, 2);
			// set item as used
			PlayerPrefs.SetInt("usedBG", currentBG);
			background.sprite = backgrounds[currentBG];
			MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);
		}

		// if item bought and already in use

		SetButtonBG();
	}
	// shop button
	public void SetButtonBG()
	{
		// Hides all buttons first, then shows the one for the marker, so exactly one is visible
		// for markers 0 to 2 and none for any other value.
		string key = "bg" + currentBG;
		int marker = PlayerPrefs.GetInt(key, 0);
		// start with all buttons off
		for (int i = 0; i < buttonBG.Length; i++)
			buttonBG[i].SetActive(false);
		// if not bought
		if (marker == 0)
		{
			// set it's price
			buttonBG[0].SetActive(true);

			// With prices[3] = 150, browsing item 3 shows the buy text followed by " 150".
			priceBG.text = languageScript.GetBuyText() + " " + prices[currentBG];
		}
		// if bought
		else if (marker == 1)
		{
			buttonBG[1].SetActive(true);
		}
		// if in use
		else if (marker == 2)
		{
			buttonBG[2].SetActive(true);
		}
	}

	public void PrevGrid()
	{
		if (currentGrid == 0)
			currentGrid = spritesGrid.Length - 1;
		else
			currentGrid--;

		spriteGrid.sprite = spritesGrid[currentGrid];
		SetButtonGrid();
		MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);
	}

	public void NextGrid()
	{
		if (currentGrid == spritesGrid.Length - 1)
			currentGrid = 0;
		else
			currentGrid++;

		spriteGrid.sprite = spritesGrid[currentGrid];
		SetButtonGrid();
		MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);
	}
	// shop button
	public void ButtonGrid()
	{
		// Mirrors ButtonBG with grid keys and usedGrid, applying the choice to the gameGrid
		// renderer.
		string key = "grid" + currentGrid;
		int marker = PlayerPrefs.GetInt(key, 0);
		// if item not bought
		if (marker == 0)
		{
			// get diamonds
			int diamonds = PlayerPrefs.GetInt("diamonds", 0);
			// not enough diamonds
			if (diamonds < prices[currentGrid])
			{
				MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuMaxedOut);
				NotEnoughMoney();
				return;
			}
			// substract from diamonds
			diamonds -= prices[currentGrid];
			// set display
			diamondsText.text = "" + diamonds;
			// set into playerprefs
			PlayerPrefs.SetInt("diamonds", diamonds);

			// set all items to bought
			// but not currently used item
			for (int i = 0; i < spritesGrid.Length; i++)
			{
				string key2 = "grid" + i;
				if (PlayerPrefs.GetInt(key2, 0) == 2)
					PlayerPrefs.SetInt(key2, 1);
			}

			// set item as bought and used
			PlayerPrefs.SetInt(key, 2);
			// set item as used
			PlayerPrefs.SetInt("usedGrid", currentGrid);
			gameGrid.sprite = grids[currentGrid];
			MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);
		}
		// if item bought but not in use
		else if (marker == 1)
		{
			// set all items to bought
			// but not currently used item
			for (int i = 0; i < spritesGrid.Length; i++)
			{
				string key2 = "grid" + i;
				if (PlayerPrefs.GetInt(key2, 0) == 2)
					PlayerPrefs.SetInt(key2, 1);
			}

			// set item as bought and used
			PlayerPrefs.SetInt(key, 2);
			// set item as used
			PlayerPrefs.SetInt("usedGrid", currentGrid);
			gameGrid.sprite = grids[currentGrid];
			MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);
		}
		// if item bought and already in use
		
		SetButtonGrid();
	}
	// shop button
	public void SetButtonGrid()
	{
		// Same marker-to-button mapping as SetButtonBG, using buttonGrid and priceGrid.
		string key = "grid" + currentGrid;
		int marker = PlayerPrefs.GetInt(key, 0);
		// start with all buttons off
		for (int i = 0; i < buttonGrid.Length; i++)
			buttonGrid[i].SetActive(false);
		// if not bought
		if (marker == 0)
		{
			// set it's price
			buttonGrid[0].SetActive(true);

			priceGrid.text = languageScript.GetBuyText() + " " + prices[currentGrid];
		}
		// if bought
		else if (marker == 1)
		{
			buttonGrid[1].SetActive(true);
		}
		// if in use
		else if (marker == 2)
		{
			buttonGrid[2].SetActive(true);
		}
	}

	public void PrevBlocks()
	{
		if (currentBlocks == 0)
			currentBlocks = spritesBlocks.Length - 1;
		else
			currentBlocks--;

		spriteBlocks.sprite = spritesBlocks[currentBlocks];
		SetButtonBlocks();
		MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);
	}

	public void NextBlocks()
	{
		if (currentBlocks == spritesBlocks.Length - 1)
			currentBlocks = 0;
		else
			currentBlocks++;

		spriteBlocks.sprite = spritesBlocks[currentBlocks];
		SetButtonBlocks();
		MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);
	}
	// shop button
	public void ButtonBlocks()
	{
		// Mirrors ButtonBG for block styles; no game sprite changes here, and the live effect is
		// the clip swap into sound slot 1 alongside the saved usedBlocks.
		string key = "blocks" + currentBlocks;
		int marker = PlayerPrefs.GetInt(key, 0);
		// if item not bought
		if (marker == 0)
		{
			// get diamonds
			int diamonds = PlayerPrefs.GetInt("diamonds", 0);
			// not enough diamonds
			if (diamonds < prices[currentBlocks])
			{
				MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuMaxedOut);
				NotEnoughMoney();
				return;
			}
			// substract from diamonds
			diamonds -= prices[currentBlocks];
			// set display
			diamondsText.text = "" + diamonds;
			// set into playerprefs
			PlayerPrefs.SetInt("diamonds", diamonds);

			// set all items to bought
			// but not currently used item
			for (int i = 0; i < spritesBlocks.Length; i++)
			{
				string key2 = "blocks" + i;
				if (PlayerPrefs.GetInt(key2, 0) == 2)
					PlayerPrefs.SetInt(key2, 1);
			}

			// set item as bought and used
			PlayerPrefs.SetInt(key, 2);
			// set item as used
			PlayerPrefs.SetInt("usedBlocks", currentBlocks);

			MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);

            MusicController.musicController.soundClips[1].clip = blockClips[currentBlocks];
        }
		// if item bought but not in use
		else if (marker == 1)
		{
			// set all items to bought
			// but not currently used item
			for (int i = 0; i < spritesBlocks.Length; i++)
			{
				string key2 = "blocks" + i;
				if (PlayerPrefs.GetInt(key2, 0) == 2)
					PlayerPrefs.SetInt(key2, 1);
			}

			// set item as bought and used
			PlayerPrefs.SetInt(key, 2);
			// set item as used
			PlayerPrefs.SetInt("usedBlocks", currentBlocks);
			MusicController.musicController.PlaySounds((int)MusicController.SoundClips.MenuSelection);
            MusicController.musicController.soundClips[1].clip = blockClips[currentBlocks];
        }
		// if item bought and already in use

		SetButtonBlocks();
	}
	// shop button
	public void SetButtonBlocks()
	{
		// Same marker-to-button mapping as SetButtonBG, using buttonBlocks and priceBlocks.
		string key = "blocks" + currentBlocks;
		int marker = PlayerPrefs.GetInt(key, 0);
		// start with all buttons off
		for (int i = 0; i < buttonBlocks.Length; i++)
			buttonBlocks[i].SetActive(false);
		// if not bought
		if (marker == 0)
		{
			// set it's price
			buttonBlocks[0].SetActive(true);

			priceBlocks.text = languageScript.GetBuyText() + " " + prices[currentBlocks];
		}
		// if bought
		else if (marker == 1)
		{
			buttonBlocks[1].SetActive(true);
		}
		// if in use
		else if (marker == 2)
		{
			buttonBlocks[2].SetActive(true);
		}
	}
}
