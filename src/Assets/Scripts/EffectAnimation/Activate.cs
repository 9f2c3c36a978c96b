/*
 * Keeps obj hidden from Awake until delay seconds have passed, then shows it once; a delay of zero
 * or less never shows it.
 */
using UnityEngine;

public class Activate : MonoBehaviour {

    public float delay;
    public GameObject obj;

    void Awake()
    {
        obj.SetActive(false);
    }

    void Update()
    {
        if(delay > 0f)
        {
            delay -= Time.deltaTime;
            if(delay <= 0f)
            {
                obj.SetActive(true);
            }
        }
    }
}
