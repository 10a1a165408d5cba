/*
 * Sets up one daily-reward tile from a DailyReward. Init resets the alphas, then picks one of four
 * status layouts, which toggle the lock, tick and collect-tomorrow badge and recolor the circles.
 * It then shows bills or coins icons and fills in the day and amount labels.
 */
using UnityEngine;

public class DailyRewardItem : MonoBehaviour 
{
	private DailyReward reward;
	public UISprite spriteInnerCircle;
	public UISprite spriteOuterCircle;
	public UISprite spriteCollectTomorrow;
	public UISprite spriteSquare;
	public UISprite spriteLock;
	public UISprite spriteTick;
	public UILabel labelCollectTomorrow;
	public UILabel labelDay;
	public UILabel labelAmount;
	public UISprite spriteBills1;
	public UISprite spriteBills2;
	public UISprite spriteCoins1;
	public UISprite spriteCoins2;
	/// <summary>
	/// These colors are public, so values set in the inspector replace these initializers.
	/// </summary>
	public Color colorOuterCollected = new Color(0.31372f, 0.31372f, 0.31372f, 1);
	public Color colorInnerCollected = new Color(0.14509f, 0.14509f, 0.14509f, 1);
	/// <summary>
	/// Despite its name, the components are (0.82, 0.57, 0.87), not a blue.
	/// </summary>
	public Color colorBlue = new Color(0.8235f, 0.57254f, 0.86667f, 1);

	public void Init(DailyReward reward)
	{
		this.reward = reward;

		// Alphas return to 1 first because InitCollected dims them. Without this, a reused tile
		// would keep an earlier dimmed state.
		spriteBills1.alpha = 1f;
		spriteBills2.alpha = 1f;
		labelAmount.alpha = 1f;

		switch (reward.status)
		{
		case DailyReward.Status.Collected:
			InitCollected();
			break;
		case DailyReward.Status.CollectedToday:
			InitCollectedToday();
			break;
		case DailyReward.Status.CollectTomorrow:
			InitCollectTomorrow();
			break;
		case DailyReward.Status.NotCollected:
			InitNotCollected();
			break;
		// Any status not listed is shown as not yet collected.
		default:
			InitNotCollected();
			break;
		}

		// The day number is appended to a localized prefix looked up by key.
		labelDay.text = I2.Loc.ScriptLocalization.Get ("DÍA") + " " + reward.day;

		switch (reward.type)
		{
		case DailyReward.Type.Bills:
			spriteCoins1.gameObject.SetActive(false);
			spriteCoins2.gameObject.SetActive(false);
			spriteBills1.gameObject.SetActive(true);
			spriteBills2.gameObject.SetActive(true);
			break;
		case DailyReward.Type.LLP:
			spriteBills1.gameObject.SetActive(false);
			spriteBills2.gameObject.SetActive(false);
			spriteCoins1.gameObject.SetActive(true);
			spriteCoins2.gameObject.SetActive(true);
			break;
		// Any other type is shown as bills.
		default:
			spriteCoins1.gameObject.SetActive(false);
			spriteCoins2.gameObject.SetActive(false);
			spriteBills1.gameObject.SetActive(true);
			spriteBills2.gameObject.SetActive(true);		
			break;
		}

		labelAmount.text = "+" + Singleton<BZLocalization>.Instance.GetStringFormatedForMoneyES (reward.amount);
	}

	private void InitCollected()
	{
		labelCollectTomorrow.gameObject.SetActive(false);
		spriteCollectTomorrow.gameObject.SetActive(false);

		// A collected day shows the open-lock sprite, while the other locked states use "lock".
		spriteLock.spriteName = "lock_opened";
		spriteLock.gameObject.SetActive(true);

		spriteTick.gameObject.SetActive(false);

		spriteSquare.color = colorOuterCollected;
		spriteOuterCircle.color = colorOuterCollected;
		spriteInnerCircle.color = colorInnerCollected;

		// 0.3921568 is 100/255. Only the bills sprites and amount label are dimmed, and the coin
		// sprites keep their alpha.
		spriteBills1.alpha = 0.3921568f;
		spriteBills2.alpha = 0.3921568f;

		labelAmount.alpha = 0.3921568f;
	}

	private void InitCollectedToday()
	{
		labelCollectTomorrow.gameObject.SetActive(false);
		spriteCollectTomorrow.gameObject.SetActive(false);

		spriteLock.gameObject.SetActive(false);

		// Today's collected reward shows a tick instead of a lock, with blue square and outer
		// circle.
		spriteTick.gameObject.SetActive(true);

		spriteSquare.color = colorBlue;
		spriteOuterCircle.color = colorBlue;
		spriteInnerCircle.color = colorInnerCollected;
	}

	private void InitCollectTomorrow()
	{
		labelCollectTomorrow.gameObject.SetActive(true);
		spriteCollectTomorrow.gameObject.SetActive(true);

		spriteLock.spriteName = "lock";
		spriteLock.gameObject.SetActive(true);

		spriteTick.gameObject.SetActive(false);

		spriteSquare.color = colorOuterCollected;
		spriteOuterCircle.color = colorOuterCollected;
		spriteInnerCircle.color = colorInnerCollected;

		// The badge is tinted blue while the tile itself stays grey.
		spriteCollectTomorrow.color = colorBlue;
	}

	private void InitNotCollected()
	{
		labelCollectTomorrow.gameObject.SetActive(false);
		spriteCollectTomorrow.gameObject.SetActive(false);

		spriteLock.spriteName = "lock";
		spriteLock.gameObject.SetActive(true);

		spriteTick.gameObject.SetActive(false);

		spriteSquare.color = colorOuterCollected;
		spriteOuterCircle.color = colorOuterCollected;
		spriteInnerCircle.color = colorInnerCollected;
	}
}
