/*
 * Runs a portal's countdown and its fade-out. StartTimer launches a coroutine that fills a
 * material property from 0 to 1 over the duration, then disables the collider, fades the particles
 * and sprite, and destroys the object. FadePortal does a shorter fade and destroy without the
 * countdown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PortalController : MonoBehaviour
{
    [SerializeField] private bool persistent;

    private int fillAmountMatProp;
    private int particleTintColorMatProp;

    void Awake ()
    {
        // Property IDs are looked up once here and reused for every material write.
        fillAmountMatProp = Shader.PropertyToID ("_FillAmount");
        particleTintColorMatProp = Shader.PropertyToID ("_TintColor");
    }

    public void StartTimer (float duration)
    {
        // Persistent portals ignore timers entirely.
        if (persistent)
            return;
        
        StartCoroutine (RunTimer(duration));
    }

    private IEnumerator RunTimer (float duration)
    {
        ParticleSystem particle = GetComponentInChildren<ParticleSystem> ();
        Material particleMat = particle.GetComponent<Renderer> ().material;

        Renderer rend = GetComponent<Renderer> ();

        GetComponentsInChildren<SpriteRenderer> ()[1].DOFade (0, duration).SetEase (Ease.OutCubic);
        GetComponentsInChildren<SpriteRenderer> ()[2].DOFade (0, duration).SetEase (Ease.OutCubic);

        rend.material.SetFloat (fillAmountMatProp, 0);

        float elapsedTime = 0;

        while (elapsedTime < duration)
        {
            // Written before elapsedTime grows, so the last value inside the loop is below 1; the
            // write after the loop sets exactly 1.
            rend.material.SetFloat (fillAmountMatProp, elapsedTime / duration);

            elapsedTime += Time.deltaTime;
            yield return null;
        }
        rend.material.SetFloat (fillAmountMatProp, 1);

        // Disabling the collider before the fade keeps the finished portal from triggering again
        // while it disappears.
        GetComponent<Collider2D> ().enabled = false;

        DOTween.To (() => particleMat.GetColor (particleTintColorMatProp), (t) => particleMat.SetColor (particleTintColorMatProp, t), Color.clear, 0.4f).SetEase (Ease.OutCubic);
        (rend as SpriteRenderer).DOFade (0, 0.5f).SetEase (Ease.InCubic).onComplete = () => Destroy (gameObject);
    }

    public void FadePortal ()
    {
        GetComponentsInChildren<SpriteRenderer> () [1].DOFade (0, 0.4f).SetEase (Ease.OutCubic);
        GetComponentsInChildren<SpriteRenderer> () [2].DOFade (0, 0.4f).SetEase (Ease.OutCubic);

        GetComponent<SpriteRenderer> ().DOFade (0, 0.4f).SetEase (Ease.OutCubic).OnComplete (
            () =>
                {
                    Destroy (gameObject);
                });

        Material particleMat = GetComponentInChildren<ParticleSystemRenderer> ().material;
        DOTween.To (() => particleMat.GetColor (particleTintColorMatProp), (t) => particleMat.SetColor (particleTintColorMatProp, t), Color.clear, 0.4f).SetEase (Ease.OutCubic);
    }
}
