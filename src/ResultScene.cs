/*
 * Drives the result screen after a game. SetResultTexts reads the stored best score and diamond
 * count, credits the earned diamonds (score / 10, rounded) to PlayerPrefs at once, and arms a
 * timed count-up. Update then runs three independent flag-driven effects: a shake of mainResult, a
 * pop of the diamond counter at endPos, and the score and reward count-ups with looping pitched
 * sounds. When the count-up reaches three seconds it calls RewardAnimation, which starts one
 * coroutine per diamond object along a Bezier curve, and each arrival adds a share to the
 * displayed count. OnEnable and OnDisable stop coroutines and reset flags so a reopened screen
 * starts at rest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ResultScene : MonoBehaviour
{
    public TextMeshProUGUI diamondsText;
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI bestScoreText;
    public TextMeshProUGUI rewardText;
    public GameObject newBestScore;
    public Transform mainResult;
    [Header("Reward inc")]
    public Transform startPos;
    public Transform endPos;
    public GameObject[] diamonds;

    // variables to change
    private float shakeAmount = 0.7f;

    private bool playScoreAnimation = false;
    /// <summary>
    /// Displayed diamond count kept as a float; it starts at the pre-game total and grows by
    /// diamondsInc per arriving diamond, and is rounded only for display.
    /// </summary>
    private float diamondsBefore;
    /// <summary>
    /// Reward diamonds divided by ten, added once per flying diamond; e.g. score 137 gives a reward
    /// of 14 and an increment of 1.4.
    /// </summary>
    private float diamondsInc;
    private float shakeTime;
    private bool shake = false;
    private bool diamondsScale = false;
    /// <summary>
    /// Advances 15 units per second: from 0 to 1 the counter grows from 0.6 to 0.7, from 1 to 2 it
    /// shrinks back, so the whole pop lasts about 0.13 s.
    /// </summary>
    private float diamondsScaleTimer;

    // animation vars
    private float scoreAnimTimer;
    private int scoreNumber;
    private int rewardNumber;
    /// <summary>
    /// One-shot latches, set true when a count-up is armed and cleared on the first frame its sound
    /// loop starts, so PlayLoopSound is not re-issued every frame.
    /// </summary>
    private bool rewardSound;
    private bool scoreSound;

    // Update is called once per frame
    void Update()
    {
        // Shake place
        if (shake)
        {
            if (shakeTime > 0)
            {
                // Each frame picks a fresh offset around local zero rather than adding to the last
                // one, and the else branch puts the panel back at zero.
                Vector3 moveVector = Random.insideUnitSphere;
                mainResult.transform.localPosition = moveVector * shakeAmount;
                shakeTime -= Time.deltaTime;
            }
            else
            {
                shakeTime = 0f;
                shake = false;
                mainResult.transform.localPosition = Vector3.zero;
            }
        }

        // Diamond gotten scale
        if (diamondsScale)
        {
            diamondsScaleTimer += Time.deltaTime * 15f;

            if (diamondsScaleTimer >= 1)
            {
                float scaleValue = Mathf.Lerp(0.7f, 0.6f, diamondsScaleTimer - 1);
                endPos.localScale = new Vector3(scaleValue, scaleValue, 1.0f);
            }
            else
            {
                float scaleValue = Mathf.Lerp(0.6f, 0.7f, diamondsScaleTimer);
                endPos.localScale = new Vector3(scaleValue, scaleValue, 1.0f);
            }

            if (diamondsScaleTimer >= 2)
            {
                diamondsScale = false;
                endPos.localScale = new Vector3(0.6f, 0.6f, 1.0f);
            }
        }

        // play sfx
        if (playScoreAnimation)
        {
            // Timeline in seconds: before 0.5 nothing changes; from 0.5 to 1.5 the score counts
            // up; from 1.5 to 1.75 that branch keeps running with Lerp clamped at the final score;
            // from 1.75 to 2.75 the reward counts up; at 3 the diamonds fly.
            scoreAnimTimer += Time.deltaTime;

            // Thresholds are tested from the latest down, so each frame lands in exactly one
            // phase.
            if(scoreAnimTimer >= 3)
            {
                RewardAnimation();

                playScoreAnimation = false;

                MusicController.musicController.pitchingSource.Stop();
            }
            else if(scoreAnimTimer >= 1.75f)
            {
                // start sound loop
                if (rewardSound == true)
                {
                    MusicController.musicController.PlayLoopSound(13, true);
                    rewardSound = false;
                }
                // The reward shown is the interpolated score divided by ten, so it ends at the
                // same rounded value credited in SetResultTexts, e.g. 137 ends at 14.
                int value = Mathf.RoundToInt(Mathf.Lerp(0, scoreNumber, scoreAnimTimer - 1.75f));
                // SmoothStep clamps its parameter, so the pitch rises from 0.8 to 1.1 over one
                // second and then holds.
                float smoothValue = Mathf.SmoothStep(0.8f, 1.1f, scoreAnimTimer - 1.75f);

                MusicController.musicController.ScoreCountPitch(smoothValue);

                // After the one-second ramp the pitched source is stopped, and this repeats every
                // frame until the next threshold.
                if (scoreAnimTimer - 1.75f >= 1)
                {
                    MusicController.musicController.pitchingSource.Stop();
                }

                rewardText.text = "" + Mathf.RoundToInt(value / 10.0f);
            }
            else if(scoreAnimTimer >= 0.5f)
            {
                // start sound loop
                if(scoreSound == true)
                {
                    MusicController.musicController.PlayLoopSound(9, true);
                    scoreSound = false;
                }

                int value = Mathf.RoundToInt(Mathf.Lerp(0, scoreNumber, scoreAnimTimer - 0.5f));
                float smoothValue = Mathf.SmoothStep(0.8f, 1.2f, scoreAnimTimer - 0.5f);

                MusicController.musicController.ScoreCountPitch(smoothValue);

                if (scoreAnimTimer - 0.5f >= 1)
                {
                    MusicController.musicController.pitchingSource.Stop();
                }

                scoreText.text = "" + value;
            }
        }
    }

    /// <summary>
    /// Restarts the pop from zero even while one is running, so each diamond arrival retriggers it.
    /// </summary>
    public void DiamondScale()
    {
        diamondsScale = true;
        diamondsScaleTimer = 0;
    }

    /// <summary>
    /// Only acts while the new-best banner is active; sets a 0.4 s shake of amplitude 7 that Update
    /// consumes.
    /// </summary>
    public void ShakeResult()
    {
        if (newBestScore.activeInHierarchy == true)
        {
            shakeTime = 0.4f;
            shakeAmount = 7f;
            shake = true;
        }
    }

    public void NewBestScoreSound()
    {
        if (newBestScore.activeInHierarchy == true)
        {
            MusicController.musicController.PlaySounds(16);
        }
    }

    /// <summary>
    /// A new best is detected as the stored best exceeding oldBestScore, so the stored value must
    /// already be updated when this runs. Diamonds are saved here before any animation, so the
    /// fly-in only changes the on-screen figure.
    /// </summary>
    public void SetResultTexts(int score, int oldBestScore)
    {
        // new best score
        if (oldBestScore < PlayerPrefs.GetInt("bestScore", 0))
        {
            newBestScore.SetActive(true);
        }
        else
        {
            newBestScore.SetActive(false);
        }

        // Cancels diamond coroutines from an earlier result so they cannot add to the new counter.
        StopRewardAnim();

        // play score
        if (score == 0)
        {
            // With a zero score no count-up runs, so both texts stay at 0 and RewardAnimation is
            // never reached.
            playScoreAnimation = false;
            rewardSound = false;
            scoreSound = false;
        }
        else
        {
            playScoreAnimation = true;
            rewardSound = true;
            scoreSound = true;
        }

        // zero all texts
        scoreText.text = "0";
        rewardText.text = "0";

        // set best score
        bestScoreText.text = "" + PlayerPrefs.GetInt("bestScore", 0);

        // set diamonds
        int diamonds = PlayerPrefs.GetInt("diamonds", 0);
        diamondsText.text = "" + diamonds;

        diamondsBefore = diamonds;
        diamondsInc = Mathf.RoundToInt(score / 10.0f) / 10f;
        diamonds += Mathf.RoundToInt(score / 10.0f);
        PlayerPrefs.SetInt("diamonds", diamonds);

        scoreNumber = score;
        rewardNumber = Mathf.RoundToInt(score / 10.0f);

        scoreAnimTimer = 0f;
    }

    /// <summary>
    /// Each diamond starts 0.05 s after the previous one and all carry the same diamondsInc, so n
    /// diamonds add n × diamondsInc to the displayed count.
    /// </summary>
    public void RewardAnimation()
    {
        MusicController.musicController.PlaySounds(14);

        // start animation for each diamond
        for (int i = 0; i < diamonds.Length; i++)
        {
            diamonds[i].transform.position = startPos.position;
            StartCoroutine(RewardDiamonds(diamonds[i], i * 0.05f, diamondsInc));
        }
    }

    /// <summary>
    /// The flight lasts 0.5 s because lerpTime advances at twice the frame time; scale grows from
    /// 0.5 to 1.3 over the first half and settles to 1.0 over the second.
    /// </summary>
    IEnumerator RewardDiamonds(GameObject diamond, float delay, float scoreInc)
    {
        // start delay
        yield return new WaitForSeconds(delay);

        diamond.transform.localScale = new Vector3(0.5f, 0.5f, 1f);

        // enable diamond
        diamond.SetActive(true);

        // move diamond
        float lerpTime = 0f;
        Vector3 pos = startPos.position;
        // One random sideways offset in [-1, 1] is shared by both control points, so each
        // diamond's path bows left or right by its own amount.
        float rnd = Random.Range(-1f, 1f);

        Vector3 p1 = pos + new Vector3(rnd, 0, 0);
        Vector3 p2 = endPos.position + new Vector3(rnd, 0, 0);

        while (lerpTime < 1f)
        {
            lerpTime += Time.deltaTime * 2f;
            // The end points are read every frame, so the curve follows startPos and endPos if
            // they move; lerpTime can pass 1 on the last step, which the snap after the loop
            // corrects.
            pos = CubeBezier3(startPos.position, p1, p2, endPos.position, lerpTime);
            diamond.transform.position = pos;

            if (lerpTime >= 0.5f)
            {
                float scale = Mathf.Lerp(1.3f, 1f, (lerpTime - 0.5f) * 2f);
                diamond.transform.localScale = new Vector3(scale, scale, 1.0f);
            }
            else
            {
                float scale = Mathf.Lerp(0.5f, 1.3f, lerpTime * 2f);
                diamond.transform.localScale = new Vector3(scale, scale, 1.0f);
            }
            yield return null;
        }

        diamond.transform.position = endPos.position;

        // disable diamond
        diamond.SetActive(false);

        // fix diamond incrementation
        diamondsBefore += scoreInc;
        diamondsText.text = "" + Mathf.RoundToInt(diamondsBefore);

        // scale diamonds text
        DiamondScale();
    }

    /// <summary>
    /// Cubic Bezier in Horner form, with coefficients (-p0+3p1-3p2+p3) for t³, (3p0-6p1+3p2) for
    /// t², 3(p1-p0) for t and p0 as the constant, giving p0 at t = 0 and p3 at t = 1.
    /// </summary>
    public static Vector3 CubeBezier3(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        return (((-p0 + 3 * (p1 - p2) + p3) * t + (3 * (p0 + p2) - 6 * p1)) * t + 3 * (p1 - p0)) * t + p0;
    }

    public void StopRewardAnim()
    {
        // Stops every coroutine on this component, which includes all diamonds still in flight.
        StopAllCoroutines();

        for (int i = 0; i < diamonds.Length; i++)
        {
            diamonds[i].SetActive(false);
        }
    }

    private void OnDisable()
    {
        StopRewardAnim();

        scoreAnimTimer = 0f;
        shake = false;
        diamondsScale = false;
        playScoreAnimation = false;
        rewardSound = false;
        scoreSound = false;

        // The Unity object test skips Stop when the pitched source is missing or destroyed.
        if (MusicController.musicController.pitchingSource)
            MusicController.musicController.pitchingSource.Stop();
    }

    private void OnEnable()
    {
        StopRewardAnim();
        shake = false;
        diamondsScale = false;
        shakeTime = 0f;
        mainResult.transform.localPosition = Vector3.zero;
        // Restores the counter's rest scale in case a pop was cut off midway.
        endPos.localScale = new Vector3(0.6f, 0.6f, 1f);
    }
}
