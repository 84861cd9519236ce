/*
 * Manages the achievement list on its screen. It fills in localized texts, refreshes every entry's
 * state, and decides which entries a reported stat value completes. A completed entry is saved as
 * state 1 and its name is queued in the popup. Claiming calls back into DiamondsAnimation. Five
 * diamonds fly along Bezier curves to the counter, and each one adds a fifth of the reward to the
 * shown total and pulses the counter icon.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

public class AchievementsScene : MonoBehaviour
{
    public LanguageController langController;
    public AchievementPopup achievementPopup;

    /// <summary>
    /// CheckAchievements expects a fixed order. Entries 0–4 are score, 5–9 played games, 10–12
    /// undo, then single entries 13–17 for rows, columns, doubles, triples and quads.
    /// </summary>
    public Achievement[] allAchievements;

    public TextMeshProUGUI diamonds;
    public Transform diamondsEndPos;
    public Transform diamondsPool;
    public GameObject diamondPrefab;
    /// <summary>
    /// This is the amount currently shown, kept as a float so the fractional reward parts add up
    /// before rounding.
    /// </summary>
    float diamondsBefore;

    bool diamondsScale = false;
    float diamondsScaleTimer = 0f;

    void Start()
    {
        SetTexts();
    }

    /// <summary>
    /// UpdateDiamonds resets the shown count to the saved total and stops any pulse, so a reopened
    /// screen starts steady.
    /// </summary>
    public void SetStates()
    {
        for (int i = 0; i < allAchievements.Length; i++)
        {
            allAchievements[i].SetState();
        }

        UpdateDiamonds();
        diamondsScale = false;
        diamondsEndPos.localScale = new Vector3(.6f, .6f, 1f);
    }

    /// <summary>
    /// Returns true as soon as any entry is in state 1, and false for an empty list.
    /// </summary>
    public bool IsNotClaimed()
    {
        for (int i = 0; i < allAchievements.Length; i++)
        {
            if (allAchievements[i].IsNotClaimed())
            {
                return true;
            }
        }
        return false;
    }

    public void SetTexts()
    {
        for (int i = 0; i < allAchievements.Length; i++)
        {
            allAchievements[i].SetTexts(langController.GetAchievementTextPart1(allAchievements[i].type), langController.GetAchievementTextPart2(allAchievements[i].type), langController.GetAchievementTextClaim());
        }
        diamonds.text = "" + PlayerPrefs.GetInt("diamonds", 0);
    }

    /// <summary>
    /// Only a saved state of 0 or below moves to 1. Each achievement therefore pops up once, and
    /// later reports leave done or claimed entries alone.
    /// </summary>
    public void AchievementDone(int id)
    {
        if (allAchievements[id])
        {
            if (PlayerPrefs.GetInt("achievement" + allAchievements[id].id, 0) <= 0)
            {
                PlayerPrefs.SetInt("achievement" + allAchievements[id].id, 1);
                achievementPopup.AddAchievement(allAchievements[id].GetTextForPopup());
            }
        }
    }

    /// <summary>
    /// This syncs the float counter with the saved total, and the next claim counts up from it.
    /// </summary>
    public void UpdateDiamonds()
    {
        diamondsBefore = PlayerPrefs.GetInt("diamonds", 0);
        diamonds.text = "" + PlayerPrefs.GetInt("diamonds", 0);
    }

    /// <summary>
    /// Every tier of the reported type whose target the value reaches is completed. For example, a
    /// score that passes the targets of entries 0 and 1 completes both. Tiers that are already done
    /// are ignored inside AchievementDone.
    /// </summary>
    public void CheckAchievements(AchievementType type, int value)
    {
        if(type == AchievementType.score)
        {
            if(value >= allAchievements[0].value)
            {
                AchievementDone(0);
            }
            if(value >= allAchievements[1].value)
            {
                AchievementDone(1);
            }
            if(value >= allAchievements[2].value)
            {
                AchievementDone(2);
            }
            if(value >= allAchievements[3].value)
            {
                AchievementDone(3);
            }
            if(value >= allAchievements[4].value)
            {
                AchievementDone(4);
            }
        }
        else if(type == AchievementType.playedGames)
        {
            if(value >= allAchievements[5].value)
            {
                AchievementDone(5);
            }
            if(value >= allAchievements[6].value)
            {
                AchievementDone(6);
            }
            if(value >= allAchievements[7].value)
            {
                AchievementDone(7);
            }
            if(value >= allAchievements[8].value)
            {
                AchievementDone(8);
            }
            if(value >= allAchievements[9].value)
            {
                AchievementDone(9);
            }
        }
        else if(type == AchievementType.undo)
        {
            if(value >= allAchievements[10].value)
            {
                AchievementDone(10);
            }
            if(value >= allAchievements[11].value)
            {
                AchievementDone(11);
            }
            if(value >= allAchievements[12].value)
            {
                AchievementDone(12);
            }
        }
        else if(type == AchievementType.destroyedRows)
        {
            if(value >= allAchievements[13].value)
            {
                AchievementDone(13);
            }
        }
        else if(type == AchievementType.destroyedCols)
        {
            if(value >= allAchievements[14].value)
            {
                AchievementDone(14);
            }
        }
        else if(type == AchievementType.destroyedDoubles)
        {
            if(value >= allAchievements[15].value)
            {
                AchievementDone(15);
            }
        }
        else if(type == AchievementType.destroyedTriples)
        {
            if(value >= allAchievements[16].value)
            {
                AchievementDone(16);
            }
        }
        else if(type == AchievementType.destroyedQuads)
        {
            if(value >= allAchievements[17].value)
            {
                AchievementDone(17);
            }
        }
    }

    public void DiamondsAnimation(Transform startPos, int reward)
    {
        Vector3 pos = startPos.position;
        MusicController.musicController.PlaySounds(SoundID.diamonds);
        // Five diamonds each carry reward/5. A reward of 10 adds 2 per diamond, and they start
        // 0.05 seconds apart.
        for (int i = 0; i < 5; i++)
        {
            GameObject diamond = Instantiate(diamondPrefab, diamondsPool);
            diamond.transform.position = pos;
            diamond.transform.localScale = new Vector3(.5f, .5f, 1f);

            StartCoroutine(RewardDiamonds(diamond, pos, i * .05f, reward/5f));
        }
    }

    private IEnumerator RewardDiamonds(GameObject diamond, Vector3 startPos, float delay, float scoreInc)
    {
        yield return new WaitForSeconds(delay);

        diamond.SetActive(true);

        float lerpTime = 0f;
        Vector3 pos = startPos;
        // The same random horizontal offset bends both control points, so each diamond arcs to one
        // side.
        float rnd = Random.Range(-1f, 1f);
        var p1 = pos + new Vector3(rnd, 0f, 0f);
        var p2 = diamondsEndPos.position + new Vector3(rnd, 0f, 0f);

        while (lerpTime < 1f)
        {
            // The speed is doubled, so each flight lasts about half a second.
            lerpTime += Time.deltaTime * 2f;
            pos = CubeBezier3(startPos, p1, p2, diamondsEndPos.position, lerpTime);
            diamond.transform.position = pos;

            // The diamond grows from 0.5 to 1.3 in the first half, then settles back to 1.
            if (lerpTime >= .5f)
            {
                float scale = Mathf.Lerp(1.3f, 1f, (lerpTime - .5f) * 2f);
                diamond.transform.localScale = new Vector3(scale, scale, 1f);
            }
            else
            {
                float scale = Mathf.Lerp(.5f, 1.3f, lerpTime * 2f);
                diamond.transform.localScale = new Vector3(scale, scale, 1f);
            }
            yield return null;
        }
        diamond.transform.position = diamondsEndPos.position;
        Destroy(diamond);

        // The total is added only when a diamond lands. The shown number rounds the running float,
        // so all five reach the full reward.
        diamondsBefore += scoreInc;
        diamonds.text = "" + Mathf.RoundToInt(diamondsBefore);
        DiamondScale();
    }

    /// <summary>
    /// This is the cubic Bezier in expanded polynomial form. t = 0 returns p0 and t = 1 returns p3.
    /// </summary>
    public static Vector3 CubeBezier3(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    { 
        return ((-p0 + 3 * (p1 - p2) + p3) * t * t * t + (3 * (p0 + p2) - 6 * p1) * t * t + 3 * (p1 - p0) * t + p0);
    }

    void Update()
    {
        if(diamondsScale)
        {
            // At 15 units a second, the whole two-part pulse lasts about 0.13 seconds.
            diamondsScaleTimer += Time.deltaTime * 15;
            if(diamondsScaleTimer >= 1f)
            {   //Second part of scaling, 1 -> 2
                float scale = Mathf.Lerp(.7f, .6f, (diamondsScaleTimer - 1f));
                diamondsEndPos.localScale = new Vector3(scale, scale, 1f);
            }
            else
            {   //1st part of scaling, 0 -> 1
                float scale = Mathf.Lerp(.6f, .7f, diamondsScaleTimer);
                diamondsEndPos.localScale = new Vector3(scale, scale, 1f);
            }

            if(diamondsScaleTimer >= 2f)
            {   //Stop scaling after 2
                diamondsScale = false;
                diamondsEndPos.localScale = new Vector3(.6f, .6f, 1f);
            }
        }
    }

    /// <summary>
    /// Restarts the pulse from the beginning, even while one is still running.
    /// </summary>
    public void DiamondScale()
    {
        diamondsScale = true;
        diamondsScaleTimer = 0f;
    }
}
