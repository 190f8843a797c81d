using System;
using UnityEngine;
using Billing;

/// <summary>
/// The in-app purchases: removing the ads and the monthly wild card.
/// </summary>
public class PurchaseManager : MonoBehaviour
{
	private const string removeAdsProduct = "remove_ads";
	private const string wildMonthProduct = "wild_month";

	public event Action onRemoveAds;
	public event Action onWildSubbed;

	public bool HasAdfree()
	{
		return BillingStore.IsOwned(removeAdsProduct);
	}

	public void BuyRemoveAds()
	{
		if (BillingStore.Buy(removeAdsProduct) && onRemoveAds != null) onRemoveAds();
	}

	public void BuyWildMonth()
	{
		if (BillingStore.Buy(wildMonthProduct) && onWildSubbed != null) onWildSubbed();
	}
}
