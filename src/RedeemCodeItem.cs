using UnityEngine;

/// <summary>
/// One reward of the redeem-code list; the list's order is the order in which codes pay out.
/// Rewards already paid show their mark, and only the next one can be redeemed.
/// </summary>
public class RedeemCodeItem : MonoBehaviour
{
	public UISprite spriteIcon;
	public UIButton buttonRedeem;
	public GameObject redeemedMark;

	public void OnEnable()
	{
		int codeNumber = transform.GetSiblingIndex() + 1;
		int codesRedeemed = 0;
		if (ParseManager.instance.parseUser.ContainsKey("codesRedeemed"))
		{
			codesRedeemed = int.Parse(ParseManager.instance.parseUser["codesRedeemed"].ToString());
		}

		redeemedMark.SetActive(codeNumber <= codesRedeemed);
		buttonRedeem.isEnabled = codeNumber == codesRedeemed + 1;
	}
}
