/*
 * Shows queued achievement names one at a time in a popup that slides in, stamps a check image,
 * plays a sound, and slides out. AddAchievement appends to the list and starts the popup only when
 * the list was empty. Update keeps working on list[0] and removes it when it finishes, so any
 * names added meanwhile wait their turn.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class AchievementPopup : MonoBehaviour
{
    public TextMeshPro achievementName;
    public Transform okImage;

    List<string> list;

    float timer = 0f;
    bool showPopup = false;
    bool soundEffect = false;

    /// <summary>
    /// Default runs before hiding, so the queue exists before the first AddAchievement.
    /// </summary>
    void Start()
    {
        Default();
        gameObject.SetActive(false);
    }

    public void Default()
    {
        list = new List<string>();
        transform.localPosition = new Vector3(0f, 12f, 0f);
        okImage.localScale = new Vector3(0f, 0f, 1f);
    }

    /// <summary>
    /// When the list already holds entries a popup is running, so the new name just waits.
    /// </summary>
    public void AddAchievement(string achName)
    {
        list.Add(achName);
        if(list.Count == 1)
        {
            SetPopup(list[0]);
        }
    }

    public void SetPopup(string achName)
    {
        gameObject.SetActive(true);
        okImage.localScale = new Vector3(0f, 0f, 1f);

        achievementName.text = achName;
        timer = 0f;

        soundEffect = true;
        showPopup = true;
    }

    void Update()
    {
        if(showPopup)
        {
            // The timer runs at 1.5 times real time, so a full cycle of 3.5 units takes about 2.3
            // seconds.
            timer += Time.deltaTime * 1.5f;
            if(timer >= 3f)
            {
                // Between 3 and 3.5 the popup slides back from y 9 to y 12.
                float newY = Mathf.Lerp(9f, 12f, (timer - 3f) * 2f);
                transform.localPosition = new Vector3(0f, newY, 0f);

                // When it finishes, the shown name is removed. The next one starts with the timer
                // reset, otherwise the object is hidden.
                if(timer >= 3.5f)
                {
                    showPopup = false;
                    list.RemoveAt(0);
                    if(list.Count >= 1)
                    {
                        SetPopup(list[0]);
                    }
                    else
                    {
                        gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                // Between 0 and 0.5 the popup slides down from y 12 to 9. Lerp clamps, so it stays
                // at 9 until 3.
                float newY = Mathf.Lerp(12f, 9f, timer * 2f);
                transform.localPosition = new Vector3(0f, newY, 0f);
            }

            if(timer >= 1.25f)
            {
                // The sound is played once per popup, on the first frame past 1.25.
                if(soundEffect){
                    MusicController.musicController.PlaySounds(SoundID.achievementDone);
                    soundEffect = false;
                }
                
                // After 1.25 the check image shrinks from 1.3 back to 1 over 0.2 units.
                float newScale = Mathf.Lerp(1.3f, 1f, (timer - 1.25f) * 5f);
                okImage.localScale = new Vector3(newScale, newScale, 1f);
            }
            else if(timer >= .75f)
            {
                // From 0.75 to 1.25 the check image grows from 0 to 1.3.
                float newScale = Mathf.Lerp(0f, 1.3f, (timer - .75f) * 2f);
                okImage.localScale = new Vector3(newScale, newScale, 1f);
            }
        }
    }
}
