using UnityEngine;

/// <summary>
/// Opens its card in the scene's card inspector on a right click.
/// </summary>
public class InspectorComponent : MonoBehaviour
{
    public VisualPred visualPred;
    public VisualPrey visualPrey;

    /// <summary>
    /// Puts the card's sprites and canvas above the inspector.
    /// </summary>
    public void ChangeSpriteLayers()
    {
        Drag drag = GetComponent<Drag>();
        foreach (SpriteRenderer renderer in drag.sprites)
        {
            renderer.sortingLayerName = "Inspector";
        }
        drag.canvas.sortingLayerName = "Inspector";
    }

    private void OnMouseOver()
    {
        if (!Input.GetMouseButtonDown(1))
        {
            return;
        }
        // A copy already shown in the inspector opens nothing.
        if ((visualPred && visualPred.displayOnly) || (visualPrey && visualPrey.displayOnly))
        {
            return;
        }
        PlayManager.instance.cardInspector.InspectCard(this);
    }
}
