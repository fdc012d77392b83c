/*
 * An inspector-editable stage holding a starting score and a set of probabilities.
 */
using System;
using UnityEngine;
using SimpleJSON;
using DG.Tweening;
using Tapdaq;
using Random = UnityEngine.Random;

[Serializable]
public class DifficultyStage
{
    public int startingFromScore;
    [Range(0, 1)]
    public float[] probabilities;
}
