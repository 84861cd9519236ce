/*
 * Shakes either the whole canvas, by moving this transform in world space, or only the grid and
 * pool transforms by one shared random offset, for a given time and amplitude. Start records the
 * rest positions each shake is drawn around and restored to, so VibrateForTime has to come after
 * Start. Update counts the time down and puts the objects back when it ends.
 */
using UnityEngine;

public class ScreenShake : MonoBehaviour
{
    public UnityEngine.Canvas canvas;
    public Transform grid;
    public Transform[] pools;
    public bool gridOnly;

    [Space]
    public float shakeTestTime;
    public bool shakeTest;

    // variables to change
    public float shakeAmount = 0.7f;

    private bool shake = false;
    private bool shakeGridOnly;   // the type of the running shake, kept until it ends
    private float shakeTime;
    private Vector3 initialPosition;
    private Vector3 initialPositionGrid;
    private Vector3[] initialPositionPools;

    /// <summary>
    /// A call during a running shake restarts its time and amplitude but keeps its type, so a
    /// ChangeShakeType in between takes effect only on the next shake.
    /// </summary>
    public void VibrateForTime(float time, float amount) {
        if (!shake)
        {
            shakeGridOnly = gridOnly;
        }
        shake = true;
        shakeTime = time;
        shakeAmount = amount;

        if(shakeGridOnly == false)
        {
            canvas.renderMode = RenderMode.ScreenSpaceCamera;   // have to set render mode on each shake!
            canvas.renderMode = RenderMode.WorldSpace;
        }
        
    }

    // Start is called before the first frame update
    void Start()
    {
        initialPosition = transform.position;
        initialPositionGrid = grid.transform.localPosition;
        initialPositionPools = new Vector3[pools.Length];
        for (int i = 0; i < pools.Length; i++)
        {
            initialPositionPools[i] = pools[i].transform.localPosition;
        }
    }

    public void ChangeShakeType()
    {
        gridOnly = !gridOnly;
    }

    // Update is called once per frame
    void Update()
    {
        // Inspector hook: ticking shakeTest fires one shake of shakeTestTime at the current
        // amplitude, then unticks itself.
        if (shakeTest == true)
        {
            VibrateForTime(shakeTestTime, shakeAmount);
            shakeTest = false;
        }

        if (shake)
        {
            if (shakeTime > 0)
            {
                if(shakeGridOnly == true)
                {
                    // One offset is shared by the grid and every pool so they move as a single
                    // block.
                    Vector3 moveVector = Random.insideUnitSphere;
                    grid.transform.localPosition = moveVector * shakeAmount + initialPositionGrid;

                    for (int i = 0; i < pools.Length; i++)
                    {
                        pools[i].transform.localPosition = moveVector * shakeAmount + initialPositionPools[i];
                    }
                }
                else
                {
                    transform.position = Random.insideUnitSphere * shakeAmount + initialPosition;
                }
                
                shakeTime -= Time.deltaTime;
            }
            else
            {
                shakeTime = 0f;
                if(shakeGridOnly == true)
                {
                    grid.transform.localPosition = initialPositionGrid;

                    for (int i = 0; i < pools.Length; i++)
                    {
                        pools[i].transform.localPosition = initialPositionPools[i];
                    }
                }
                else
                {
                    transform.position = initialPosition;
                    // The canvas stays in world space for the whole shake and returns to
                    // screen-space camera here.
                    canvas.renderMode = RenderMode.ScreenSpaceCamera;
                }

                shake = false;
            }
        }
    }
}
