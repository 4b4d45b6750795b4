/*
 * One in-app purchase item: its id and the title, description and price the store reports for it.
 */
public class IapItem
{
	public IapItem(string id)
	{
		Id = id;
		Price = "";
	}

	public string Id { get; private set; }
	public string Title { get; private set; }
	public string Description { get; private set; }
	public string Price { get; private set; }
	public string CurrencyCode { get; private set; }

	public int PriceInCents
	{
		get
		{
			decimal value;
			string digits = System.Text.RegularExpressions.Regex.Replace(Price ?? "", "[^0-9.,]", "").Replace(',', '.');
			return decimal.TryParse(digits, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value) ? (int)(value * 100) : 0;
		}
	}

	public void SetProductInfo(string title, string description, string price, string currencyCode)
	{
		Title = title;
		Description = description;
		Price = price;
		CurrencyCode = currencyCode;
	}
}
