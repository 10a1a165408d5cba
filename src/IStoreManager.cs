using System;
using System.Collections.Generic;

/// <summary>
/// A billing backend behind GenericStoreManager (the Soomla market store or the Facebook canvas
/// store).
/// </summary>
public interface IStoreManager
{
	void Init();
	double GetPackPriceByPackId(string packId);
	void BuyPackByPackId(string packId);
	void VerifyPurchase(Dictionary<string, object> payload, Action<Dictionary<string, object>> callback);
}
