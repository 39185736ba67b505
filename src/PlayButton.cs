/*
 * Hides the assigned panel when OnPlayClick is invoked, such as by a button.
 */
using UnityEngine;

public class PlayButton : MonoBehaviour
{
    [SerializeField]
    GameObject Panel;

    public void OnPlayClick()
    {
        Panel.SetActive(false);
    }
}
