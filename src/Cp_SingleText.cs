/*
 * Buttonless text popup: setDesc writes its text, and StartLife starts a coroutine that waits
 * lifetime seconds of scaled time, then calls OnGotOld if anyone set it.
 */
using System.Collections;
using UnityEngine;

public class Cp_SingleText : MonoBehaviour
{
    public delegate void dOnGotOld();
    public dOnGotOld OnGotOld;
    public SpriteText txt_Desc;

    public void setDesc(string desc)
    {
        txt_Desc.Text = desc;
    }

    public void StartLife(float lifetime)
    {
        StartCoroutine(Live(lifetime));
    }

    IEnumerator Live(float lifetime)
    {
        yield return new WaitForSeconds(lifetime);
        if (OnGotOld != null)
        {
            OnGotOld();
        }
    }
}
