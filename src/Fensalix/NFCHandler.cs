using UnityEngine;

// NFC tags reported by the native side (McAppController.didRecievedMsg). isON tells whether the
// device reads NFC tags; this one does not.
public class NFCHandler
{
    static NFCHandler instance;

    public bool isON;

    public static NFCHandler Instance
    {
        get { return instance ?? (instance = new NFCHandler()); }
    }

    public void didDetectNFCTag(string tag)
    {
        Debug.Log("NFC tag: " + tag);
    }
}
