using UnityEngine;




/// <summary>
/// Purchase item. Represents single element which can be purchased in market
/// </summary>
public class PurchaseItem {
	
	/// <summary>
	/// Product identifier to be sent to market 
	/// </summary>
	public string id;
	
	/// <summary>
	/// Product name, as it should be shown in your UI
	/// </summary>
	public string name;
	
	/// <summary>
	/// Consumable means this product can be purcahesd multiple times you should set this flag true only for consumable products
	/// </summary>
	public bool consumable;
	
	
	
	/// <summary>
	/// Formatted price string with currency simbol, returned by billing server.
	/// </summary>
	public string formattedPrice;
}
