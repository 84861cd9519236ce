/*
 * Shows one achievement entry and its saved progress. A stored state per id picks which child
 * panel is shown: 0 shows the progress panel, 1 means done but unclaimed, and 2 means claimed.
 * SetTexts fills in labels, and SetProgress fills the bar from a counter kept in PlayerPrefs.
 * ClaimReward adds the diamond reward to the saved total and asks the owning scene to play the
 * fly-in animation.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Achievement : MonoBehaviour
{
    public AchievementsScene achievementsScript;

    /// <summary>
    /// Type picks which PlayerPrefs counter SetProgress reads. Value is the target count, used in
    /// the label and as the divisor of the bar.
    /// </summary>
    public AchievementType type;
    public int id;
    public int value;
    public int reward;

    /// <summary>
    /// Indexed by saved state, so it needs at least three entries: 0 for in progress, 1 for
    /// unclaimed, 2 for claimed.
    /// </summary>
    public GameObject[] achievementStates;
    public TextMeshProUGUI[] texts;

    public Transform diamondsStartPos;

    [Header("Progress")]
    public TextMeshProUGUI progressText;
    public Slider progressBar;
    public Image progressBarFill;

    /// <summary>
    /// Turns on only the panel whose index equals the saved state. The progress bar is refreshed
    /// only when that state is 0.
    /// </summary>
    public void SetState()
    {
        var state = PlayerPrefs.GetInt("achievement" + id, 0);
        for (int i = 0; i < achievementStates.Length; i++)
        {
            if(i == state)
            {
                if(i == 0)
                    SetProgress();
                achievementStates[i].SetActive(true);
            }
            else
            {
                achievementStates[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// True only for state 1: the goal was reached but the reward has not been collected yet.
    /// </summary>
    public bool IsNotClaimed()
    {
        var state = PlayerPrefs.GetInt("achievement" + id, 0);
        return state == 1;
    }

    /// <summary>
    /// The text slot index decides the content. Slot 1 gets the claim label, slots 3 and 4 get the
    /// reward, and slot 5 gets the 1-based number (id 0 gives "1."). Every other slot gets the
    /// sentence, for example part1 + " 10 " + part2.
    /// </summary>
    public void SetTexts(string part1, string part2, string claim)
    {
        for (int i = 0; i < texts.Length; i++)
        {
            if (i == 1) //claimed text
                texts[i].text = claim;
            else if (i == 3 || i == 4) //reward on both sides
                texts[i].text = "" + reward;
            else if (i == 5) //achievement number
                texts[i].text = (id + 1) + ".";
            else if (type == AchievementType.undo && value == 1) //undo once, singular
                texts[i].text = part1;
            else
                texts[i].text = part1 + " " + value + " " + part2; 
        }
    }

    /// <summary>
    /// The popup takes the first slot's text, so SetTexts must run before this for the name to
    /// appear.
    /// </summary>
    public string GetTextForPopup()
    {
        if (texts[0])
            return texts[0].text;
        return "Missing achievement";
    }

    /// <summary>
    /// Each tracked type reads its own counter and sets the label and the bar the same way. A type
    /// not listed here, such as score, leaves the label visible but unchanged.
    /// </summary>
    public void SetProgress()
    {
        if (type == AchievementType.none)
        {
            progressText.gameObject.SetActive(false);
            return;
        }
        progressText.gameObject.SetActive(true);
        if(type == AchievementType.playedGames)
        {
            var progress = PlayerPrefs.GetInt("playedGames", 0);
            progressText.text = progress + "/" + value;
            // At zero progress the fill image is hidden.
            if(progress == 0){
                progressBarFill.enabled = false;
            }
            else{
                progressBarFill.enabled = true;
            }
            // The bar is the fraction done, for example 3 of 10 gives 0.3.
            progressBar.value = (float)progress/value;
        }
        else if(type == AchievementType.undo)
        {
            var progress = PlayerPrefs.GetInt("undoUsed", 0);
            progressText.text = progress + "/" + value;
            if(progress == 0){
                progressBarFill.enabled = false;
            }
            else{
                progressBarFill.enabled = true;
            }
            progressBar.value = (float)progress/value;
        }
        else if(type == AchievementType.destroyedRows)
        {
            var progress = PlayerPrefs.GetInt("destroyedRows", 0);
            progressText.text = progress + "/" + value;
            if(progress == 0){
                progressBarFill.enabled = false;
            }
            else{
                progressBarFill.enabled = true;
            }
            progressBar.value = (float)progress/value;
        }
        else if(type == AchievementType.destroyedCols)
        {
            var progress = PlayerPrefs.GetInt("destroyedCols", 0);
            progressText.text = progress + "/" + value;
            if(progress == 0){
                progressBarFill.enabled = false;
            }
            else{
                progressBarFill.enabled = true;
            }
            progressBar.value = (float)progress/value;
        }
        else if(type == AchievementType.destroyedDoubles)
        {
            var progress = PlayerPrefs.GetInt("destroyedDoubles", 0);
            progressText.text = progress + "/" + value;
            if(progress == 0){
                progressBarFill.enabled = false;
            }
            else{
                progressBarFill.enabled = true;
            }
            progressBar.value = (float)progress/value;
        }
        else if(type == AchievementType.destroyedTriples)
        {
            var progress = PlayerPrefs.GetInt("destroyedTriples", 0);
            progressText.text = progress + "/" + value;
            if(progress == 0){
                progressBarFill.enabled = false;
            }
            else{
                progressBarFill.enabled = true;
            }
            progressBar.value = (float)progress/value;
        }
        else if(type == AchievementType.destroyedQuads)
        {
            var progress = PlayerPrefs.GetInt("destroyedQuads", 0);
            progressText.text = progress + "/" + value;
            if(progress == 0){
                progressBarFill.enabled = false;
            }
            else{
                progressBarFill.enabled = true;
            }
            progressBar.value = (float)progress/value;
        }
    }

    /// <summary>
    /// The state is set to 2 before SetState so the claimed panel shows right away.
    /// </summary>
    public void ClaimReward()
    {
        PlayerPrefs.SetInt("achievement" + id, 2);
        SetState();

        // The saved total is raised at once. The animation then counts the displayed number up to
        // it.
        PlayerPrefs.SetInt("diamonds", PlayerPrefs.GetInt("diamonds", 0) + reward);
        achievementsScript.DiamondsAnimation(diamondsStartPos, reward);
    }
}
