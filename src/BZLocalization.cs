using System;
using System.Globalization;

/// <summary>
/// Money amounts written the Spanish way: whole units with dots between thousands (1.250.000).
/// </summary>
public class BZLocalization : Singleton<BZLocalization>
{
	private static readonly NumberFormatInfo spanishFormat = new NumberFormatInfo { NumberGroupSeparator = ".", NumberDecimalSeparator = ",", NegativeSign = "-" };

	public string GetStringFormatedForMoneyES(float amount)
	{
		return Math.Round((double)amount).ToString("#,0", spanishFormat);
	}
}
