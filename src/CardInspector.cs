/*
 * Shows an enlarged, display-only copy of a card from the board while PlayManager's canvas is
 * switched off. A pred holding prey is shown instead as its internal image plus its prey, four per
 * page, with Prev and Next. Every spawned copy is tracked in cards so that Close can destroy them
 * all and restore the canvas. Once gameOver is set, further inspections are ignored.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class CardInspector : MonoBehaviour
{
    [SerializeField]
    Transform centerPosition;
    [SerializeField]
    Transform centerLeftPosition;
    [SerializeField]
    Transform leftPosition;

    [SerializeField]
    Vector3 newScale;

    [SerializeField]
    GameObject prevButton, nextButton;
    [SerializeField]
    SpriteRenderer internalImage;
    [SerializeField]
    TextMeshProUGUI amountOfPreyText;

    /// <summary>
    /// Every clone spawned here, across pages and single-card views; Close destroys these.
    /// </summary>
    List<GameObject> cards;
    List<VisualPrey> visualPrey;

    /// <summary>
    /// Clones for the current prey page only, replaced on every page change.
    /// </summary>
    List<VisualPrey> instanciatedPreys;

    /// <summary>
    /// Full prey list of the inspected pred, sliced into pages by RefreshCards.
    /// </summary>
    List<VisualPrey> storedPrey;
    Pred storedPred;

    /// <summary>
    /// Zero-based page index; maxSegments is the index of the last page.
    /// </summary>
    int currentSegment;
    int maxSegments;
    const int CARDS_PER_SEGMENT = 4;

    public bool gameOver;

    public void InspectCard(InspectorComponent card)
    {
        if (gameOver)
        {
            return;
        }

        // Created on first use and kept across inspections.
        if (cards == null)
        {
            cards = new List<GameObject>();
        }
        
        PlayManager.instance.SwitchCanvas(false);
        gameObject.SetActive(true);
        // Cleared so that a single-card view does not show the count from an earlier pred.
        amountOfPreyText.text = "";


        if (card.visualPred) 
        {
            int noOfPrey = card.visualPred.NumberOfPreyInside();
            if (noOfPrey > 0) 
            {
                // Must be set before CreateAllPreyInside, because each prey clone's dialogue is
                // triggered with it.
                storedPred = card.visualPred.GetPred();
                CreateAllPreyInside(card.visualPred.GetPreyInside());
                internalImage.sprite = storedPred.internalImage;
                internalImage.color = storedPred.internalColor;
                SoundManager.instance.PlayInternalNoises(storedPred.internalsounds);
                amountOfPreyText.text = string.Format("Total Prey Inside: {0}", noOfPrey);
                internalImage.gameObject.SetActive(true);
            }
            else 
            {
                internalImage.gameObject.SetActive(false);
                prevButton.SetActive(false);
                nextButton.SetActive(false);
                // A clone rather than the board card, so changing layers, turning off drag and
                // rescaling leave the original untouched.
                VisualPred newCard = Instantiate(card.visualPred);
                newCard.displayOnly = true;
                newCard.GetComponent<InspectorComponent>().ChangeSpriteLayers();
                newCard.GetComponent<Drag>().dragEnabled = false;
                // Single cards are shown at 1.5 times the scale used for prey pages.
                newCard.transform.localScale = newScale*1.5f;
                newCard.transform.position = centerPosition.position;
                cards.Add(newCard.gameObject);
            }

        }
        else if (card.visualPrey)
        {
            internalImage.gameObject.SetActive(false);
            prevButton.SetActive(false);
            nextButton.SetActive(false);
            VisualPrey newCard = Instantiate(card.visualPrey);
            newCard.displayOnly = true;
            newCard.GetComponent<InspectorComponent>().ChangeSpriteLayers();
            newCard.GetComponent<Drag>().dragEnabled = false;
            newCard.transform.localScale = newScale*1.5f;
            newCard.transform.position = centerPosition.position;
            cards.Add(newCard.gameObject);
        }
    }

    /// <summary>
    /// Starts paging a new prey list at page 0. For example, 9 prey gives 9/4 = 2.25, rounded up to
    /// 3, minus 1, so maxSegments is 2 and the pages hold 4, 4 and 1.
    /// </summary>
    void CreateAllPreyInside(List<VisualPrey> allPrey) 
    {
        float total = allPrey.Count / (float)CARDS_PER_SEGMENT;
        maxSegments = Mathf.CeilToInt(total)-1;
        storedPrey = allPrey;
        currentSegment = 0;
        RefreshButtons();
        RefreshCards();
    }

    void RefreshCards() 
    {
        // Page 1 of 9 prey takes items 4 to 7; the last page may hold fewer.
        List<VisualPrey> selectedPreys = storedPrey.Skip(currentSegment * CARDS_PER_SEGMENT).Take(CARDS_PER_SEGMENT).ToList();
        CreatePreyCards(selectedPreys);
    }

    void CreatePreyCards(List<VisualPrey> allPrey) 
    {
        // The previous page's clones are also removed from cards, so Close does not destroy them a
        // second time.
        if (instanciatedPreys != null) 
        {
            foreach (VisualPrey item in instanciatedPreys)
            {
                cards.Remove(item.gameObject);
                Destroy(item.gameObject);
            }
        }
        instanciatedPreys = new List<VisualPrey>();
        float currentIndex = 0;

        float middleDistance = 7f;
        // Centres the row on centerPosition with offset index*7 - 3.5*(n-1); for n = 4 the offsets
        // are -10.5, -3.5, 3.5 and 10.5.
        float calibration = middleDistance / 2 * (allPrey.Count - 1);
        foreach (VisualPrey prey in allPrey)
        {

            VisualPrey newCard = Instantiate(prey);
            newCard.displayOnly = true;
            newCard.GetComponent<InspectorComponent>().ChangeSpriteLayers();
            newCard.GetComponent<Drag>().dragEnabled = false;
            newCard.transform.localScale = newScale;
            Vector3 targetPosition = new Vector3(centerPosition.position.x + currentIndex * middleDistance - calibration, centerPosition.position.y, centerPosition.position.z);
            newCard.transform.position = targetPosition;
            newCard.ChangeSlime(true);
            newCard.gameObject.SetActive(true);
            newCard.TriggerDialogue(storedPred);
            cards.Add(newCard.gameObject);
            instanciatedPreys.Add(newCard);
            currentIndex++;
        }
    }

    /// <summary>
    /// currentSegment is not clamped here; RefreshButtons hiding the arrow at either end keeps it
    /// in range.
    /// </summary>
    public void Next() 
    {
        currentSegment++;
        RefreshCards();
        RefreshButtons();
    }

    public void Prev()
    {
        currentSegment--;
        RefreshCards();
        RefreshButtons();
    }

    void RefreshButtons() 
    {
        // Uses != against the last index: 4 prey gives maxSegments 0, so both arrows stay hidden.
        nextButton.SetActive(currentSegment != maxSegments);
        prevButton.SetActive(currentSegment != 0);
    }

    public void Close()
    {
        SoundManager.instance.StopInternalNoises();
        PlayManager.instance.SwitchCanvas(true);
        if (cards != null) 
        {
            foreach (GameObject card in cards)
            {
                Destroy(card);
            }
        }
        // Reset so the next CreatePreyCards does not walk clones that were just destroyed.
        instanciatedPreys = new List<VisualPrey>();
        gameObject.SetActive(false);
    }
}
