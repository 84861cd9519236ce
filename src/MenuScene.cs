/*
 * Animates the glow on the menu play button and shows or hides the achievements and shop
 * notification badges. Start caches the glow Image and its colour, and Update then changes only
 * the alpha each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuScene : MonoBehaviour
{
    public AchievementsScene achievementsScript;
    public ShopScene shopScript;
    public GameObject playButtonEffect;
    public Image notificationAch;
    public Image notificationShop;
    public GameObject menu;
    public GameObject result;

    private Image playButtonImage;
    private Color playButtonImageColor;
    private float pingPong;

    private void Start()
    {
        playButtonImage = playButtonEffect.GetComponent<Image>();
        playButtonImageColor = playButtonImage.color;
    }

    void Update()
    {
        // Time.time / 3 ping-pongs between 0 and 0.7, and adding 0.3 keeps alpha between 0.3 and
        // 1.0; one full cycle takes 4.2 seconds, and at 1.5 s the value is 0.5 + 0.3 = 0.8.
        pingPong = Mathf.PingPong(Time.time / 3, 0.7f) + 0.3f;
        playButtonImageColor.a = pingPong;
        playButtonImage.color = playButtonImageColor;
    }

    /// <summary>
    /// Each badge is shown exactly when its script reports something pending, so callers should run
    /// this again after claims or purchases.
    /// </summary>
    public void SetNotificationMarks()
    {
        notificationAch.enabled = achievementsScript.IsNotClaimed();
        notificationShop.enabled = shopScript.CanBuyItem();
    }
}
