/*
 * Holds one shape's child block transforms and gives them one sprite. It adds a Block component to
 * any child missing one before setting that child's default sprite.
 */
using UnityEngine;

public class Blocks : MonoBehaviour
{
    public ShapeType type;
    public Transform pivot;
    public Transform[] blocks;
    public int mirroredScale = 1;

    Sprite actualSprite;

    public Sprite GetActualSprite()
    {
        return actualSprite;
    }

    public void SetSprite(Sprite newSprite)
    {
        actualSprite = newSprite;
        for (int i = 0; i < blocks.Length; i++)
        {
            if (!blocks[i].GetComponent<Block>())
                blocks[i].gameObject.AddComponent<Block>();
            blocks[i].GetComponent<Block>().SetDefaultSprite(actualSprite);
        }
    }
}
