/*
 * Plays three kinds of short visual feedback, each spawned under this object: a tap sprite that
 * grows and fades, coloured particle bursts from a block's listed points, and a rising "+N" score
 * label. The sprite and label copies are tweened and destroy their own game objects from the
 * fade's completion callback. The particles all come from one shared particle system, which emits
 * particlesPerPoint particles at each point.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Tap effects, block destruction particles and the "+N" score labels.
/// </summary>
public class EffectsManager : MonoBehaviour
{
    [SerializeField] private SpriteRenderer tapEffectPrefab;
    [SerializeField] private float tapEffectScale = 2f;
    [SerializeField] private float tapEffectDuration = 0.3f;

    [SerializeField] private ParticleSystem blockParticles;
    [SerializeField] private int particlesPerPoint = 5;

    [SerializeField] private Text scorePlusPrefab;
    [SerializeField] private float scorePlusRise = 1f;
    [SerializeField] private float scorePlusDuration = 0.6f;

    public void DoTapEffect(Vector2 point)
    {
        SpriteRenderer tapEffect = Instantiate(tapEffectPrefab, point, Quaternion.identity, transform);
        tapEffect.transform.DOScale(tapEffectScale, tapEffectDuration);
        tapEffect.DOFade(0, tapEffectDuration).OnComplete(() => Destroy(tapEffect.gameObject));
    }

    public void BurstParticles(BlockData block, Color color, Color secondColor)
    {
        ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
        for (int i = 0; i < block.particlePoints.Length; i++)
        {
            emitParams.position = block.transform.TransformPoint(block.particlePoints[i]);
            // Each point gets its own random blend of the two colours; for example, a Random.value
            // of 0.25 gives a colour a quarter of the way from color toward secondColor.
            emitParams.startColor = Color.Lerp(color, secondColor, Random.value);
            blockParticles.Emit(emitParams, particlesPerPoint);
        }
    }

    public void SpawnScorePlus(Vector3 position, int amount)
    {
        Text scorePlus = Instantiate(scorePlusPrefab, position, Quaternion.identity, transform);
        scorePlus.text = "+" + amount;
        // The label rises scorePlusRise world units while it fades to clear over the same
        // duration, so it is already invisible when its game object is destroyed.
        scorePlus.transform.DOMove(position + Vector3.up * scorePlusRise, scorePlusDuration);
        scorePlus.DOColor(Color.clear, scorePlusDuration).OnComplete(() => Destroy(scorePlus.gameObject));
    }
}
