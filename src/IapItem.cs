/*
 * One in-app purchase item: the price the store reports for it.
 */
public class IapItem
{
	public IapItem()
	{
		Price = "";
	}

	public string Price { get; private set; }

	public int PriceInCents
	{
		get
		{
			decimal value;
			string digits = System.Text.RegularExpressions.Regex.Replace(Price ?? "", "[^0-9.,]", "").Replace(',', '.');
			return decimal.TryParse(digits, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value) ? (int)(value * 100) : 0;
		}
	}

	// The store's title, description and currency code are not shown anywhere; only the price is kept.
	public void SetProductInfo(string title, string description, string price, string currencyCode)
	{
		Price = price;
	}
}
