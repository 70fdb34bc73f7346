/*
 * Shows the result panel when a game ends, filling in points, favorite pred, goal and stage and
 * choosing which buttons appear. In Campaign and Infinite the score is checked against the stage
 * goal: a win advances the stage, a loss ends the run unless the OneMoreTry perk grants one unused
 * retry, and a run that can go on shows Continue and may award tickets. Quickplay has no goal or
 * tickets and shows only the reset button.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class EndGameScreen : MonoBehaviour
{
    [SerializeField] private GameObject visualScreen;

    [SerializeField] private TextMeshProUGUI pointMessages;
    [SerializeField] private TextMeshProUGUI favoritePred;
    [SerializeField] private TextMeshProUGUI goalText;
    [SerializeField] private TextMeshProUGUI gameMode;
    [SerializeField] private GameObject resetButton;
    [SerializeField] private GameObject continueButton;

    [SerializeField] private GameObject ticketContainer;
    [SerializeField] private TextMeshProUGUI ticketText;

    [SerializeField] private TextMeshProUGUI victoryText;

    bool victory;
    private void Start()
    {
        visualScreen.SetActive(false);
    }

    public void ActivateEndScreen(int amountOfPoints)
    {
        PlayerData data = PlayerData.instance;
        pointMessages.text = "Total Points: " + amountOfPoints.ToString();
        if (PlayerData.instance.favoritePred != null)
        {
            favoritePred.text = "Favorite Pred: " + PlayerData.instance.favoritePred.cardName;
        }
        else
        {
            favoritePred.text = "";
        }

        if(PlayerData.instance.Mode == Modes.Campaign || PlayerData.instance.Mode == Modes.Infinite)
        {
            // Reaching the goal exactly counts as a win, e.g. 120 points against a goal of 120.
            victory = amountOfPoints >= data.stageGoal;
            bool gameOver = false;
            bool firstTime = false;
            if (victory)
            {
                data.IncreaseStage();
            }
            else
            {
                // With the perk, the first loss sets alreadyFailedOnce and lets the player
                // continue on the same stage without tickets; a second loss ends the run.
                if(PlayerData.instance.GetEffectTypeAmount(EffectType.OneMoreTry) > 0)
                {
                    if(!data.alreadyFailedOnce)
                    {
                        data.alreadyFailedOnce = true;
                        firstTime = true;
                    }
                    else
                    {
                        victoryText.text = "Game Over";
                        victoryText.color = Color.red;
                        gameOver = true;
                    }
                }
                else
                {
                    victoryText.text = "Game Over";
                    victoryText.color = Color.red;
                    gameOver = true;
                }
                
            }

            goalText.text = "Goal: " + data.stageGoal.ToString();
            goalText.color = victory ? Color.green : Color.red;
            // The stage has already gone up after a win, so 1 is subtracted to show the stage just
            // played; after a loss it is still the stage played.
            int playedStage = victory ? data.GetStage()-1 : data.GetStage();
            gameMode.text = data.Mode == Modes.Infinite? $"Reached Stage {playedStage}!" : $"{playedStage}/{data.MAX_STAGE}"; 
            // After a win GetStage is already the next stage, so winning the last Campaign stage
            // pushes it past MAX_STAGE and ends the run.
            bool nextStage = data.GetStage() <= GetMaxStage() && !gameOver;
            if (nextStage && !firstTime)
            {
                GainTickets();
            }
            continueButton.SetActive(nextStage);
            resetButton.SetActive(!nextStage);
            // The result text shows only when the run cannot continue.
            victoryText.gameObject.SetActive(!nextStage);
        }
        else
        {
            ticketContainer.SetActive(false);
            gameMode.text = "Gamemode: Quickplay";
            goalText.text = "";
            continueButton.SetActive(false);
            resetButton.SetActive(true);
        }

        visualScreen.SetActive(true);


    }

    int GetMaxStage()
    {
        // Infinite uses 999999 as its bound, so its stage check passes until that stage.
        if (PlayerData.instance.Mode == Modes.Infinite) return 999999;
        return PlayerData.instance.MAX_STAGE;
    }

    public bool GetVictory()
    {
        return victory;
    }

    void GainTickets()
    {
        // Uses the stage after any advance: winning stage 2 makes GetStage 3, giving 50 + 3 × 50 =
        // 200 tickets.
        int ticketAmount = 50 + (PlayerData.instance.GetStage() * 50);
        PlayerData.instance.ChangeTickets(ticketAmount);
        ticketText.text = $"+{ticketAmount}";
        ticketContainer.SetActive(true);
    }

    public void Continue()
    {
        SceneManager.LoadScene("BoosterHub");
    }

    public void Restart()
    {
        SceneManager.LoadScene("MainMenu");
    }
}
