/*
 * Tweens the attached SpriteRenderer's alpha to a target over 0.5 s, first killing any earlier
 * tween on that renderer so fades never overlap.
 */
using DG.Tweening;
using UnityEngine;

public class SpriteFader : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Fade(float alpha)
    {
        DOTween.Kill(spriteRenderer);
        spriteRenderer.DOFade(alpha, 0.5f);
    }

    private void OnColorUpdate(float value)
    {
        spriteRenderer.color = new Color(1, 1, 1, value);
    }
}
