using UnityEngine;

public static class PlayerCommon
{
    // show the player's token count
    public static void DisplayTokenCounter()
    {
        Debug.Log("Tokens: " + PlayerPrefs.GetInt("Tokens", 0));
    }
}
