/*
 * Draws one news entry as a list row. Init stores the News, writes its date and localized text,
 * and sets the row width to 95% of the screen width. It then picks icons and colours by news type
 * and shows the unread marker for unread news. Clicking the row runs the entry's own callback when
 * one is set.
 */
using UnityEngine;
using FullSerializer;

public class NewsItem : MonoBehaviour
{
    public News news;

    public UISprite newsTypeMainSprite;
    public UISprite newsTypeVerticalSprite;
    public UISprite newsTypeHorizontalSprite;
    public UISprite doubleArrowSprite;

    public UILabel labelDate;
    public UILabel labelMessage;
    public UIButton buttonDelete;

    public UISprite mainBorderToColor;
    public UISprite internalBorderToColor;
    public UISprite unreadSignToColor;
    public UISprite closeCircleToColor;

    public GameObject isUnreadGO;

    public void Init(News news)
    {
        this.news = news;

        // For example, 9:05 on day 3 of month 2 gives "09:05 - 03/02/" followed by the year text
        // with its first two characters removed. The year is passed as a string, so D2 does not
        // pad it.
        labelDate.text = (string.Format("{0:D2}:{1:D2} - {2:D2}/{3:D2}/{4:D2}", new object[]{ 
                                                    news.date.Hour,
                                                    news.date.Minute,
                                                    news.date.Day,
                                                    news.date.Month,
                                                    news.date.Year.ToString().Substring(2)}));

        labelMessage.text = news.GetLocalizedText();
        // For example, a screenWidth of 1080 gives a row 1026 units wide.
        GetComponent<UISprite>().width = (int)(GlobalManager.instance.screenWidth * 0.95f);

        AssignNewsSprites();
        ChangeNewsColor();

        if (news.isRead)
        {
            isUnreadGO.SetActive(false);
        }
        else
        {
            isUnreadGO.SetActive(true);
        }
    }

    private void OnClick()
    {
        Debug.Log("NewsItem - OnClick");
        // Entries with no action can still be clicked; they only log.
        if (news.buttonFunction != null)
        {
            news.buttonFunction();
        }
    }

    /// <summary>
    /// Hides all overlay sprites first so that a reused row keeps no overlays from its previous
    /// type. Achievement uses the same logo as Other, and any other type keeps whatever spriteName
    /// the row already had.
    /// </summary>
    private void AssignNewsSprites() 
    {
        newsTypeMainSprite.gameObject.SetActive(true);
        newsTypeVerticalSprite.gameObject.SetActive(false);
        newsTypeHorizontalSprite.gameObject.SetActive(false);
        doubleArrowSprite.gameObject.SetActive(false);

        switch (news.type)
        {
            case News.Type.Other:
                newsTypeMainSprite.spriteName = "LogoLiga_White";
                break;
            case News.Type.PlayerTired:
                newsTypeMainSprite.spriteName = "Silhouette_Tired";
                newsTypeHorizontalSprite.gameObject.SetActive(true);
                break;

            case News.Type.PlayerRecovered:
                newsTypeMainSprite.spriteName = "Silohouette_Perfect";
                newsTypeVerticalSprite.gameObject.SetActive(true);
                newsTypeHorizontalSprite.gameObject.SetActive(true);
                break;
            case News.Type.Sticker:
                newsTypeMainSprite.spriteName = "Icon_Sticker";
                break;
            case News.Type.Division:
                newsTypeMainSprite.spriteName = "genericShield";
                doubleArrowSprite.gameObject.SetActive(true);
                break;
            case News.Type.Championship:
                newsTypeMainSprite.spriteName = "Profile_Cup";
                break;
            case News.Type.Achievement:
                newsTypeMainSprite.spriteName = "LogoLiga_White";
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Chained assignments give every listed widget the same colour. Achievement has no case here,
    /// so it falls to the default, which matches Other.
    /// </summary>
    private void ChangeNewsColor()
    {
        switch(news.type)
        {
            case News.Type.Other:
                newsTypeMainSprite.color = Color.white;
                mainBorderToColor.color = closeCircleToColor.color = unreadSignToColor.color = internalBorderToColor.color = ColorManager.blueColor;
                break;
            case News.Type.PlayerTired:
                newsTypeMainSprite.color = closeCircleToColor.color = unreadSignToColor.color = internalBorderToColor.color = mainBorderToColor.color = ColorManager.redColor;
                break;
            case News.Type.PlayerRecovered:
                newsTypeMainSprite.color = closeCircleToColor.color = unreadSignToColor.color = internalBorderToColor.color = mainBorderToColor.color = ColorManager.greenColor;
                break;
            case News.Type.Sticker:
                newsTypeMainSprite.color = Color.white;
                mainBorderToColor.color = closeCircleToColor.color = unreadSignToColor.color = internalBorderToColor.color = ColorManager.yellowColor;
                break;
            case News.Type.Division:
                newsTypeMainSprite.color = ColorManager.lightGrey;
                mainBorderToColor.color = closeCircleToColor.color = unreadSignToColor.color = internalBorderToColor.color = ColorManager.blueColor;
                break;
            case News.Type.Championship:
                newsTypeMainSprite.color = closeCircleToColor.color = unreadSignToColor.color = internalBorderToColor.color = mainBorderToColor.color = ColorManager.blueColor;
                break;
            default:
                newsTypeMainSprite.color = Color.white;
                mainBorderToColor.color = closeCircleToColor.color = unreadSignToColor.color = internalBorderToColor.color = ColorManager.blueColor;
                break;
        }
    }
}
