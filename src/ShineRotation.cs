/*
 * Spins two shine images each frame by a fixed number of degrees, so their speed depends on frame
 * rate, and fades both alphas together from 0 to 1 and back every two seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShineRotation : MonoBehaviour
{
    public Transform shine1;
    public Transform shine2;

    private Image image1;
    private Image image2;

    public float rotationSpeed = 1f;
    public float rotationSpeed2 = 1f;

    private void Awake()
    {
        image1 = shine1.GetComponent<Image>();
        image2 = shine2.GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        shine1.eulerAngles += new Vector3(0, 0, rotationSpeed);
        shine2.eulerAngles += new Vector3(0, 0, rotationSpeed2);

        image1.color = new Color(1, 1, 1, Mathf.PingPong(Time.time, 1));
        image2.color = new Color(1, 1, 1, Mathf.PingPong(Time.time, 1));
    }
}
