/*
 * Builds and runs the match HUD's player cards. InitiateHUDs fills the two team name labels and
 * has ScoreHudManager set up its turn lights, goal labels, points and ball bar.
 * CreateAllPlayerIcons spawns one card under each PlayerIconSpawner child and adds it to the
 * own-team or the opponent list. The other methods read those two lists to find a card by player
 * id, find the opposing goalkeeper, reset combo scores or dim a team through each card's disable
 * overlay. Other scripts reach this component through the static Instance, which Awake sets.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AlignmentsHudManager : MonoBehaviour
{
    public static AlignmentsHudManager Instance;

    public GameObject PlayerMatchCardPrefab;

    public GameObject PlayerDetailPosition;

    public UILabel myTeamName,  opponentTeamName;

    public List<GameObject> myTeamPlayers;
    public List<GameObject> opponentTeamPlayers;

    void Awake()
    {
        Instance = this;
    }

    public void InitiateHUDs()
    {
        myTeamName.text = GameManager.Instance.currentMatch.myTeam.name;
        opponentTeamName.text = GameManager.Instance.currentMatch.opponentTeam.name;

        ScoreHudManager.Instance.CreateTurnLights();
        ScoreHudManager.Instance.UpdateGoalLabels();
        ScoreHudManager.Instance.UpdatePoints();

        ScoreHudManager.Instance.UpdateBallBarPosition(false,0,1);
    }

    public void CreateAllPlayerIcons()
    {
        // Each spawner's itemColor is the key into the alignment's positions, so a spawner gets
        // the player placed at its colour slot. Cards are appended to the lists without clearing
        // them first.
        foreach (var item in GetComponentsInChildren<PlayerIconSpawner>())
        {
            if (item.MyTeam)
                myTeamPlayers.Add(CreatePlayerIcon(GameManager.Instance.currentMatch.myTeamAlignment.positions[item.itemColor], item));
            else
                opponentTeamPlayers.Add(CreatePlayerIcon(GameManager.Instance.currentMatch.opponentTeamAlignment.positions[item.itemColor], item));
        }

    }

    public GameObject CreatePlayerIcon(Player player, PlayerIconSpawner spawner)
    {
        GameObject go = NGUITools.AddChild(spawner.gameObject, PlayerMatchCardPrefab);

        go.GetComponent<PlayerMatchCard>().UpdateValuesWithPlayer(player, spawner.itemColor, spawner.MyTeam);
        go.GetComponent<PlayerMatchCard>().spawner = spawner;
        go.GetComponent<UISprite>().width = 290;

        // Random.Range with float bounds returns a value from 2 to 3 seconds, so cards spawned
        // together reach their slots at different moments.
        var randomDelay = Random.Range(2f, 3f);

        // The card starts 400 units above the spawner in the spawner's local space, and the tween
        // then brings it down.
        go.transform.localPosition = new Vector3(0, 400, 0);

        TweenPosition.Begin(go, randomDelay, spawner.gameObject.transform.position);

        return go;
    }

    public GameObject GetPlayerGameobjectByPlayer(Player player, bool myTeam)
    {
        List<GameObject> usedTeam = null;

        if (myTeam)
            usedTeam = myTeamPlayers;
        else
            usedTeam = opponentTeamPlayers;

        foreach (var item in usedTeam)
        {
            PlayerMatchCard card = item.GetComponent<PlayerMatchCard>();
            if (card != null)
            {
                // Cards are matched by player id, not by reference, so a different Player instance
                // with the same id still finds its card. When no card matches, the method returns
                // null.
                if (player.id == card.myPlayer.id)
                    return item;
            }
        }

        return null;
    }

    public GameObject GetOpponentGoalkeeper()
    {
        List<GameObject> usedTeam = opponentTeamPlayers;

        foreach (var item in usedTeam)
        {
            PlayerMatchCard card = item.GetComponent<PlayerMatchCard>();
            if (card != null)
            {
                // Returns the first opposing card whose player position is portero, or null if no
                // opposing card has that position.
                if (card.myPlayer.position == Player.PlayerPosition.portero)
                    return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Hides the combo score of every card, leaving it at 0 for the next count-up.
    /// </summary>
    public void ClearAllLabels()
    {
        foreach (var item in myTeamPlayers.Concat(opponentTeamPlayers))
        {
            PlayerMatchCard card = item.GetComponent<PlayerMatchCard>();
            card.SetPlayerScore(0);
            card.playerScore.alpha = 0f;
        }
    }

    public void EnableTeam(bool MyTeam)
    {
        if (MyTeam)
        {
            // Alpha 0 hides the card's disable overlay. DisableTeam sets it to 0.5 to grey the
            // team out.
            SetTeamAlpha(myTeamPlayers, 0f);
        }
        else
        {
            SetTeamAlpha(opponentTeamPlayers, 0f);
        }
    }

    public void DisableTeam(bool MyTeam)
    {
        if (MyTeam)
        {
            SetTeamAlpha(myTeamPlayers, 0.5f);
        }
        else
        {
            SetTeamAlpha(opponentTeamPlayers, 0.5f);
        }
    }

    public void SetTeamAlpha(List<GameObject> teamGO, float alpha)
    {
        foreach (var item in teamGO)
        {
            item.GetComponent<PlayerMatchCard>().SetPlayerDisableSpriteAlpha(alpha);
        }
    }

}
