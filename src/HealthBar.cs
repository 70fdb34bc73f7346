using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Shows one prey's current HP over its full HP.
/// </summary>
public class HealthBar : MonoBehaviour
{
    [SerializeField] Image fill;
    [SerializeField] TextMeshProUGUI hpText;

    public void UpdateHP(VisualPrey prey)
    {
        fill.fillAmount = (float)prey.GetCurrentHP() / prey.GetMaxHP();
        hpText.text = prey.GetCurrentHP() + "/" + prey.GetMaxHP();
    }
}
