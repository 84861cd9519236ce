/*
 * Serializable holder for one set of block sprites, editable in the Inspector.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BlockSprites
{
    public Sprite[] sprites;
}
