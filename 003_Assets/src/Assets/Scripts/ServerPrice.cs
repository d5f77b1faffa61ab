/*
 * Returns a shop item's server price, or its plain price when the server price is an empty string.
 */
using UnityEngine;

public static class ServerPrice 
{
    public static string GetItemPrice(string itemName)
    {
        string price = string.Empty;
        price = PriveLio.Context.UncleBill.GetShopItemByID(itemName).serverPrice;
        if (price.Equals(string.Empty))
            price = PriveLio.Context.UncleBill.GetShopItemByID(itemName).price;
        return price;
    }
}
