/// <summary>
/// Store price formatter; prices follow the same Spanish money format as BZLocalization.
/// </summary>
public class CyvoTix : Singleton<CyvoTix>
{
	public string GetStringFormatedForMoneyES(float amount)
	{
		return Singleton<BZLocalization>.Instance.GetStringFormatedForMoneyES(amount);
	}
}
