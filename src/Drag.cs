/*
 * Lets the player drag a card object with the mouse while dragEnabled is set and PlayManager's
 * input is not locked, and enlarges the card under the cursor. During a drag the card follows the
 * cursor at the grab offset, flattened to z 0, and turns half transparent; release restores full
 * opacity. PlayManager.hooveringCard keeps only one card grown at a time.
 */
using System.Collections.Generic;
using UnityEngine;

public class Drag : MonoBehaviour
{
    public List<SpriteRenderer> sprites;
    public Canvas canvas;
    public bool dragEnabled;

    Vector3 mouseOffset;
    public bool beingDragged;

    /// <summary>
    /// Captured in Start; growing multiplies it by 1.1 and shrinking restores it exactly, so sizes
    /// never compound.
    /// </summary>
    Vector3 localScale;

    void Start()
    {
        localScale = transform.localScale;
    }

    Vector3 GetMouseWorldPosition()
    {
        return Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    void OnMouseDown()
    {
        if (!dragEnabled)
        {
            return;
        }

        if (PlayManager.instance.IsInputLocked())
        {
            return;
        }

        // Keeps the grab point under the cursor: with the card at x 2 and the mouse at x 1.5 the
        // offset is 0.5, so the card stays 0.5 right of the mouse.
        mouseOffset = transform.position - GetMouseWorldPosition();

        beingDragged = true;
    }

    void OnMouseUp()
    {
        if (!dragEnabled)
        {
            return;
        }
        if (PlayManager.instance.IsInputLocked())
        {
            return;
        }

        beingDragged = false;

        ChangeTransparecy(false);
    }


    void OnMouseDrag()
    {
        if (!dragEnabled)
        {
            return;
        }
        if (PlayManager.instance.IsInputLocked())
        {
            return;
        }

        transform.position = GetMouseWorldPosition() + mouseOffset;

        // With a mouse z of 0 the world point sits at the camera's z, so z is forced back to the
        // card plane.
        transform.position = new Vector3(transform.position.x, transform.position.y, 0);

        beingDragged = true;

        ChangeTransparecy(true);
    }

    /// <summary>
    /// Sets the Hoover layer in both cases, so after release the card stays there until
    /// ChangeSize(false) restores Default. The canvas needs a CanvasGroup.
    /// </summary>
    public void ChangeTransparecy(bool transparent)
    {
        float alpha = 1;
        if (transparent)
        {
            alpha = 0.5f;
        }
        foreach (SpriteRenderer renderer in sprites)
        {
            renderer.sortingLayerName = "Hoover";
            Color toChange = renderer.color;
            toChange.a = alpha;
            renderer.color = toChange;
        }
        canvas.sortingLayerName = "Hoover";
        canvas.GetComponent<CanvasGroup>().alpha = alpha;
    }

    #region Size changes
    private void OnMouseOver()
    {
        if (!dragEnabled)
        {
            return;
        }
        if (PlayManager.instance.IsInputLocked())
        {
            return;
        }

        ChangeSize(true);

    }

    private void OnMouseExit()
    {
        if (!dragEnabled)
        {
            return;
        }
        if (PlayManager.instance.IsInputLocked())
        {
            return;
        }

        ChangeSize(false);
    }

    public void ChangeSize(bool grow, bool ignoreTheDragSituation = false)
    {
        if (!dragEnabled && !ignoreTheDragSituation)
        {
            return;
        }

        // Another card is already grown, so this one waits until that card shrinks and clears
        // hooveringCard.
        if(grow && PlayManager.instance.hooveringCard)
        {
            return;
        }

        if (!grow)
        {
            PlayManager.instance.hooveringCard = null;
        }

        if (grow)
        {
            PlayManager.instance.hooveringCard = this;
            //sorting layer
            transform.localScale = localScale * 1.1f;
            foreach (SpriteRenderer renderer in sprites)
            {
                renderer.sortingLayerName = "Hoover";
            }
            canvas.sortingLayerName = "Hoover";
        }
        else
        {
            transform.localScale = localScale;
            foreach (SpriteRenderer renderer in sprites)
            {
                renderer.sortingLayerName = "Default";
            }
            canvas.sortingLayerName = "Default";
        } 
    }
    #endregion
}
