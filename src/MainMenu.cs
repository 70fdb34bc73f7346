using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

/// <summary>
/// First scene: picks the favorite pred and starts a new run in the chosen mode.
/// </summary>
public class MainMenu : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI favoriteText;

    List<Pred> preds;
    // -1 means no favorite.
    int favoriteIndex = -1;

    void Start()
    {
        preds = Resources.LoadAll<Pred>("Preds").ToList();
        ShowFavorite();
    }

    /// <summary>
    /// Cycles none, then each pred, then none again.
    /// </summary>
    public void NextFavorite()
    {
        favoriteIndex++;
        if (favoriteIndex >= preds.Count)
        {
            favoriteIndex = -1;
        }
        ShowFavorite();
    }

    Pred GetFavorite()
    {
        return favoriteIndex < 0 ? null : preds[favoriteIndex];
    }

    void ShowFavorite()
    {
        Pred favorite = GetFavorite();
        favoriteText.text = "Favorite Pred: " + (favorite ? favorite.cardName : "none");
    }

    public void Quickplay()
    {
        StartRun(Modes.Quickplay, "MainScene");
    }

    public void Campaign()
    {
        StartRun(Modes.Campaign, "BoosterHub");
    }

    public void Infinite()
    {
        StartRun(Modes.Infinite, "BoosterHub");
    }

    void StartRun(Modes mode, string scene)
    {
        PlayerData.instance = new PlayerData(mode, GetFavorite());
        SceneManager.LoadScene(scene);
    }
}
