/*
 * On start, redraws the linked pred view with its pred and then its special, so the special wins
 * if both are set; the linked prey view is redrawn with its prey.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CardDisplay : MonoBehaviour
{

    public VisualPred pred;
    public VisualPrey prey;

    // Start is called before the first frame update
    void Start()
    {
        if(pred) 
        {
            if (pred.GetPred()) 
            {
                pred.SetCard(pred.GetPred());
            }

            if (pred.GetSpecial()) 
            {
                pred.SetCard(pred.GetSpecial());
            }
        }

        prey?.SetCard(prey.GetPrey());
    }
}
