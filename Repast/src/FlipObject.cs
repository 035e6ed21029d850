/*
 * Toggles a card-like object between a front child and a back child, either instantly or through a
 * coroutine. The coroutine scales the object up, turns it edge-on about Y, swaps which child is
 * active at that midpoint, then eases scale and rotation back and fades the button graphic in
 * again. Flipped is toggled before any visual change, so the animation reads the new state when it
 * swaps faces.
 */
using System.Collections;
using LightweightEase;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FlipObject : MonoBehaviour
{
    public bool Flipped { get; private set; }

    public Graphic buttonGraphic;
    
    [SerializeField] private GameObject front;
    [SerializeField] private GameObject back;

    /// <summary>
    /// Shows the front whatever the serialized active state of either child, which matches Flipped
    /// starting false.
    /// </summary>
    private void Start()
    {
        back.SetActive(false);
        front.SetActive(true);
    }

    public void Flip(bool animate = true)
    {
        Flipped = !Flipped;

        // This cancels a flip in progress, including the animations it started on this object. The
        // instant branch resets scale, rotation and the button's colour because an interrupted flip
        // can leave them midway.
        StopAllCoroutines();
        if (animate)
            StartCoroutine(FlipAnimation());
        else
        {
            transform.localScale = Vector3.one;
            transform.rotation = Quaternion.identity;
            buttonGraphic.color = Color.white;
            back.SetActive(Flipped);
            front.SetActive(!Flipped);
        }
    }
    
    private IEnumerator FlipAnimation()
    {
        buttonGraphic.color = new Color(1f, 1f, 1f, 0f);
        
        float animationTime = 1f;

        // Random.Range with int arguments returns an int from 3 to 7 (the max is exclusive), so
        // the Z tilt is 3 to 7 degrees with a random sign.
        float rotation = UnityEngine.Random.Range(3, 8);
        rotation = Random.value > 0.5f ? rotation : -rotation;
        StartCoroutine(CommonAnimations.AnimateTransformScale(transform, new Vector3(1.2f, 1.2f, 1.2f), Ease.SinIn, animationTime / 2f));
        // With animationTime 1, the scale-up runs from 0 to 0.5 s and the turn to 90° runs from
        // 0.167 s to 0.5 s, so the faces swap at 0.5 s, while the object is edge-on.
        yield return new WaitForSeconds(animationTime / 6f);
        StartCoroutine(CommonAnimations.AnimateTransformLocalRotation(transform, Quaternion.Euler(0f, 90f, rotation), Ease.SinIn, animationTime / 3f));
        yield return new WaitForSeconds(animationTime / 3f);
        back.SetActive(Flipped);
        front.SetActive(!Flipped);
        
        StartCoroutine(CommonAnimations.AnimateTransformScale(transform, Vector3.one, Ease.SinOut, animationTime / 2f));
        StartCoroutine(CommonAnimations.AnimateTransformLocalRotation(transform, Quaternion.identity, Ease.SinOut, animationTime / 3f));
        // The button graphic was made transparent at the start and fades back to white only after
        // the scale-down ends at 1 s, finishing at about 1.33 s.
        yield return new WaitForSeconds(animationTime / 2f);
        StartCoroutine(CommonAnimations.AnimateGraphicColor(buttonGraphic, Color.white, Ease.QuadInOut, animationTime / 3f));
    }
}
