// Stand-in for the store's billing service: there is no store here, so every purchase comes back
// unpaid.
using UnityEngine;

public class Billing
{
    public Billing(string base64Key)
    {
        Debug.Log("Billing: initialised with key " + base64Key);
    }

    public bool Purchase(string productId)
    {
        Debug.Log("Billing: purchase of " + productId + " came back unpaid");
        return false;
    }
}
