/*
 * Serializable holder for ten row transforms, so a two-level array can be edited in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class Column
{
    public Transform[] row = new Transform[10];
}
