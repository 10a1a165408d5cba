/*
 * Shows one player's card on the match board and runs its animations. The card's look comes from a
 * child named PlayerAlbumCard and a background tinted with the slot colour for the own team or
 * grey for the opponent. A combo plays in steps: MoveScoreLabelToCenter starts the score label at
 * the start value on the stat label that scored and grows it toward the center,
 * MoveLabelNumberFromTo counts it up, and HidePlayerScore fades it upward and turns the stat label
 * white again. Highlight and detail views raise every widget's depth by 10 while shown and lower
 * it by 10 afterwards, so each raise needs its matching lower.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerMatchCard : MonoBehaviour
{
    public UILabel playerDefenseValue;
    public UILabel playerAttackValue;
    public UILabel playerGoalkeeperValue;

    public UILabel playerScore;

    public UISprite playerCardBackground;
    public UISprite playerDisableTopSprite;

    public PlayerIconSpawner spawner;
    public Player myPlayer;

    public ItemColor myColor;

    bool playerOnDetail;

    public GameObject PlayerHightlightFX;

    AlbumCardItem albumCard;

    public void Pressed()
    {
        playerOnDetail = !playerOnDetail;

        Debug.Log("Matchcard clicked");

        if (playerOnDetail)
            PlayerDetailIn();
        else
            PlayerDetailOut();
    }

    public void UpdateValuesWithPlayer(PlayerAlbumCard card)
    {
        if (albumCard == null)
        {
            // The child is looked up once by name and then cached, so it must be named exactly
            // PlayerAlbumCard.
            albumCard = transform.Find("PlayerAlbumCard").GetComponent<AlbumCardItem>();
			albumCard.data_index_ = -1;
        }

        albumCard.Init(card, false, false);

        // A new Player is built from the card's player, unlike the match overload below, which
        // keeps the instance it is given.
        myPlayer = new Player(card.player);
    }

    public void UpdateValuesWithPlayer(Player player, ItemColor type, bool myTeam)
    {
        myPlayer = player;

        if (albumCard == null)
        {
            albumCard = transform.Find("PlayerAlbumCard").GetComponent<AlbumCardItem>();
        }

        albumCard.InitAsMatch(player);

        // Only own-team cards take their slot colour. Opponent cards get baseGray, and their
        // myColor is left as it was.
        if (myTeam)
            SetColor(type);
        else
            playerCardBackground.color = ColorManager.baseGray;
    }

    void SetColor(ItemColor colorType)
    {
        switch (colorType)
        {
            case ItemColor.blue:
                playerCardBackground.color = ColorManager.blueColor;
                break;
            case ItemColor.red:
                playerCardBackground.color = ColorManager.redColor;
                break;
            case ItemColor.purple:
                playerCardBackground.color = ColorManager.purpleColor;
                break;
            case ItemColor.yellow:
                playerCardBackground.color = ColorManager.yellowColor;
                break;
            case ItemColor.green:
                playerCardBackground.color = ColorManager.greenColor;
                break;
            default:
                break;
        }

        myColor = colorType;
    }

    public void SetPlayerScore(int value)
    {
        playerScore.text = value.ToString();
    }

    public IEnumerator AddScore(Combine combine)
    {
        int currentValue = int.Parse(playerScore.text);

        // Yields on the count-up coroutine, so a caller that yields on AddScore waits until the
        // counting and its final pause are done.
        yield return StartCoroutine(MoveLabelNumberFromTo(combine));
    }

    IEnumerator MoveComboLabelUp()
    {
        // iTween.MoveBy runs by itself, and the coroutine waits only 0.1 s, so it ends while the
        // label is still moving.
        iTween.MoveBy(playerScore.gameObject, iTween.Hash("time", .5f, "amount", new Vector3(0, 1), "easetype", iTween.EaseType.easeInOutQuad));
        yield return new WaitForSeconds(.1f);
    }

    IEnumerator MoveLabelNumberFromTo(Combine combine)
    {
        // The power-up doubles the multiplier. Example: value 3 and baseValueBeforeMultiply 10
        // give from 10, to 30 and step 10, so the label shows 10, 20, 30 with 0.1 s between
        // numbers. With the power-up the value counts as 6, and the label goes from 10 to 60 with
        // 0.05 s between numbers.
        int combineValue = combine.hasPowerUpActive?combine.value*2:combine.value;
        int step = combine.baseValueBeforeMultiply;

        int from = combine.baseValueBeforeMultiply;
        int to = combineValue * step;

        for (int i = from; i <= to; i += step)
        {
            if (i > to)
                i = to;

            AudioManager.instance.comboCounterUp.FXPlay();
            playerScore.text = i.ToString();
            // The loop shows combineValue numbers and each wait is 0.3 divided by combineValue, so
            // the whole count takes about 0.3 s whatever its length.
            yield return new WaitForSeconds(.3f / combineValue);
        }

        yield return new WaitForSeconds(.3f);

        yield return null;
    }

    public IEnumerator MoveScoreLabelToCenter(Combine combine)
    {
        // The label starts at the count-up's own start value, so MoveLabelNumberFromTo carries on
        // from the number shown here.
        SetPlayerScore(combine.baseValueBeforeMultiply);

        // Attack is the default origin, and the both score type also starts from the attack label.
        GameObject originObject = playerAttackValue.gameObject;

        switch (combine.typeOfScore)
        {
            case Combine.TypeOfScore.attack:
                originObject = playerAttackValue.gameObject;
                break;
            case Combine.TypeOfScore.defense:
                originObject = playerDefenseValue.gameObject;
                break;
            case Combine.TypeOfScore.goalkeeper:
                originObject = playerGoalkeeperValue.gameObject;
                break;
            case Combine.TypeOfScore.both:
                originObject = playerAttackValue.gameObject;
                break;
        }

        // The score label jumps onto the stat label that scored. It then tweens to local (0,0)
        // while its font grows from 40 to 150, both over the same 0.4 s.
        playerScore.transform.localPosition = originObject.transform.localPosition;

        ShowPlayerScore(combine);
        TweenPosition.Begin(playerScore.gameObject, .4f, new Vector3(0f, 0f));
        // iTween calls ResizePlayerScore by name on this game object at every update, so that
        // method must keep its name and its float parameter.
        iTween.ValueTo(gameObject, iTween.Hash("time", .4f, "from", 40f, "to", 150f, "onupdate", "ResizePlayerScore"));
        yield return null;
    }

    public void ResizePlayerScore(float value)
    {
        playerScore.fontSize = (int)value;
    }

    public IEnumerator RemoveHighlightAttackOrDefenseLabel()
    {
        TweenScale.Begin(playerAttackValue.gameObject, .25f, new Vector3(1f, 1f));
        TweenScale.Begin(playerDefenseValue.gameObject, .25f, new Vector3(1f, 1f));
        TweenScale.Begin(playerGoalkeeperValue.gameObject, .25f, new Vector3(1f, 1f));
        yield return null;
    }

    public IEnumerator HightlightCardForCombo(Combine combine, float time)
    {
        // Depth goes up by 10 here and back down by 10 in HightlightOutCardForCombo, so the two
        // calls must come in pairs.
        ChangeDepth(10);
        StartCoroutine(ShowHalo(combine, time));
        yield return null;
    }

    public IEnumerator HightlightOutCardForCombo(float time)
    {
        StartCoroutine(HideHalo(time));
        ZoomOut(time);
        // Depth is lowered only after the zoom-out time has passed, so the card stays drawn above
        // its neighbours while it travels back.
        yield return new WaitForSeconds(time);
        ChangeDepth(-10);

        yield return null;
    }

    public void FloatCard()
    {
        iTween.PunchPosition(gameObject, iTween.Hash("time", 2f, "y", .005f, "easetype", iTween.EaseType.easeOutQuad));
    }

    public IEnumerator ShowHalo(Combine combine, float time)
    {
        // The halo takes the combine's colour only on the local player's turn. On the other turn
        // it keeps whatever colour it already had.
        if (GameManager.Instance.GetMyTurn())
        {
            PlayerHightlightFX.GetComponent<UISprite>().color = combine.getCombineStaticColor();
        }

        TweenAlpha.Begin(PlayerHightlightFX.gameObject, time, 1f);
        yield return null;
    }

    public IEnumerator HideHalo(float time)
    {
        TweenAlpha.Begin(PlayerHightlightFX.gameObject, time, 0f);
        yield return null;
    }

    public void HidePlayerScore(bool playAudio, Combine combine)
    {
        if (playAudio)
        {
            AudioManager.instance.comboLabelDisappear.FXPlay();
        }

        TweenAlpha.Begin(playerScore.gameObject, .4f, 0f);
        // The score label fades out while rising 100 units from its current position, over 0.4 s.
        TweenPosition.Begin(playerScore.gameObject, .4f, new Vector3(playerScore.gameObject.transform.localPosition.x,
                                                                            playerScore.gameObject.transform.localPosition.y + 100,
                                                                            playerScore.gameObject.transform.localPosition.z));

        switch (combine.typeOfScore)
        {
            case Combine.TypeOfScore.defense:
                playerDefenseValue.color = ColorManager.baseLabelWhite;
                break;
            case Combine.TypeOfScore.attack:
            case Combine.TypeOfScore.both:
                playerAttackValue.color = ColorManager.baseLabelWhite;
                break;
            case Combine.TypeOfScore.goalkeeper:
                playerGoalkeeperValue.color = ColorManager.baseLabelWhite;
                break;
            default:
                break;
        }

    }

    public void ShowPlayerScore(Combine combine)
    {
        TweenAlpha.Begin(playerScore.gameObject, .2f, 1f);

        switch (combine.typeOfScore)
        {
            case Combine.TypeOfScore.defense:
                playerScore.gameObject.GetComponent<UILabel>().color = ColorManager.defenseBlue;
                playerDefenseValue.color = ColorManager.defenseBlue;
                break;
            case Combine.TypeOfScore.attack:
            case Combine.TypeOfScore.both:
                playerScore.gameObject.GetComponent<UILabel>().color = ColorManager.attackRed;
                playerAttackValue.color = ColorManager.attackRed;
                break;
            case Combine.TypeOfScore.goalkeeper:
                playerScore.gameObject.GetComponent<UILabel>().color = ColorManager.goalkeeperGreen;
                playerGoalkeeperValue.color = ColorManager.goalkeeperGreen;
                break;
            default:
                break;
        }
    }

    public void ZoomIn()
    {
        TweenPosition.Begin(this.gameObject, .5f, AlignmentsHudManager.Instance.PlayerDetailPosition.transform.position, true);
		// The rotation snaps to zero in 0.05 s, and the spin starts at 0.1 s. iTween's RotateBy
		// amount is in full turns, so (0,1) is one full turn about the y axis.
		iTween.RotateTo(this.gameObject, new Vector3(0,0,0), .05f);
		
        AudioManager.instance.cardZooming.FXPlay();
        iTween.RotateBy(gameObject, iTween.Hash("delay", .1f, "time", .45f, "amount", new Vector3(0, 1), "islocal", false, "easetype", iTween.EaseType.easeInOutCubic));
    }

    public void ZoomOut(float time)
    {
        TweenPosition.Begin(this.gameObject, time, spawner.transform.position, true);
		
        AudioManager.instance.cardZooming.FXPlay();

        iTween.RotateTo(gameObject, iTween.Hash("time", .05f, "rotation", spawner.transform.localEulerAngles, "islocal", true, "easetype", iTween.EaseType.easeInOutSine));
		
        // After the rotation is reset to the spawner's angles, the card turns one full turn the
        // other way.
        iTween.RotateBy(gameObject, iTween.Hash("delay", .05f, "time", .45f, "amount", new Vector3(0, -1), "islocal", false, "easetype", iTween.EaseType.easeInOutSine));
    }

    /// <summary>
    /// Brings the card over the others to the detail point; PlayerDetailOut sends it back.
    /// </summary>
    public void PlayerDetailIn()
    {
        ChangeDepth(10);
        ZoomIn();
    }

    public void PlayerDetailOut()
    {
        ZoomOut(.5f);
        ChangeDepth(-10);
    }

    public void ChangeDepth(int value)
    {
        // Adding the same offset to every child widget keeps their order inside the card while
        // moving the whole card above or below the other cards.
        foreach (var item in this.GetComponentsInChildren<UIWidget>())
        {
            item.depth += value;
        }
    }

    public void SetPlayerDisableSpriteAlpha(float newalpha)
    {
        playerDisableTopSprite.alpha = newalpha;
    }

}
